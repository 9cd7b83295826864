/*
 * A QnEvent subclass adding no members, so it behaves exactly as its base.
 */
using UnityEngine;

public class QnDefaultEvent : QnEvent
{
}
