/*
 * Displays one day slot of the daily reward strip: an icon, a count, a day label and a glow.
 * QnDailyReward drives each part through a separate setter.
 */
using UnityEngine;

public class QnDailyBonusHolder : QnBehaviour
{
	public QnElement _icon;

	public QnElement _countText;

	public QnElement _dayText;

	public QnElement _glow;

	public void SetIcon(QnDailyReward.RewardType type)
	{
		// The enum's integer value indexes the icon array, so the sprites must stay in enum order.
		this._icon._image.sprite = TGlobalSingleton<QnDailyReward>.Instance._icons[(int)type];
		QnUtil.SetImageSpriteSize(ref this._icon._image, 1000f);
		// Extended energy has no count, so its count text is hidden.
		if (type == QnDailyReward.RewardType.EXTEND_ENERGY)
		{
			this._countText.Hide(0f, true);
		}
		else
		{
			this._countText.Show(1f);
		}
	}

	public void ShowMissed(bool yes)
	{
		if (yes)
		{
			this._countText.Show(1f);
		}
		else
		{
			this._countText.Hide(0f, true);
		}
	}

	public void SetText(int count)
	{
		// -1 clears the text; any other value shows as, for example, "X5".
		if (count == -1)
		{
			this._countText._textMeshProUgui.text = string.Empty;
		}
		else
		{
			this._countText._textMeshProUgui.text = "X" + count.ToString();
		}
	}

	public void SetDay(int day)
	{
		if (day == -1)
		{
			this._dayText._textMeshProUgui.text = string.Empty;
		}
		else
		{
			// For example, day 3 shows the localized "day" text followed by " 3".
			this._dayText._textMeshProUgui.text = base.game.GetLocalText("day") + " " + day.ToString();
		}
	}

	public void SetGlow(bool yes)
	{
		if (yes)
		{
			this._glow.Show(1f);
		}
		else
		{
			this._glow.Hide(0f, true);
		}
	}
}
