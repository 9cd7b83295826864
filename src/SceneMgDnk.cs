/*
 * Runs a matching game over two dishes of drifting particles. OnOpen deals particle types into the
 * dishes, and tapping a dish holder shows its particles, each drifting across a circle on its own
 * coroutine. Tapping a particle flies it to that dish's slot. Once both dishes have a pick,
 * same-type picks join and move to a result slot; otherwise both go back. Only types dealt into
 * both dishes can pair, and OnMgEnd follows the third match. _used, _virusRoutines and the two
 * pick fields are the state every handler shares.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneMgDnk : TSceneCode {
	public QnElement[] sample_holders;

	public QnElement[] flyaways;

	public QnElement virus_circle;

	public QnElement join;

	public QnElement join_particles;

	public QnElement[] wrong_particles;

	public QnElement[] result_place;

	/// <summary>
	/// Matches made so far; it also selects the result_place slot, so match 1 goes to slot 0.
	/// </summary>
	private int _matches;

	/// <summary>
	/// Dish currently shown, 1 or 2; -1 before any dish is tapped.
	/// </summary>
	private int _activeSample = -1;

	[Header("MG DNK Properties")]
	public int differentViruses = 10;

	/// <summary>
	/// Particle id picked from dish 1, or -1 when none; _virusB is the same for dish 2.
	/// </summary>
	private int _virusA = -1;

	private int _virusB = -1;

	/// <summary>
	/// Ids of picked particles; they are neither faded out nor restarted until a mismatch or a
	/// newer pick in the same dish removes them.
	/// </summary>
	private List<int> _used = new List<int>();

	/// <summary>
	/// Drift coroutine for each particle id now moving; an entry's presence is what lets a drift
	/// loop go on to its next pass.
	/// </summary>
	private Dictionary<int, Coroutine> _virusRoutines = new Dictionary<int, Coroutine>();

	/// <summary>
	/// Seconds that each pick, join and result flight takes, and how long input is locked for each.
	/// </summary>
	private float _flyawayDurations = 0.5f;

	/// <summary>
	/// Three distinct type ids, each placed in both dishes.
	/// </summary>
	private List<int> _combination = new List<int>();

	/// <summary>
	/// Type id to particle count shown in dish 1; _dishB is the same for dish 2. Types in _combination
	/// appear in both dishes, one with 1 and one with 2 particles.
	/// </summary>
	private Dictionary<int, int> _dishA = new Dictionary<int, int>();

	private Dictionary<int, int> _dishB = new Dictionary<int, int>();

	protected override void OnOpen() {
		TPlainSingleton<QnHudController>.Instance.HideHUD();
		HideViruses();
		SetupCombination();
	}

	/// <summary>
	/// Needs differentViruses of at least 3 so the distinct rolls can finish. It also needs empty
	/// dish dictionaries, since Add throws on a repeated key.
	/// </summary>
	private void SetupCombination() {
		_combination.Clear();
		int roll = -1;
		for (int i = 0; i < 3; i++) {
			do {
				roll = UnityEngine.Random.Range(0, differentViruses);
			}
			while (_combination.Contains(roll));
			_combination.Add(roll);
		}
		for (int j = 0; j < differentViruses; j++) {
			// Random.Range with ints excludes the max, so roll is 1 or 2.
			roll = UnityEngine.Random.Range(1, 3);
			if (_combination.Contains(j)) {
				if (roll == 1) {
					_dishA.Add(j, 1);
					_dishB.Add(j, 2);
				}
				else {
					_dishA.Add(j, 2);
					_dishB.Add(j, 1);
				}
				continue;
			}
			// Each other type goes to one dish only, with 2 particles. Roll 1 prefers dish 1 and
			// roll 2 prefers dish 2, while that dish holds fewer than differentViruses / 2 - 1
			// types, counting combination types already placed. With 10 that limit is 4, so a type
			// preferring a dish that already holds 4 goes to the other.
			if (roll == 1) {
				if (_dishA.Count < differentViruses / 2 - 1) _dishA.Add(j, 2);
				else _dishB.Add(j, 2);
			}
			if (roll == 2) {
				if (_dishB.Count < differentViruses / 2 - 1) _dishB.Add(j, 2);
				else _dishA.Add(j, 2);
			}
		}
		for (int k = 0; k < _combination.Count; k++) {
			UnityEngine.Debug.Log("combination " + k + 1 + " " + _combination[k]);
		}
	}

	/// <summary>
	/// index is 1 or 2, matching sample_holders[index - 1]; tapping the dish already shown does
	/// nothing. Switching stops all drifts and fades out the unpicked particles before the new
	/// dish's particles start. It plays animation 1 on the chosen holder and 2 on the one left.
	/// </summary>
	public void OnSamplePointerUp(int index) {
		if (_activeSample != index) {
			HideViruses();
			if (_activeSample == -1) {
				sample_holders[index - 1].Animate(1, 1f, float.NegativeInfinity, 0f);
			}
			else if (_activeSample == 1) {
				sample_holders[1].Animate(1, 1f, float.NegativeInfinity, 0f);
				sample_holders[0].Animate(2, 1f, float.NegativeInfinity, 0f);
			}
			else if (_activeSample == 2) {
				sample_holders[0].Animate(1, 1f, float.NegativeInfinity, 0f);
				sample_holders[1].Animate(2, 1f, float.NegativeInfinity, 0f);
			}
			_activeSample = index;
			ShowVirus();
		}
	}

	/// <summary>
	/// Does nothing while no dish is chosen.
	/// </summary>
	public void ShowVirus() {
		if (_activeSample == 1) {
			foreach (KeyValuePair<int, int> item in _dishA) {
				AddVirus(item.Key, item.Value);
			}
			return;
		}
		if (_activeSample == 2) {
			foreach (KeyValuePair<int, int> item in _dishB) {
				AddVirus(item.Key, item.Value);
			}
			return;
		}
	}

	/// <summary>
	/// Type t owns particle ids t*5+1 to t*5+5; e.g. type 3 is 16 to 20. Particles already picked
	/// count toward amount but are not restarted.
	/// </summary>
	private void AddVirus(int type, int amount) {
		int firstId = type * 5 + 1;
		int counted = 0;
		for (int i = firstId; i < firstId + 5; i++) {
			if (!_used.Contains(i)) {
				counted++;
				StartVirusMovement(i);
			}
			else {
				counted++;
			}
			// Counting starts at the beginning of the block, so a dish with count 1 only ever uses
			// the first id. If that id is picked, the type shows nothing in that dish.
			if (counted == amount) break;
		}
	}

	/// <summary>
	/// Stores the new coroutine over any old entry without stopping it. VirusMovement calls this at
	/// its own end, where the old coroutine is already finishing.
	/// </summary>
	private void StartVirusMovement(int index) {
		if (_virusRoutines.ContainsKey(index)) _virusRoutines[index] = StartCoroutine(VirusMovement(index));
		else _virusRoutines.Add(index, StartCoroutine(VirusMovement(index)));
	}

	public void HideViruses() {
		foreach (int key in _virusRoutines.Keys) {
			StopCoroutine(_virusRoutines[key]);
		}
		_virusRoutines.Clear();
		// Ids 1 to 70 are the 14 blocks of five that CompareViruses also scans; picked ids are
		// left where they are.
		for (int i = 1; i <= 70; i++) {
			if (!_used.Contains(i)) {
				QnElement virus = Element("virus_" + i.ToString("D2"));
				virus.transform.position = new Vector3(virus.transform.position.x, virus.transform.position.y, -1f);
				virus.FadeOut(0.3f);
			}
		}
	}

	/// <summary>
	/// Fades a rejected particle out, then restarts its drift after the 0.3 s fade if the dish shown
	/// holds it and has not restarted it already; otherwise ShowVirus brings it back with its dish.
	/// </summary>
	private IEnumerator HideVirus(int index) {
		// Stops only the drift for index. Removing the entry before the wait lets the check
		// afterwards see whether a dish switch restarted it meanwhile.
		foreach (int outerKey in _virusRoutines.Keys) {
			if (outerKey == index) {
				StopCoroutine(_virusRoutines[outerKey]);
			}
		}
		_virusRoutines.Remove(index);
		for (int i = 1; i <= 70; i++) {
			if (i == index) {
				QnElement virus = Element("virus_" + i.ToString("D2"));
				virus.transform.position = new Vector3(virus.transform.position.x, virus.transform.position.y, -1f);
				virus.FadeOut(0.3f);
			}
		}
		yield return new WaitForSeconds(0.3f);
		// A dish shows the first n ids of each type it holds, n being the type's count there.
		Dictionary<int, int> shown = (_activeSample == 1) ? _dishA : _dishB;
		if (!_virusRoutines.ContainsKey(index) && shown.ContainsKey((index - 1) / 5) && (index - 1) % 5 < shown[(index - 1) / 5]) StartVirusMovement(index);
	}

	private IEnumerator VirusMovement(int id) {
		// A random start delay of 0 to 5 s spreads out the particles' appearances.
		yield return new WaitForSeconds(Random.Range(0f, 5f));
		if (id > 0) {
			QnElement virus = Element("virus_" + id.ToString("D2"));
			virus.FadeIn(0.3f);
			virus.SetColider2DState(true);
			float angle = Random.Range(0, 360);
			float speed = Random.Range(6, 10);
			float radius = 2.8f;
			// Start and end both lie on the circle of radius 2.8 around virus_circle; 0.017453292
			// converts degrees to radians. The end is 90 to 269 degrees further on, reduced by 360
			// when above it; e.g. 300 + 200 = 500 becomes 140. This way each pass crosses the
			// circle.
			float x = virus_circle.transform.position.x + radius * Mathf.Cos(0.017453292f * angle);
			float y = virus_circle.transform.position.y + radius * Mathf.Sin(0.017453292f * angle);
			virus.transform.position = new Vector3(x, y, -1f);
			angle += Random.Range(90, 270);
			if (angle > 360f) {
				angle -= 360f;
			}
			x = virus_circle.transform.position.x + radius * Mathf.Cos(0.017453292f * angle);
			y = virus_circle.transform.position.y + radius * Mathf.Sin(0.017453292f * angle);
			virus.Flyaway(new Vector3(x, y, -1f), speed);
			// The wait is the Flyaway value, 6 to 9 from the int range, plus 1 or 2 s; e.g. 7 + 2
			// gives 9 s.
			float delayBetween = speed + Random.Range(1, 3);
			yield return new WaitForSeconds(delayBetween);
			// Only a particle that is still registered and not picked chains another pass, which
			// replaces this entry.
			if (_used.Contains(id)) {
				_virusRoutines.Remove(id);
			}
			else if (_virusRoutines.ContainsKey(id)) {
				StartVirusMovement(id);
			}
		}
		else {
			Debug.LogError("Invalid virus index " + id);
		}
		yield return null;
	}

	/// <summary>
	/// index is the tapped particle's id. A newer pick in the same dish replaces the old one, which
	/// bursts wrong particles, leaves _used and fades out through HideVirus. The new pick loses its
	/// collider, moves to z -20 and flies to the shown dish's flyaways slot, with input locked for
	/// the flight.
	/// </summary>
	public void OnVirusPointerUp(int index) {
		if (_virusRoutines.ContainsKey(index)) {
			StopCoroutine(_virusRoutines[index]);
			_virusRoutines.Remove(index);
		}
		else {
			Debug.LogError("Trying to remove index " + index);
		}
		_used.Add(index);
		if (_activeSample == 1) {
			if (_virusA != -1) {
				wrong_particles[0].transform.position = Element("virus_" + _virusA.ToString("D2")).transform.position;
				wrong_particles[0]._particleSystem.Emit(100);
				_used.Remove(_virusA);
				StartCoroutine(HideVirus(_virusA));
			}
			_virusA = index;
		}
		else if (_activeSample == 2) {
			if (_virusB != -1) {
				wrong_particles[0].transform.position = Element("virus_" + _virusB.ToString("D2")).transform.position;
				wrong_particles[0]._particleSystem.Emit(100);
				_used.Remove(_virusB);
				StartCoroutine(HideVirus(_virusB));
			}
			_virusB = index;
		}
		QnElement virus = Element("virus_" + index.ToString("D2"));
		virus.SetColider2DState(false);
		virus.transform.position = new Vector3(virus.transform.position.x, virus.transform.position.y, -20f);
		game.DisableInputFor(_flyawayDurations);
		virus.Flyaway(flyaways[_activeSample - 1].transform.position, _flyawayDurations);
		// With a pick from each dish, a match runs after the 0.5 s flight; a mismatch waits 1 s
		// with input locked before sending both back.
		if (_virusA != -1 && _virusB != -1) {
			if (CompareViruses()) {
				Invoke("OnVirusMatch", _flyawayDurations);
			}
			else {
				game.DisableInputFor(1f);
				Invoke("OnVirusMissMatch", 1f);
			}
		}
	}

	/// <summary>
	/// Chains by Invoke: both picks fly to join, then OnJoin sends A to its result slot and hides
	/// B, then OnMatched clears the picks. Each step takes 0.5 s with input locked.
	/// </summary>
	private void OnVirusMatch() {
		_matches++;
		game.DisableInputFor(_flyawayDurations);
		Element("virus_" + _virusA.ToString("D2")).Flyaway(join.transform.position, _flyawayDurations);
		Element("virus_" + _virusB.ToString("D2")).Flyaway(join.transform.position, _flyawayDurations);
		Invoke("OnJoin", _flyawayDurations);
	}

	private void OnJoin() {
		join_particles._particleSystem.Emit(100);
		game.DisableInputFor(_flyawayDurations);
		// _matches was already raised in OnVirusMatch, so the first match uses result_place[0].
		Element("virus_" + _virusA.ToString("D2")).Flyaway(result_place[_matches - 1].transform.position, _flyawayDurations);
		Element("virus_" + _virusB.ToString("D2")).Hide();
		Invoke("OnMatched", _flyawayDurations);
	}

	/// <summary>
	/// Matched ids stay in _used, so later dish switches neither fade nor restart them.
	/// </summary>
	private void OnMatched() {
		_virusA = -1;
		_virusB = -1;
		if (_matches == 3) {
			Invoke("OnMgEnd", 1f);
		}
	}

	/// <summary>
	/// Both picks leave _used, so HideVirus can bring them back if the shown dish holds them.
	/// </summary>
	private void OnVirusMissMatch() {
		wrong_particles[0].transform.position = Element("virus_" + _virusA.ToString("D2")).transform.position;
		wrong_particles[1].transform.position = Element("virus_" + _virusB.ToString("D2")).transform.position;
		wrong_particles[0]._particleSystem.Emit(100);
		wrong_particles[1]._particleSystem.Emit(100);
		_used.Remove(_virusA);
		_used.Remove(_virusB);
		StartCoroutine(HideVirus(_virusA));
		StartCoroutine(HideVirus(_virusB));
		_virusA = -1;
		_virusB = -1;
		Debug.Log("Not a match.");
	}

	/// <summary>
	/// True when both ids fall in the same block of five, which is the same type; e.g. 17 and 19
	/// share 16 to 20, type 3. A pair always has one id from each dish, and each non-combination
	/// type is in one dish only, so only combination types can match.
	/// </summary>
	private bool CompareViruses() {
		for (int type = 0; type < 14; type++) {
			int firstId = type * 5 + 1;
			int lastId = type * 5 + 5;
			if (_virusA >= firstId && _virusA <= lastId && _virusB >= firstId && _virusB <= lastId) {
				return true;
			}
		}
		return false;
	}
}
