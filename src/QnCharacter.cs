/*
 * Holds one array of layer objects per CharacterExpression value for a character; the class itself
 * contains no logic.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QnCharacter : QnBehaviour
{
    public enum CharacterExpression
    {
        DEFAULT,
        SCARED,
        PRISON,
        BANDAGE,
        HOMELESS,
        GUN
    }

    public GameObject[] defaultLayers;
    public GameObject[] scaredLayers;
    public GameObject[] prisonLayers;
    public GameObject[] bandageLayers;
    public GameObject[] homelessLayers;
    public GameObject[] gunLayers;
}
