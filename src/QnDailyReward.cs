/*
 * Runs the daily reward screen. SetPackRewards closes every pack and redraws the strip. ChoosePack
 * starts a coroutine that grants the current day's tab from _data and fills the other packs with
 * shuffled decoy rewards, then reveals them. UpdateHolders redraws the day slots and picks one
 * group (packs, extended energy bar, or the missed-day panel) from LastDailyRewardIndex and
 * MissedDays in QnGlobals. The claimed flag is set by each claim path and cleared by
 * SetPackRewards; while it is set, UpdateHolders only hides the extended bar. ResetChain and
 * PayToContinueChain change the streak through the question dialog, and Award applies any reward
 * to the HUD counters.
 */
using UnityEngine;
using System.Collections;
using System;

public class QnDailyReward : TGlobalSingleton<QnDailyReward>
{
	public enum RewardType
	{
		ENERGY,
		HINT,
		MAGNET,
		MONEY,
		EXTEND_ENERGY,
		CLAIMED,
		STARTER_PACK,
		PHOTO_PIECE,
		PACK
	}

	/// <summary>
	/// Its tabs are indexed by LastDailyRewardIndex to find the day's reward type and count.
	/// </summary>
	public DailyRewardData _data;

	/// <summary>
	/// Each entry's _qnDailyBonusHolder is one day slot; the last entry is treated as the final
	/// day.
	/// </summary>
	public QnElement[] _holders;

	public Sprite[] _icons;

	public QnElement _extendDisplay;

	public QnElement _extendDisplayProgress;

	public QnElement _claimButton;

	public QnElement _fullscreenClick;

	public QnElement[] _packs;

	public QnElement[] _packRewards;

	public QnElement[] _packRewardsText;

	public QnElement[] _packRewardsPuff;

	public QnElement[] _confetti;

	public QnElement sevenDaysGroup;

	public QnElement packsGroup;

	public QnElement resetGroup;

	public QnElement seventhdaytext;

	public QnElement seventhdaytextadditional;

	public QnElement extendedBarGroup;

	public QnElement dailyNotice;

	public QnElement continueButtonText;

	public QnElement chooseRewardText;

	private bool claimed;

	public void ChoosePack(int id)
	{
		base.StartCoroutine(this.ShowAllRewards(id));
	}

	private IEnumerator ShowAllRewards(int id)
	{
		// This is set first so that any later UpdateHolders call leaves the group selection alone.
		this.claimed = true;
		TGlobalSingleton<QnGame>.Instance.DisableInputFor(1f);
		this._confetti[id].Show(1f);
		yield return new WaitForSeconds(1f);
		// Values 0 to 3 are ENERGY, HINT, MAGNET and MONEY; they also index QnReward's sprite
		// array.
		int[] rewardOrder = new int[]
		{
			0,
			1,
			2,
			3
		};
		QnUtil.Reshuffle(ref rewardOrder);
		// The index is read before OnDailyRewardClaimed, so the granted tab is the day being
		// claimed, whatever that call stores.
		int index = TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex;
		TGlobalSingleton<QnGlobals>.Instance.OnDailyRewardClaimed();

		for (int i = 0; i < this._packs.Length; i++)
		{
			int count = 10;
			if (i == id)
			{
				// The picked pack shows and grants the real tab reward; the other packs only
				// display decoys.
				this._packRewardsText[i]._textMeshProUgui.text = "+" + this._data.tabs[index].count;
				this._packRewards[i]._image.sprite = TGlobalSingleton<QnReward>.Instance._rewards[(int)this._data.tabs[index].type];
				TGlobalSingleton<QnReward>.Instance.SetRewardItem(this._data.tabs[index].type, this._data.tabs[index].count);
				this.Award(this._data.tabs[index].type, this._data.tabs[index].count);
			}
			else
			{
				// A decoy equal to the real type is replaced by the last shuffled entry. For
				// example, if the real type is HINT (1) and the order is [1,3,0,2], slot 0 becomes
				// 2.
				if (rewardOrder[i] == (int)this._data.tabs[index].type)
				{
					rewardOrder[i] = rewardOrder[rewardOrder.Length - 1];
				}
				// Decoy amounts are ENERGY 50, MONEY 30, MAGNET 5 and HINT 10.
				if (rewardOrder[i] == 0)
				{
					count = 50;
				}
				else if (rewardOrder[i] == 3)
				{
					count = 30;
				}
				else if (rewardOrder[i] == 2)
				{
					count = 5;
				}
				else if (rewardOrder[i] == 1)
				{
					count = 10;
				}
				this._packRewardsText[i]._textMeshProUgui.text = "+" + count;
				this._packRewards[i]._image.sprite = TGlobalSingleton<QnReward>.Instance._rewards[rewardOrder[i]];
			}
			QnUtil.SetImageSpriteSize(ref this._packRewards[i]._image, 1000f);
		}
		this._packs[id].Hide(0f, true);
		this._packRewards[id].Show(1f);
		this._packRewardsPuff[id].Show(1f);
		// Scale is reset to zero before AnimateScale runs, so the reward grows in from nothing.
		this._packRewards[id].transform.localScale = Vector3.zero;
		this._packRewards[id].AnimateScale(0.4f, 1.2f, false, null);
		this._packRewardsText[id].FadeIn(0.3f, 1f, -1f);
		TGlobalSingleton<QnGame>.Instance.DisableInputFor(1.5f);
		yield return new WaitForSeconds(1.5f);
		TPlainSingleton<QnHudController>.Instance.ShowRewardAnimation(null);
		this._fullscreenClick.Show(1f);
		yield return new WaitForSeconds(1f);
		// The strip is redrawn only while the index is at most 7; beyond that, SetPackRewards has
		// already hidden it.
		if (TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex <= 7)
		{
			this.UpdateHolders();
		}
		// The unpicked packs open last, showing what the other choices held.
		for (int j = 0; j < this._packs.Length; j++)
		{
			if (j != id)
			{
				this._packs[j].Hide(0f, true);
				this._packRewards[j].Show(1f);
				this._packRewardsText[j].Show(1f);
			}
		}
		this.chooseRewardText.Hide(0f, true);
		yield return null;
	}

	public void SetPackRewards()
	{
		this.chooseRewardText.Show(1f);
		// Clearing claimed lets UpdateHolders choose a group again for the new day.
		this.claimed = false;
		for (int i = 0; i < this._packs.Length; i++)
		{
			this._packs[i].Show(1f);
			this._packs[i].AnimateFx(2, 1f, float.NegativeInfinity, 0f);
			this._packRewards[i].Hide(0f, true);
			this._packRewardsText[i].Hide(0f, true);
			this._confetti[i].Hide(0f, true);
		}
		this._extendDisplay.Hide(0f, true);
		// Past day 7 the strip and the extended bar are hidden, and only the packs remain.
		if (TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex > 7)
		{
			this.sevenDaysGroup.Hide(0f, true);
			this.extendedBarGroup.Hide(0f, true);
		}
		else
		{
			this.sevenDaysGroup.Show(1f);
			this.UpdateHolders();
		}
		this._fullscreenClick.Hide(0f, true);
	}

	public void ResetChain()
	{
		string bodyText = "Are you sure you wish to reset your daily reward streak?";
		// When run from the dialog, this zeroes both the streak and the missed days and hides the
		// reset panel.
		Action action = delegate
		{
			TPlainSingleton<QnHudController>.Instance.HideQuestionDialog();
			TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex = 0;
			TGlobalSingleton<QnGlobals>.Instance.MissedDays = 0;
			this.UpdateHolders();
			this.resetGroup.Hide(0f, true);
		};
		TPlainSingleton<QnHudController>.Instance.AssignQuestionDialogAction(bodyText, action, null);
	}

	public void PayToContinueChain()
	{
		// The price is MissedDays times MISSED_DAY_PRICE; it is computed again when the coins are
		// spent.
		string bodyText = "ARE YOU SURE\nYOU WANT TO SPEND " + TGlobalSingleton<QnGlobals>.Instance.MissedDays * QnGame.MISSED_DAY_PRICE + " <sprite index=\"0\">?";
		Action action = delegate
		{
			TPlainSingleton<QnHudController>.Instance.HideQuestionDialog();
			if (TPlainSingleton<QnHudController>.Instance.SpendCoins(TGlobalSingleton<QnGlobals>.Instance.MissedDays * QnGame.MISSED_DAY_PRICE))
			{
				TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex += TGlobalSingleton<QnGlobals>.Instance.MissedDays;
				// The index is clamped to the last holder. For example, with seven holders, index
				// 4 plus 5 missed days gives 9, which is clamped to 6.
				TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex = Mathf.Clamp(TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex, 0, this._holders.Length - 1);
				TGlobalSingleton<QnGlobals>.Instance.MissedDays = 0;
				this.UpdateHolders();
				this.resetGroup.Hide(0f, true);
			}
			else
			{
				// If the spend fails, the streak and the missed days stay unchanged.
				TPlainSingleton<QnHudController>.Instance.ShowOutOfCash();
			}
		};
		TPlainSingleton<QnHudController>.Instance.AssignQuestionDialogAction(bodyText, action, null);
	}

	private void UpdateHolders()
	{
		for (int i = 0; i < this._holders.Length; i++)
		{
			// Every holder except the last shows CLAIMED before the index and PACK from it onward.
			// The last holder changes only once the index reaches 7, which also hides the
			// seventh-day texts.
			if (i < this._holders.Length - 1)
			{
				if (i < TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex)
				{
					this._holders[i]._qnDailyBonusHolder.SetIcon(QnDailyReward.RewardType.CLAIMED);
				}
				else
				{
					this._holders[i]._qnDailyBonusHolder.SetIcon(QnDailyReward.RewardType.PACK);
				}
			}
			else if (TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex >= 7)
			{
				this._holders[i]._qnDailyBonusHolder.SetIcon(QnDailyReward.RewardType.CLAIMED);
				this.seventhdaytext.Hide(0f, true);
				this.seventhdaytextadditional.Hide(0f, true);
			}
			// The glow marks slot index plus MissedDays, or the last slot when that overshoots;
			// index 3 with 2 missed days lights slot 5.
			if (i == TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex + TGlobalSingleton<QnGlobals>.Instance.MissedDays || (i == this._holders.Length - 1 && TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex + TGlobalSingleton<QnGlobals>.Instance.MissedDays > this._holders.Length - 1))
			{
				this._holders[i]._qnDailyBonusHolder.SetGlow(true);
			}
			else
			{
				this._holders[i]._qnDailyBonusHolder.SetGlow(false);
			}
			if (TGlobalSingleton<QnGlobals>.Instance.MissedDays > 0)
			{
				// Missed marks cover the slots from the index up to index plus MissedDays minus 1,
				// never the last slot; index 3 with 2 missed days marks slots 3 and 4.
				if (i >= TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex && i < TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex + TGlobalSingleton<QnGlobals>.Instance.MissedDays && i < this._holders.Length - 1)
				{
					this._holders[i]._qnDailyBonusHolder.ShowMissed(true);
				}
				else
				{
					this._holders[i]._qnDailyBonusHolder.ShowMissed(false);
				}
			}
			else
			{
				this._holders[i]._qnDailyBonusHolder.ShowMissed(false);
			}
		}
		if (!this.claimed)
		{
			if (TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex <= 6)
			{
				// Day index 6 with no missed days offers the extended energy bar instead of packs.
				if (TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex == 6 && TGlobalSingleton<QnGlobals>.Instance.MissedDays == 0)
				{
					this.packsGroup.Hide(0f, true);
					this.extendedBarGroup.Show(1f);
					this.resetGroup.Hide(0f, true);
				}
				else
				{
					this.extendedBarGroup.Hide(0f, true);
					// If days were missed, the restore-or-reset panel replaces the packs and shows
					// the restore price.
					if (TGlobalSingleton<QnGlobals>.Instance.MissedDays > 0)
					{
						this.packsGroup.Hide(0f, true);
						this.resetGroup.Show(1f);
						this.dailyNotice._textMeshProUgui.text = "Oops you skipped a day! Do you want to restore the days for " + TGlobalSingleton<QnGlobals>.Instance.MissedDays * QnGame.MISSED_DAY_PRICE + "<sprite index=0>? That will continue the streak as if it was never broken. If you reset the daily reward chain you will return to the Day 1 of the chain.";
						this.continueButtonText._textMeshProUgui.text = "RESTORE FOR " + TGlobalSingleton<QnGlobals>.Instance.MissedDays * QnGame.MISSED_DAY_PRICE;
					}
					else
					{
						this.packsGroup.Show(1f);
						this.resetGroup.Hide(0f, true);
					}
				}
			}
			else
			{
				// An index past 6 shows only the packs.
				this.resetGroup.Hide(0f, true);
				this.extendedBarGroup.Hide(0f, true);
				this.sevenDaysGroup.Hide(0f, true);
				this.packsGroup.Show(1f);
			}
		}
		else
		{
			this.extendedBarGroup.Hide(0f, true);
		}
	}

	public void ClaimExtendedBar()
	{
		base.StartCoroutine(this.ClaimExtendedBarRoutine());
	}

	private IEnumerator ClaimExtendedBarRoutine()
	{
		this.claimed = true;
		TGlobalSingleton<QnGlobals>.Instance.OnDailyRewardClaimed();
		TGlobalSingleton<QnGame>.Instance.DisableInputFor(1f);
		// EXTEND_ENERGY through Award sets MaxEnergy to 100, not adds to it.
		TGlobalSingleton<QnReward>.Instance.SetRewardItem(QnDailyReward.RewardType.EXTEND_ENERGY, 100);
		this.Award(QnDailyReward.RewardType.EXTEND_ENERGY, 100);
		TPlainSingleton<QnHudController>.Instance.ShowRewardAnimation(null);
		this._fullscreenClick.Show(1f);
		yield return new WaitForSeconds(1f);
		if (TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex <= 7)
		{
			this.UpdateHolders();
		}
		yield return null;
	}

	public void Award(QnDailyReward.RewardType type, int amount)
	{
		switch (type)
		{
		case QnDailyReward.RewardType.ENERGY:
			TPlainSingleton<QnHudController>.Instance.Energy += amount;
			break;
		case QnDailyReward.RewardType.HINT:
			TPlainSingleton<QnHudController>.Instance.Hint += amount;
			break;
		case QnDailyReward.RewardType.MAGNET:
			TPlainSingleton<QnHudController>.Instance.Magnet += amount;
			break;
		case QnDailyReward.RewardType.MONEY:
			TPlainSingleton<QnHudController>.Instance.Coins += amount;
			break;
		case QnDailyReward.RewardType.EXTEND_ENERGY:
			// This is the only case that assigns instead of adding.
			TPlainSingleton<QnHudController>.Instance.MaxEnergy = amount;
			break;
		// STARTER_PACK ignores amount and grants a fixed bundle: 40 hints, 200 energy and 230
		// coins. CLAIMED, PHOTO_PIECE and PACK grant nothing.
		case QnDailyReward.RewardType.STARTER_PACK:
			TPlainSingleton<QnHudController>.Instance.Hint += 40;
			TPlainSingleton<QnHudController>.Instance.Energy += 200;
			TPlainSingleton<QnHudController>.Instance.Coins += 230;
			TGlobalSingleton<QnGlobals>.Instance.StopSpecialOffer();
			TGlobalSingleton<QnShop>.Instance.StarterPackBought();
			break;
		}
	}

	/// <summary>
	/// Claims today's tab directly, without choosing a pack, and then closes the daily reward
	/// screen.
	/// </summary>
	public void ClaimReward()
	{
		int lastDailyRewardIndex = TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex;
		this.Award(this._data.tabs[lastDailyRewardIndex].type, this._data.tabs[lastDailyRewardIndex].count);
		TGlobalSingleton<QnReward>.Instance.SetRewardItem(this._data.tabs[lastDailyRewardIndex].type, this._data.tabs[lastDailyRewardIndex].count);
		TGlobalSingleton<QnGlobals>.Instance.OnDailyRewardClaimed();
		TPlainSingleton<QnHudController>.Instance.HideDailyReward();
		TPlainSingleton<QnHudController>.Instance.ShowRewardAnimation(null);
	}
}
