/*
 * Inspector-set data only: elements for circle and bar hits and misses, a background, an integer
 * cover and extra elements.
 */
using UnityEngine;

public class QnMgShootingType : QnBehaviour
{
    public QnElement onCircleHit01;

    public QnElement onCircleHit02;

    public QnElement onCircleMiss;

    public QnElement onBarHit01;
    public QnElement onBarHit02;
    public QnElement onBarMiss;

    public QnElement background;

    public int cover;

    public QnElement[] additional;
}
