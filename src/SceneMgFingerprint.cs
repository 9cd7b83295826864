/*
 * Runs a scan game in which a pending-action parameter picks one print set and three of its clues
 * are chosen at random. Holding on a print fills a ring for one second before it counts as found.
 * Presses come from the pointer handlers or from FpDetector's trigger messages, which start the
 * fill after 0.7 s over a clue. Both share fillRoutine and printId, so one fill runs at a time.
 * Each find hides the clue, shows a check mark in its slot and shrinks the match count, and
 * reaching printsNumber ends the game.
 */
using UnityEngine;
using System.Collections;

public class SceneMgFingerprint : TSceneCode {
	[Header("MG Fingerprints Properties")]
	public int printsNumber = 3;

	public string mgType = "FINGER";

	public QnElement[] checkMarks;

	public QnElement peopleText;

	public QnElement fillCircle;

	public QnElement checkParticles;

	public QnElement[] sharpPrint;

	public QnElement[] blurPrint;

	public QnElement[] clueGroup;

	public QnElement[] clueTargetGroup;

	/// <summary>
	/// Found flags indexed by print number minus 1, so prints 1 to 9.
	/// </summary>
	private bool[] _found = new bool[9];

	private int CROP_X_ID;

	private Material _material;

	/// <summary>
	/// Shown match count, divided by 220 on each find.
	/// </summary>
	private int startPeopleNum = 10536000;

	/// <summary>
	/// Print whose fill is running or was last pressed; -1 after a find.
	/// </summary>
	private int printId = -1;

	private int zoomLvl = -1;

	private Coroutine fillRoutine;

	private Coroutine fpFoundRoutine;

	private int _printsFound;

	private QnElement[] clues;

	private QnElement[] clueTargets;

	protected override void OnOpen() {
		TPlainSingleton<QnHudController>.Instance.HideHUD();
		// SetupGame must run before SetClues, which shuffles the arrays SetupGame fills.
		SetupGame();
		SetClues();
		peopleText.Hide();
		CROP_X_ID = Shader.PropertyToID("_AlphaOffset");
		// Reading material gives this renderer its own instance, which OnDestroy destroys.
		_material = fillCircle.GetComponent<SpriteRenderer>().material;
	}

	private void SetupGame() {
		if (TGlobalSingleton<QnGlobals>.Instance.pendingAction != null && TGlobalSingleton<QnGlobals>.Instance.pendingAction.parameters.Count > 0) {
			mgType = TGlobalSingleton<QnGlobals>.Instance.pendingAction.parameters[0];
		}
		else {
			Debug.LogError(_activeSceneName + " is missing required MG parameter! MG will revert to default settings.");
		}
		// Enum.Parse needs the exact name and throws on an unknown one; e.g. FOOT gives set 1. The
		// number indexes sharpPrint, blurPrint and both clue groups.
		int printSet = (int)System.Enum.Parse(typeof(MgType), mgType);
		for (int i = 0; i < sharpPrint.Length; i++) {
			if (i == printSet) {
				sharpPrint[i].Show();
				blurPrint[i].Show();
				// Clues and targets are taken in child order, with target j paired to clue j. The
				// clue group's child count sizes both arrays.
				clues = new QnElement[clueGroup[i].transform.childCount];
				clueTargets = new QnElement[clueGroup[i].transform.childCount];
				for (int j = 0; j < clues.Length; j++) {
					clues[j] = clueGroup[i].transform.GetChild(j).GetComponent<QnElement>();
					clueTargets[j] = clueTargetGroup[i].transform.GetChild(j).GetComponent<QnElement>();
				}
			}
			else {
				sharpPrint[i].Hide();
				blurPrint[i].Hide();
				clueGroup[i].Hide();
				clueTargetGroup[i].Hide();
			}
		}
	}

	public void OnFingerprintPointerDown(int index) {
		// Pressing the same print again restarts its fill, so only one fill runs.
		if (fillRoutine != null && printId == index) {
			StopCoroutine(fillRoutine);
			fillRoutine = StartCoroutine(CircleFill(index));
			return;
		}
		printId = index;
		if (fillRoutine != null) {
			StopCoroutine(fillRoutine);
		}
		fillRoutine = StartCoroutine(CircleFill(index));
	}

	private void SetClues() {
		// Fisher-Yates shuffle: each slot swaps with a random slot at or after it.
		for (int i = 0; i < clues.Length; i++) {
			QnElement clue = clues[i];
			int swapIndex = UnityEngine.Random.Range(i, clues.Length);
			clues[i] = clues[swapIndex];
			clues[swapIndex] = clue;
		}
		for (int j = 0; j < clues.Length; j++) {
			// The last two name characters give the clue number, so clue_07 pairs with
			// clueTargets[6]. The first three shuffled clues are shown at the check mark slots,
			// and the rest are hidden with their targets.
			int clueNumber = int.Parse(clues[j].name.Substring(clues[j].name.Length - 2));
			if (j < 3) {
				clues[j].Show();
				clueTargets[clueNumber - 1].Show();
				clues[j].transform.position = checkMarks[j].transform.position;
			}
			else {
				clues[j].Hide();
				clueTargets[clueNumber - 1].Hide();
			}
		}
	}

	private IEnumerator CircleFill(int fingerprintIndex) {
		fillCircle.AnimateFx(2);
		float start = 0f;
		float time = 1f;
		float target = 1f;
		// Steps _AlphaOffset from 0 to 1 over one second of frame time. The last step can stop
		// short of 1, so the value is set to 1 after the loop before the print counts as found.
		for (float t = 0f; t <= time; t += Time.deltaTime) {
			_material.SetFloat(CROP_X_ID, Mathf.Lerp(start, target, t / time));
			yield return new WaitForEndOfFrame();
		}
		_material.SetFloat(CROP_X_ID, target);
		FingerprintFound(fingerprintIndex);
		yield return null;
	}

	/// <summary>
	/// Releasing before the second is up cancels the fill without a find; the next press starts
	/// again from 0.
	/// </summary>
	public void OnFingerprintPointerUp(int index) {
		if (fillRoutine != null) {
			StopCoroutine(fillRoutine);
			fillRoutine = null;
			fillCircle.AnimateFx(1);
		}
	}

	private void FingerprintFound(int index) {
		audioSystem.PlayEffect("mg_correct_glow");
		int foundIndex = index - 1;
		string clueName = "clue_" + index.ToString("D2");
		// The clue's array slot i is also its check mark slot, because SetClues placed the shown
		// clues at checkMarks[i].
		for (int i = 0; i < clues.Length; i++) {
			if (clues[i].name == clueName) {
				clues[i].Hide();
				checkMarks[i].Show();
				checkMarks[i].transform.position = clues[i].transform.position;
				checkParticles.transform.position = checkMarks[i].transform.position;
				checkParticles._particleSystem.Emit(100);
				break;
			}
		}
		clueTargets[index - 1].Deactivate();
		_found[foundIndex] = true;
		UpdateText();
		fillCircle.AnimateFx(1);
		// Clears the fill state so the next press starts fresh.
		printId = -1;
		fillRoutine = null;
		_printsFound++;
		if (_printsFound == printsNumber) {
			// Input stays locked for the 0.5 s before OnMgEnd.
			game.DisableInputFor(0.5f);
			Invoke("OnMgEnd", 0.5f);
		}
	}

	private void UpdateGlows() {
		for (int i = 0; i < 3; i++) {
			checkMarks[i].Hide();
		}
		for (int j = 1; j <= 9; j++) {
			clues[j - 1].Show();
			if (_found[j - 1]) {
				clues[j - 1].transform.GetChild(0).gameObject.SetActive(value: true);
				if (clues[j - 1].gameObject.activeInHierarchy) {
					for (int mark = 3; mark > 0; mark--) {
						if ((j - zoomLvl * 3) % mark == 0) {
							checkMarks[mark - 1].Show();
							break;
						}
					}
					clues[j - 1].Hide();
				}
			}
			else {
				clues[j - 1].transform.GetChild(0).gameObject.SetActive(value: false);
			}
		}
	}

	private void UpdateText() {
		// Integer division by 220 turns 10536000 into 47890, then 217, then 0, which is raised to
		// 1, so the third find reads 1 MATCH.
		startPeopleNum /= 220;
		if (startPeopleNum == 0) {
			startPeopleNum = 1;
		}
		peopleText._textMeshPro.text = QnUtil.FormatNumber(startPeopleNum) + " MATCH";
	}

	/// <summary>
	/// Called by FpDetector through SendMessage with the clue object; the name's last two digits
	/// give the print number. Entering another clue restarts the 0.7 s delay for that clue.
	/// </summary>
	public void OnFpDetectorCollisionEnter(GameObject target) {
		if (fpFoundRoutine != null) {
			StopCoroutine(fpFoundRoutine);
		}
		int index = int.Parse(target.name.Substring(target.name.Length - 2));
		fpFoundRoutine = StartCoroutine(FpFoundRoutine(index, 0.7f));
	}

	public void OnFpDetectorCollisionStay(GameObject target) {
	}

	/// <summary>
	/// Leaving a clue cancels the pending delay and any running fill, as a pointer release would.
	/// </summary>
	public void OnFpDetectorCollisionExit(GameObject target) {
		if (fpFoundRoutine != null) {
			StopCoroutine(fpFoundRoutine);
		}
		int index = int.Parse(target.name.Substring(target.name.Length - 2));
		OnFingerprintPointerUp(index);
	}

	private IEnumerator FpFoundRoutine(int index, float delay) {
		yield return new WaitForSeconds(delay);
		OnFingerprintPointerDown(index);
	}

	protected override void OnDestroy() {
		UnityEngine.Object.Destroy(_material);
	}

	/// <summary>
	/// Names must match the parameter text exactly; each value indexes the print and clue arrays.
	/// </summary>
	private enum MgType {
		FINGER,
		FOOT,
		MAP,
		MAPCH10
	}
}
