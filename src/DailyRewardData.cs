using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Daily rewards in day order; QnDailyReward takes the tab at the day's index.
/// </summary>
[CreateAssetMenu(fileName = "DailyRewardData", menuName = "Data/Daily Reward", order = 3)]
public class DailyRewardData : ScriptableObject
{	
	
	[System.Serializable]
	public class DailyReward {
		public QnDailyReward.RewardType type;
		public int count = 0;
	}

	public List<DailyReward> tabs = new List<DailyReward>();
}
