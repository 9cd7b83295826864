/*
 * Runs a lock picking game in which the pins must be pressed in a hidden order. A pending-action
 * parameter sets how many pins are in play and which lock variant shows. Each press slides the
 * pick to the pin and pushes it up. Then the pin either lights green and advances _guessed, or
 * every pin drops and progress starts over. Pins beyond the length start raised and green. The
 * last correct pin triggers the unlock sequence and OnMgEnd, while timed steps run as delayed
 * coroutines with input locked.
 */
using UnityEngine;
using System.Collections;

public class SceneMgLockpick : TSceneCode {
	[Header("MG Lockpick Properties")]
	[Range(2f, 5f)]
	public int combinationLength = 5;

	/// <summary>
	/// Matched against the last two characters of each QnMgLockpickType object's name; e.g. a name
	/// ending in 02 is variant 2.
	/// </summary>
	public int mgType = 1;

	/// <summary>
	/// Pin numbers 1 to combinationLength in the order they must be pressed.
	/// </summary>
	private int[] _combination;

	/// <summary>
	/// Count of pins pressed in order so far, which is also the index of the next expected entry in
	/// _combination.
	/// </summary>
	private int _guessed;

	private QnMgLockpickType[] _mgTypes;

	private QnMgLockpickType _activeMgType;

	protected override void OnOpen() {
		TPlainSingleton<QnHudController>.Instance.HideHUD();
		if (TGlobalSingleton<QnGlobals>.Instance.pendingAction != null && TGlobalSingleton<QnGlobals>.Instance.pendingAction.parameters.Count > 0) {
			// Takes the length, then the lock variant, which stays as set when it is not given. A
			// length that is not a number or out of range is logged and set to 5.
			if (!int.TryParse(TGlobalSingleton<QnGlobals>.Instance.pendingAction.parameters[0], out combinationLength)) {
				combinationLength = 5;
				Debug.LogError("Provided MG parameter must be a number. (it is NOT)");
			}
			else if (combinationLength < 2 || combinationLength > 5) {
				combinationLength = 5;
				Debug.LogError("Provided MG parameter must be between 2 and 5, inclusive. (it is NOT)");
			}
			if (TGlobalSingleton<QnGlobals>.Instance.pendingAction.parameters.Count > 1 && !int.TryParse(TGlobalSingleton<QnGlobals>.Instance.pendingAction.parameters[1], out mgType)) {
				mgType = 1;
				Debug.LogError("Provided MG parameter must be a number. (it is NOT)");
			}
		}
		// FindObjectsOfTypeAll also returns inactive objects. A variant whose name lacks a
		// matching two-digit ending is hidden, and if several match, the last one wins.
		_mgTypes = Resources.FindObjectsOfTypeAll<QnMgLockpickType>();
		for (int i = 0; i < _mgTypes.Length; i++) {
			if (int.TryParse(_mgTypes[i].name.Substring(_mgTypes[i].name.Length - 2, 2), out int variant) && variant == mgType) {
				_activeMgType = _mgTypes[i];
			}
			else {
				_mgTypes[i].Hide();
			}
		}
		_combination = new int[combinationLength];
		for (int j = 0; j < combinationLength; j++) {
			_combination[j] = j + 1;
		}
		// Filled with 1 to n, then passed to QnUtil.Reshuffle; e.g. length 3 starts as 1, 2, 3.
		QnUtil.Reshuffle(ref _combination);
		// Length 5 skips the loop below; shorter lengths set the later pins aside.
		if (combinationLength >= 5) {
			return;
		}
		for (int k = 0; k < _activeMgType.pins.Length; k++) {
			// Pins past the length, such as pins[3] and pins[4] for length 3, stop taking input.
			// They sit raised at y 2.3 with the green glow, the height a correct press gives.
			if (k >= combinationLength) {
				_activeMgType.pins[k]._event.Disable();
				_activeMgType.pins[k].transform.position = new Vector3(_activeMgType.pins[k].transform.position.x, 2.3f, _activeMgType.pins[k].transform.position.z);
				_activeMgType.ADD_glow_green[k].Show();
				_activeMgType.ADD_glow_red[k].Hide();
			}
		}
	}

	private void OnPinPointerUp(int index) {
		// slideDelay is the extra delay spent sliding the pick to a different pin, 0 or 0.5 s.
		float slideDelay = 0f;
		if (_activeMgType.pick_holder.transform.position.x != _activeMgType.pins[index - 1].transform.position.x) {
			slideDelay += 0.5f;
			_activeMgType.pick_holder.AnimateMove(slideDelay, new Vector3(_activeMgType.pins[index - 1].transform.position.x, 0f, 0f), true, false, false);
		}
		// Input stays locked for the slide plus one second of push and return, so a press on a new
		// pin locks 1.5 s.
		game.DisableInputFor(slideDelay + 1f);
		// After the slide, the pick rises to y 1.3 and the pin to 2.3 over 0.45 s; half a second
		// later the pick drops back to 0.47.
		StartCoroutine(DelayedMove(_activeMgType.pick_holder, new Vector3(_activeMgType.pins[index - 1].transform.position.x, 1.3f, 0f), slideDelay));
		StartCoroutine(DelayedMove(_activeMgType.pins[index - 1], new Vector3(_activeMgType.pins[index - 1].transform.position.x, 2.3f, 0f), slideDelay, 0.45f));
		StartCoroutine(DelayedMove(_activeMgType.pick_holder, new Vector3(_activeMgType.pins[index - 1].transform.position.x, 0.47f, 0f), slideDelay + 0.5f));
		// Each number appears once in _combination, so pressing a pin that is already raised never
		// matches and resets progress. Example: with order 3, 1, 2, pressing 3 then 2 drops all
		// pins.
		if (_combination[_guessed] == index) {
			_guessed++;
			// The final pin locks input for 4 s: glows turn green after 1 s, the gear sound plays
			// at 2 s and OnMgEnd runs at 4 s.
			if (_guessed == combinationLength) {
				game.DisableInputFor(4f);
				StartCoroutine(GearsDelayed(1f, index));
				StartCoroutine(DelayedSoundGears(2f));
				Invoke("OnMgEnd", 4f);
			}
			else {
				Debug.Log(index);
				StartCoroutine(FadeInDelayed(1f, index));
			}
			return;
		}
		// A wrong pin drops every pin in play to y 1.2 after the push, fades their glows from
		// green to red and sets _guessed back to 0.
		for (int i = 0; i < combinationLength; i++) {
			StartCoroutine(DelayedMove(_activeMgType.pins[i], new Vector3(_activeMgType.pins[i].transform.position.x, 1.2f, 0f), slideDelay + 0.75f, 0.25f));
			StartCoroutine(FadeOutGreenDelayed(1f, index));
			StartCoroutine(DelayedSoundDown(1f));
		}
		_guessed = 0;
	}

	/// <summary>
	/// Lights one pin green once the push ends; index is 1-based like the pins.
	/// </summary>
	private IEnumerator FadeInDelayed(float delay, int index) {
		yield return new WaitForSeconds(delay);
		_activeMgType.ADD_glow_red[index - 1].FadeOut(0.3f, 1f, 0f, deactivate: true);
		_activeMgType.ADD_glow_green[index - 1].FadeIn(0.3f, 1f, 0f);
		audioSystem.PlayEffect("mg_lockpick_right");
	}

	/// <summary>
	/// Turns every pin in play green and starts the light and gear animations.
	/// </summary>
	private IEnumerator GearsDelayed(float delay, int index) {
		yield return new WaitForSeconds(delay);
		for (int i = 0; i < combinationLength; i++) {
			_activeMgType.ADD_glow_red[i].FadeOut(1f, 1f, 0f, deactivate: true);
			_activeMgType.ADD_glow_green[i].FadeIn(1f, 0f, 1f);
		}
		audioSystem.PlayEffect("mg_lockpick_unlocked_glow");
		Element("light").Animate("anim_lights_green");
		Element("gears").Animate("anim_geaars_01");
	}

	private IEnumerator FadeOutGreenDelayed(float delay, int index) {
		yield return new WaitForSeconds(delay);
		for (int i = 0; i < combinationLength; i++) {
			_activeMgType.ADD_glow_green[i].FadeOut(1f, 0f, 1f, deactivate: true);
			_activeMgType.ADD_glow_red[i].FadeIn(1f, 1f, 0f);
			audioSystem.PlayEffect("mg_lockpick_wrong");
		}
	}

	/// <summary>
	/// Waits delay seconds, then moves element over duration, which is 0.3 s unless given.
	/// </summary>
	private IEnumerator DelayedMove(QnElement element, Vector3 pos, float delay, float duration = 0.3f) {
		yield return new WaitForSeconds(delay);
		element.AnimateMove(duration, pos, true, true, false);
	}

	private IEnumerator DelayedSoundDown(float delay) {
		yield return new WaitForSeconds(delay);
		audioSystem.PlayEffect("mg_lockpick_pin_goes_down");
	}

	private IEnumerator DelayedSoundGears(float delay) {
		yield return new WaitForSeconds(delay);
		audioSystem.PlayEffect("mg_lockpick_unlocked_gears_rotating");
	}
}
