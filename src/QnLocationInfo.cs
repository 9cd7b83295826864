/*
 * Populates a location panel with its name, optional cost and high score, and draws a partly
 * filled bar and star for progress toward the next star.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QnLocationInfo : QnBehaviour {
	
	public TextMeshProUGUI locationName;
	
	public TextMeshProUGUI locationCost;
	
	public TextMeshProUGUI locationHighscore;
	
	public TextMeshProUGUI locationNextStarScore;
	public QnElement pointsToEarnText;
	
	public QnElement[] star;
	
	public QnElement scoreFillGlow;
	
	public UnityEngine.UI.Image scoreFill;
	
	
	public QnLocationInfo() {}
	
	public void SetInfo(string name, string cost, int stars, int highscore, int nextStarScore)
	{
		locationName.text = name;
		
		if(locationCost != null)
		{
		locationCost.text = cost;
		}
		
		locationHighscore.text = QnUtil.FormatNumber(highscore);
		
		locationNextStarScore.gameObject.SetActive(true);
		locationNextStarScore.text = QnUtil.FormatNumber(nextStarScore);
	
		float scoreRatio = 1f;
		// Zero points remaining means every star is earned: the bar and the current star stay
		// full, and the remaining-points number is hidden.
		if(nextStarScore == 0)
		{
			scoreFill.fillAmount = 1f;
			scoreFillGlow.Show();
			locationNextStarScore.gameObject.SetActive(false);
			pointsToEarnText._textMeshProUgui.text = game.GetLocalText("got_all_stars");
		}
		else
		{
			scoreFillGlow.Hide(0f, true);
			// Progress toward the next star; with 300 points left of a 1000-point level, the ratio
			// is 0.7. stars must be a valid index into _hoStarLevels.
			scoreRatio = 1f - Mathf.Clamp01((float)nextStarScore / TGlobalSingleton<QnGame>.Instance._hoStarLevels[stars]);
			scoreFill.fillAmount = scoreRatio;
			pointsToEarnText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("points_to_next_star");
		}
		
		for(int i=0;i<star.Length;i++)
		{
			// Stars below index stars show full, the star at index stars shows the partial ratio,
			// and later stars are hidden.
			if(i <= stars)
			{
				star[i].Show();
				if(i == stars)
				{
					star[i]._image.fillAmount = scoreRatio;
				}
				else
				{
					star[i]._image.fillAmount = 1f;
				}
			}
			else
			{
				star[i].Hide(0f, true);
			}
		}
		
	}
		
}
