/*
 * Controls a map location marker. Start loads saved stars, score, highscore, play count and energy
 * cost from QnGlobals.locations by locationName, or registers the location through AddLocation if
 * no entry exists. It then sets the completion marks and the star text, and fills a progress bar
 * through the marker's own material. A pointer release opens the location info dialog unless a
 * black backdrop is active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(PolygonCollider2D))]
public class QnLocation : QnEvent
{
	public QnElement star;

	public QnElement check;

	public QnElement completed;

	public QnElement bar;

	public QnElement starsText;

	public QnGlobals.HoType type;

	public Sprite searchBack;

	public Sprite thumbnail;

	[HideInInspector]
	public int hoPlays = 1;

	[Header("Location properties")]
	[HideInInspector]
	public int starCountValue;

	[HideInInspector]
	public string locationName;

	public int energyCost;

	[HideInInspector]
	public string actualLocationName;

	[HideInInspector]
	public int score;

	[HideInInspector]
	public int highscore;

	private Material _barMaterial;

	private void Start()
	{
		this.actualLocationName = this.GetActualLocationName();
		if (TGlobalSingleton<QnGlobals>.Instance.locations.ContainsKey(this.locationName))
		{
			this.starCountValue = TGlobalSingleton<QnGlobals>.Instance.locations[this.locationName].starCount;
			this.starsText._textMeshPro.text = this.starCountValue + "/" + QnGame.MAX_STARS;
			// A full star count shows the completed mark and the check, and hides the star.
			if (this.starCountValue == QnGame.MAX_STARS)
			{
				this.completed.Show(1f);
				this.check.Show(1f);
				this.star.Hide(0f, true);
			}
			else
			{
				this.completed.Hide(0f, true);
				this.check.Hide(0f, true);
				this.star.Show(1f);
			}
			this.score = TGlobalSingleton<QnGlobals>.Instance.locations[this.locationName].score;
			this.highscore = TGlobalSingleton<QnGlobals>.Instance.locations[this.locationName].highscore;
			this.hoPlays = TGlobalSingleton<QnGlobals>.Instance.locations[this.locationName].hoPlays;
			this.energyCost = TGlobalSingleton<QnGlobals>.Instance.locations[this.locationName].energyCost;
			// Reading Renderer.material gives this renderer its own material copy, which OnDestroy
			// then destroys.
			this._barMaterial = this.bar.GetComponent<Renderer>().material;
			if (this.starCountValue > 0)
			{
				// Each star fills 0.2 of the bar; 3 stars give 0.6, and 5 stars fill it
				// completely.
				this._barMaterial.SetFloat("_FillX", 0.2f * this.starCountValue);
			}
			else
			{
				this._barMaterial.SetFloat("_FillX", 0f);
			}
		}
		else
		{
			// A location not yet saved is registered, and it starts with an empty bar and no
			// completion marks.
			TGlobalSingleton<QnGlobals>.Instance.AddLocation(this);
			this.completed.Hide(0f, true);
			this.check.Hide(0f, true);
			this.starsText._textMeshPro.text = "0/" + QnGame.MAX_STARS;
			this._barMaterial = this.bar.GetComponent<Renderer>().material;
			this._barMaterial.SetFloat("_FillX", 0f);
		}
		// A disabled location is hidden after its data is loaded.
		if (this.currentState == QnEvent.EventState.DISABLED)
		{
			this._element.Hide(0f, true);
		}
	}

	private void OnDestroy()
	{
		this.thumbnail = null;
		this.searchBack = null;
		UnityEngine.Object.Destroy(this._barMaterial);
	}

	protected override void OnEnable()
	{
		this._element.Show(1f);
	}

	public void PlayUnlockAnim()
	{
		this.audioSystem.PlayEffect("location_pop_out", false, 0.1f, 1f, 1f);
		this._element.Animate(1, 1f, float.NegativeInfinity, 0f);
	}

	public override void PointerUp(PointerEventData e)
	{
		this.ShowLocationDialog();
	}

	public void ShowLocationDialog()
	{
		if (!this.hud.BlackBackActive())
		{
			this.hud.ShowLocationInfo(this);
		}
	}

	public string GetActualLocationName()
	{
		// locationName serves as the localization key, and the result is capitalized for display.
		string localText = this.game.GetLocalText(this.locationName);
		return QnUtil.Capitalize(localText);
	}
}
