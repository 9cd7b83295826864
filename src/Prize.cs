/*
 * Pairs a reward type with a count; serializable so Unity can store it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Prize
{
    public QnDailyReward.RewardType Reward;
    public int Amount;
}
