/*
 * Runs a four-phase barcode matching minigame. OnOpen reads the game type from the pending
 * action's first parameter. It then shows only that type's first group and big clue, and hides the
 * four correct marks. Each OnBarcodeClick, sent by QnBarcodeClick, starts BarcodeCheck, which
 * moves the clicked barcode onto the current big clue and compares its name index with that
 * phase's correct index. A match fades out the current group, reveals the next one and advances
 * _currentPhase, while a miss plays an error sound and moves the barcode back. The fourth match
 * schedules OnMgEnd.
 */
using UnityEngine;
using System.Collections;

public class SceneMgBarcode : TSceneCode {
	[HeaderAttribute("SceneMgBarcode Properties")]
	public int mgType = 1;

	/// <summary>
	/// Set by SetupGame only when an element name matches mgType exactly; otherwise it stays null.
	/// </summary>
	private MgBarcodeGameType _activeType;
	/// <summary>
	/// Runs from 1 to 4 and is advanced only by BarcodeCheck after a correct pick.
	/// </summary>
	private int _currentPhase = 1;

	protected override void OnOpen ()
	{
		audioSystem.ChangeMusic("DH2_Track005_MiniGame_Take001");

		TPlainSingleton<QnHudController>.Instance.HideHUD();

		SetupGame();
	}

	private void SetupGame()
	{
		// block of checking pendingaction with safety precaution, in case an HS doesnt have pendingactions set up.
		if(TGlobalSingleton<QnGlobals>.Instance.pendingAction!=null && TGlobalSingleton<QnGlobals>.Instance.pendingAction.parameters.Count > 0)
		{
			// A failed TryParse leaves mgType at 0, so it is put back to 1 here.
			if (!int.TryParse(TGlobalSingleton<QnGlobals>.Instance.pendingAction.parameters[0], out mgType))
			{
				Debug.Log ("Error parsing MgType, are you sure you typed a number there?");
				mgType = 1;
			}
		}
		else
		{
			// mgType keeps its field value in this branch.
			Debug.LogError(_activeSceneName + " is missing required MG parameter! MG will revert to default settings.");
		}
		
		// loop and find active type
		for (int i = 0; i < elements.Count; i++) 
		{
			// Every type_ element except the selected one is hidden.
			if(elements[i].name.StartsWith("type_"))
			{
				if(elements[i].name != ("type_" + mgType.ToString("D2")))
				{
					// if gt is not active gt, then hide it
					elements [i].Hide (0f, true);
					// These two animations start once per hidden type, so three other types start
					// them three times and a lone type never starts them.
					Element ("lines_and_squares").Animate ("anim_01", 1f, float.NegativeInfinity, 0f);
					Element ("type_" + mgType.ToString("D2")).Animate ("anim_clues_01", 1f, float.NegativeInfinity, 0f);
				}
				else
				{
					// if its active gt, save ref for easer use
					_activeType = elements[i].GetComponent<MgBarcodeGameType>();
				}
			}
		}

		// setup active type
		// group 01
		_activeType.group01.Show (1f);
		
		// group 02
		_activeType.group02.Hide (0f, true);
		
		// group 03
		_activeType.group03.Hide (0f, true);
		
		// group 04
		_activeType.group04.Hide (0f, true);

		// clue big setup
		// clue 01
		_activeType.clueBig01.Show (1f);
		// clue 02
		_activeType.clueBig02.Hide (0f, true);
		// clue 03
		_activeType.clueBig03.Hide (0f, true);
		// clue 04
		_activeType.clueBig04.Hide (0f, true);

		// All marks start hidden, and each solved phase fades in its own mark.
		Element("correct_mark_01").Hide (0f, true);
		Element("correct_mark_02").Hide (0f, true);
		Element("correct_mark_03").Hide (0f, true);
		Element("correct_mark_04").Hide (0f, true);
	}

	/// <summary>
	/// Barcode Game Logic
	/// </summary>
	/// <param name="element">Element.</param>
	private void OnBarcodeClick(QnElement element)
	{
		// SendMessage reaches this private method. Each click starts its own coroutine, and
		// BarcodeCheck locks input at once.
		StartCoroutine(BarcodeCheck(element));
	}
	
	private IEnumerator BarcodeCheck(QnElement element)
	{
		// Saved so that a wrong pick can be moved back to where it started.
		Vector3 startPos = element.transform.position;
		game.DisableInputFor(1f);

		if(_currentPhase == 1)
		{
			element.AnimateMove (0.5f, _activeType.clueBig01.transform.position, true, true, false);
			// Waits out the 0.5 s move plus 0.15 s before judging the pick.
			yield return new WaitForSeconds (0.5f + 0.15f);
			if(QnUtil.GetObjectIndex(element.name) == _activeType.correctIndex01)
			{
				// Sets a new lock for the reveal sequence that follows.
				game.DisableInputFor(1.03f);
				Element("correct_mark_01").FadeIn (0.3f, 1f, -1f);
				_activeType.clueSmallFound01.FadeIn (0.3f, 1f, -1f);
				// Each phase places the selector at its own fixed coordinates.
				_activeType.selectElement.transform.position = new Vector3(3.389f, 2.61f, -12f);
				audioSystem.PlayEffect("mg_correct_click");

				for (int i = 0; i < _activeType.group01.transform.childCount; i++) 
				{
					_activeType.group01.transform.GetChild(i).GetComponent<QnElement>().FadeOut (0.3f, 0f, -1f, true);
				}
				// Lets the old group fade out before the big clue is swapped.
				yield return new WaitForSeconds (0.3f);
				_activeType.clueBig01.FadeOut (0.3f, 0f, -1f, true);
				_activeType.clueBig02.FadeIn (0.3f, 1f, -1f);
				// Advanced before the next group appears, so the next click is judged against
				// group 2.
				_currentPhase = 2;

				_activeType.group02.Show (1f);
				for (int i = 0; i < _activeType.group02.transform.childCount; i++) 
				{
					// Each child is hidden first and then faded in.
					_activeType.group02.transform.GetChild(i).GetComponent<QnElement>().Hide (0f, true);
					_activeType.group02.transform.GetChild(i).GetComponent<QnElement>().FadeIn (0.3f, 1f, -1f);
				}
			}
			else
			{
				audioSystem.PlayEffect("error");
				// The phase is unchanged, so the player retries the same group from startPos.
				element.AnimateMove (0.25f, startPos, true, true, false);
				yield return new WaitForSeconds (0.25f);
			}
		}
		else if(_currentPhase == 2)
		{
			// Phases 2 and 3 repeat phase 1 with the next group, clue, mark and correct index.
			element.AnimateMove (0.5f, _activeType.clueBig02.transform.position, true, true, false);
			yield return new WaitForSeconds (0.5f + 0.15f);
			if(QnUtil.GetObjectIndex(element.name) == _activeType.correctIndex02)
			{
				game.DisableInputFor(1.03f);
				Element("correct_mark_02").FadeIn (0.3f, 1f, -1f);
				_activeType.clueSmallFound02.FadeIn (0.3f, 1f, -1f);
				_activeType.selectElement.transform.position = new Vector3(1.35f, 1.94f, -12f);
				audioSystem.PlayEffect("mg_correct_click");

				for (int i = 0; i < _activeType.group02.transform.childCount; i++) 
				{
					_activeType.group02.transform.GetChild(i).GetComponent<QnElement>().FadeOut (0.3f, 0f, -1f, true);
				}
				yield return new WaitForSeconds (0.3f);
				_activeType.clueBig02.FadeOut (0.3f, 0f, -1f, true);
				_activeType.clueBig03.FadeIn (0.3f, 1f, -1f);
				_currentPhase = 3;
				
				_activeType.group03.Show (1f);
				for (int i = 0; i < _activeType.group03.transform.childCount; i++) 
				{
					_activeType.group03.transform.GetChild(i).GetComponent<QnElement>().Hide (0f, true);
					_activeType.group03.transform.GetChild(i).GetComponent<QnElement>().FadeIn (0.3f, 1f, -1f);
				}
			}
			else
			{
				audioSystem.PlayEffect("error");
				element.AnimateMove (0.25f, startPos, true, true, false);
				yield return new WaitForSeconds (0.25f);
			}
		}
		else if(_currentPhase == 3)
		{
			element.AnimateMove (0.5f, _activeType.clueBig03.transform.position, true, true, false);
			yield return new WaitForSeconds (0.5f + 0.15f);
			if(QnUtil.GetObjectIndex(element.name) == _activeType.correctIndex03)
			{
				game.DisableInputFor(1.03f);
				Element("correct_mark_03").FadeIn (0.3f, 1f, -1f);
				_activeType.clueSmallFound03.FadeIn (0.3f, 1f, -1f);
				_activeType.selectElement.transform.position = new Vector3(3.389f, 1.94f, -12f);
				audioSystem.PlayEffect("mg_correct_click");

				for (int i = 0; i < _activeType.group03.transform.childCount; i++) 
				{
					_activeType.group03.transform.GetChild(i).GetComponent<QnElement>().FadeOut (0.3f, 0f, -1f, true);
				}
				yield return new WaitForSeconds (0.3f);
				_activeType.clueBig03.FadeOut (0.3f, 0f, -1f, true);
				_activeType.clueBig04.FadeIn (0.3f, 1f, -1f);
				_currentPhase = 4;
				
				_activeType.group04.Show (1f);
				for (int i = 0; i < _activeType.group04.transform.childCount; i++) 
				{
					_activeType.group04.transform.GetChild(i).GetComponent<QnElement>().Hide (0f, true);
					_activeType.group04.transform.GetChild(i).GetComponent<QnElement>().FadeIn (0.3f, 1f, -1f);
				}
			}
			else
			{
				audioSystem.PlayEffect("error");
				element.AnimateMove (0.25f, startPos, true, true, false);
				yield return new WaitForSeconds (0.25f);
			}
		}
		else
		{
			// Every phase other than 1 to 3 lands here, which in play is phase 4.
			element.AnimateMove (0.5f, _activeType.clueBig04.transform.position, true, true, false);
			yield return new WaitForSeconds (0.5f + 0.15f);
			if(QnUtil.GetObjectIndex(element.name) == _activeType.correctIndex04)
			{
				// Input stays locked for the 2 seconds before the game ends.
				game.DisableInputFor(2f);
				Element("correct_mark_04").FadeIn (0.3f, 1f, -1f);
				// There is no next group, so the selector fades out instead of moving.
				_activeType.selectElement.FadeOut (0.5f, 0f, -1f, true);
				_activeType.clueSmallFound04.FadeIn (0.3f, 1f, -1f);
				audioSystem.PlayEffect("mg_correct_click");
				// Ends the minigame after the same 2 seconds that the input lock covers.
				Invoke ("OnMgEnd", 2f);
			}
			else
			{
				audioSystem.PlayEffect("error");
				element.AnimateMove (0.25f, startPos, true, true, false);
				yield return new WaitForSeconds (0.25f);
			}
		}
		yield return null;
	}
}
