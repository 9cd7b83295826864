/*
 * Sets up one chapter case on a map screen. Start derives the case index from the object's name
 * and shows earned versus total stars from QnGlobals. It then applies the enabled or disabled
 * look, and it hides the star counter for cases past the last chapter in the build. Unlock enables
 * the case and reapplies that look.
 */
using UnityEngine;

public class QnCase : QnEvent
{
	[Header("QnCase properties")]
	public QnElement star;

	public TMPro.TextMeshPro starCountText;

	public QnElement popupAttacher;

	public QnElement locked;

	public QnElement caseNumber;

	[HideInInspector]
	public int caseIndex;

	private void Start()
	{
		// A name ending in "07" gives caseIndex 7; the name must end in two digits, or int.Parse
		// throws.
		this.caseIndex = int.Parse(base.name.Substring(base.name.Length - 2));
		// The index is padded back to two digits ("07") because that is the key form the star
		// lookups take.
		int caseStarCount = TGlobalSingleton<QnGlobals>.Instance.GetCaseStarCount(this.caseIndex.ToString("D2"));
		int caseTotalStarCount = TGlobalSingleton<QnGlobals>.Instance.GetCaseTotalStarCount(this.caseIndex.ToString("D2"));
		this.starCountText.text = string.Format("{0}/{1}", caseStarCount, caseTotalStarCount);
		this.caseNumber._textMeshPro.text = this.caseIndex.ToString();
		this.UpdateState();
		if (this.caseIndex <= TGlobalSingleton<QnGlobals>.Instance.LastChapterInBuild)
		{
			this.star.Show(1f);
			this.starCountText.gameObject.SetActive(true);
		}
		else
		{
			this.star.Hide(0f, true);
			this.starCountText.gameObject.SetActive(false);
		}
	}

	public void Unlock()
	{
		this.Enable();
		this.UpdateState();
	}

	private void UpdateState()
	{
		if (this.currentState == QnEvent.EventState.ENABLED)
		{
			this._element.Show(1f);
			// Only the case equal to LastChapter drops its lock overlay; other enabled cases keep
			// it.
			if (this.caseIndex == TGlobalSingleton<QnGlobals>.Instance.LastChapter)
			{
				this.locked.Hide(0f, true);
			}
		}
		else if (this.currentState == QnEvent.EventState.DISABLED)
		{
			this._element.Hide(0f, true);
		}
	}
}
