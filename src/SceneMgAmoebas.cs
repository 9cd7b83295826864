using UnityEngine;
using System;

/// <summary>
/// Scene mg amoebas.
/// </summary>
public class SceneMgAmoebas : TSceneCode
{
	public QnElement 						particles;										// Collision glow
	public QnElement 						fillCircle;										// Drag Circle
	public QnElement						match_particle;									// successful match confirmation
	
	private Coroutine						fillRoutine;									// cleanup reference
	private Coroutine						fpFoundRoutine;									// cleanup reference
	// internals
	private int 				CROP_X_ID;												// shader property id for the crop_x value
	private Material			_material;												// material cache
	/// <summary>
	/// Doubles as the position in _sequence of the clue currently shown, so it must only grow by
	/// one per find.
	/// </summary>
	private int					_cluesFound;											// clues found count

	public QnElement[] 		hotspots;													// Clue Collider Reference
	public QnElement[]		bhotspots;													// B Hotspot Collider Reference
	public QnElement[]		clues;														// Challenge center clue references
	public int 				cluesToFind	= 3;											// How many clues we need to find to finish the minigame
	private int[]			_sequence;													// Clues pool
	
	/// <summary>
	/// called when the scene object is opened
	/// </summary>
	protected override void OnOpen ()
	{
		TPlainSingleton<QnHudController>.Instance.HideHUD();							// no hud in minigames

		CROP_X_ID = Shader.PropertyToID("_AlphaOffset");								// cache the shader property id
		_material = fillCircle.GetComponent<SpriteRenderer>().material;					// cache the material
		
		// Hotspots and bhotspots are indexed through the same shuffled values, so they must have
		// at least as many entries as clues.
		_sequence = new int[clues.Length];												// Create a pool of numbers
		for (int i = 0; i < _sequence.Length; i++)
		{
			_sequence[i] = i;
		}
		for (int i = 0; i < _sequence.Length; i++)
		{
			int tmp = _sequence[i];														// Shuffle the pool
			// Range with int bounds excludes the upper bound, so rnd stays in i..Length-1;
			// swapping only forward gives every order equal chance.
			int rnd = UnityEngine.Random.Range(i, _sequence.Length);
			_sequence[i] = _sequence[rnd];
			_sequence[rnd] = tmp;
		}

		SetClue();
	}

	private void SetClue ()
	{
		for (int i = 0; i < clues.Length; i++)
		{
			// Only the clue at position _cluesFound in the shuffled order is shown; once
			// _cluesFound reaches clues.Length, every clue is hidden.
			if(i==_cluesFound)
			{
				clues [_sequence [i]].Show(1f);											// Reveal correct clue
				hotspots [_sequence [i]].Show(1f);										// Correct hotspot
				bhotspots [_sequence [i]].Show(1f);										// Correct BHotspot
			}
			else
			{
				clues [_sequence [i]].Hide(0f, true);									// Hide incorrect clues
				hotspots [_sequence [i]].Hide(0f, true);								// Incorrect hotspot
				bhotspots [_sequence [i]].Hide(0f, true);								// Incorrect BHotspot
			}
		}
	}

	private void OnClueFound (int index)
	{
		audioSystem.PlayEffect("mg_correct_glow", false, 0.1f, 1f, 1f);					// Find Confirmation
		
		particles._particleSystem.Emit(100);											// Glow burst
		
		// The index comes from the hotspot name, which appears to count from 1, hence the minus
		// one.
		match_particle.transform.position = bhotspots [index - 1].transform.position;	// Adjust match_particle position
		match_particle._particleSystem.Emit(50);										// Match particle to feedback succes
		
		_cluesFound ++;																	// found clues add

		fillCircle.AnimateFx(1, 1f, float.NegativeInfinity, 0f);						// hide the drag circle
			
		// Uses == so cluesToFind must not exceed clues.Length, otherwise the game never ends.
		if(_cluesFound == cluesToFind)													// Are all the clues found?
		{
			game.DisableInputFor(1f);													// Input Disable
			Invoke("OnMgEnd", 1f);														// Finish MiniGame
		}
		else
		{
			SetClue ();																	// Setup new clues
		}
	}

	/// EVENT ///

	public void OnBHotspotCollisionEnter(GameObject target)
	{
		// The last two characters of the object's name must be digits, e.g. "hotspot_03" gives 3;
		// other names make int.Parse throw.
		int targetIndex	=	int.Parse(target.name.Substring(target.name.Length - 2));
		// Filling starts only after the magnifier has rested 0.7 seconds on the hotspot; leaving
		// earlier cancels it in the exit handler.
		fpFoundRoutine = StartCoroutine(FpFoundRoutine(targetIndex, 0.7f));
	}

	public void OnBHotspotCollisionStay(GameObject target)
	{
	}

	public void OnFingerprintPointerUp (int index)
	{
		if(fillRoutine != null)															// is the coroutine running?
		{
			StopCoroutine(fillRoutine);													// stop it
			fillRoutine = null;															// release the reference
			
			fillCircle.AnimateFx(1, 1f, float.NegativeInfinity, 0f);					// hide the drag circle
		}
	}

	public void OnBHotspotCollisionExit(GameObject target)
	{
		int targetIndex	=	int.Parse(target.name.Substring(target.name.Length - 2));
		if(fpFoundRoutine!=null)														// is the coroutine running?
		{
			StopCoroutine(fpFoundRoutine);												// stop it
		}
		OnFingerprintPointerUp (targetIndex);
	}

	private System.Collections.IEnumerator FpFoundRoutine (int index, float delay)
	{
		yield return new WaitForSeconds(delay);
		OnFingerprintPointerDown(index);
	}
	
	public void OnFingerprintPointerDown (int index)									// OnPointerDown response
	{
		if(fillRoutine != null)															// is the coroutine running?
		{
			StopCoroutine(fillRoutine);													// stop it
		}
		fillRoutine = StartCoroutine(CircleFill(index));
	}
	
	private System.Collections.IEnumerator CircleFill (int fingerprintIndex)			// corutine for animating the circle fill
	{
		fillCircle.AnimateFx(2, 1f, float.NegativeInfinity, 0f);						// show the drag circle
		
		// animate
		float fillVal = 0f;
		// Adds 0.02 per frame, so a full fill takes about 50 frames and depends on frame rate.
		while(fillVal < 1f)
		{
			_material.SetFloat(CROP_X_ID, fillVal);										// set the material property
			fillVal += 0.02f;															// adjust the number for your timing
			yield return new WaitForEndOfFrame();										// wait for next frame
		}
		fillVal = 1f;
		_material.SetFloat(CROP_X_ID, fillVal);											// set the material property
		
		OnClueFound(fingerprintIndex);

		yield return null;
	}
	
	/// UTILS ///
	
	protected override void OnDestroy()
	{
		// Reading Renderer.material made a per-renderer copy, which this scene has to destroy
		// itself.
		Destroy(_material);
	}
}
