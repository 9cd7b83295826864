using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Scene mg ballistics.
/// </summary>
public class SceneMgBallistics : TSceneCode
{
	public QnElement[]		 	casings;													// Casings references
	public QnElement[]		 	casingsCopy;
	public QnElement 			fillCircle;													// Drag Circle
	
	// Particle effects
	public QnElement			checkParticles;												// Check Animation
	// Check Marks
	public QnElement[] 			checkMarks;													// Checks reference
	
	// Buttons
	public QnElement[]		 	buttonActive;												// Pressed image
	public QnElement[]		 	buttonPressed;												
	
	public QnAutoDrag 			circleDrag;													// Drag Circle
	/// <summary>
	/// Holds the previous drag position so each update moves the holders only by the change since
	/// the last one.
	/// </summary>
	private Vector3				_lastCirclePos;												// Position reference

	// parent reference for easy movement
	public QnElement			casingHolder;												// Left Parent
	public QnElement			casingCopyHolder;											// Right Parent
	
	private Vector3				diff;														// Different between Circle and the active sprite

	public int					printsNumber = 6;											// How many casings we have?

	public QnElement[]			clues;														// Challenge center casings
	public Sprite[]				clueImages;													// Casings sprite to select from
	public QnElement[]			signs;														// Hidden words
	private bool[]				_used;

	/// <summary>
	/// Fixed at three slots; SetClues and FingerprintFound index it by clue position, so clues must
	/// hold no more than three entries.
	/// </summary>
	private int[]				_activeClues	= new int[3];								// Use for show which casings active when selecting button
	private int[]				_sequence;													// Clues pool

	public List<QnElement>		foundElements;												// Hidden word references
	
	/// <summary>
	/// Remembers which print is filling so re-entering the same print can be told apart from
	/// switching to another one.
	/// </summary>
	private int					printId 		= -1;										// Attempt to create combo logics
	private	Coroutine			fillRoutine;												// Attempt to create combo logics
	private Coroutine			fpFoundRoutine;
	// internals
	private int 				CROP_X_ID;													// shader property id for the crop_x value
	private Material			_material;													// material cache
	private int					_printsFound;												// Fingerprints found count

	/// <summary>
	/// called when the scene object is opened
	/// </summary>
	protected override void OnOpen ()
	{
		TPlainSingleton<QnHudController>.Instance.HideHUD();							// no hud in minigames

		CROP_X_ID = Shader.PropertyToID("_AlphaOffset");								// cache the shader property id
		_material = fillCircle.GetComponent<SpriteRenderer>().material;					// cache the material
		circleDrag.OnUpdatePos += CircleDrag_OnUpdatePos;								// Listen for circle drag event
		_lastCirclePos = circleDrag.transform.position;									// Center the circle

		_sequence = new int[clueImages.Length];											// Create a pool of numbers
		for (int i = 0; i < _sequence.Length; i++)
		{
			_sequence[i] = i;
		}
		for (int i = 0; i < _sequence.Length; i++)
		{
			int tmp = _sequence[i];														// Shuffle the pool
			int rnd = UnityEngine.Random.Range(i, _sequence.Length);
			_sequence[i] = _sequence[rnd];
			_sequence[rnd] = tmp;
		}

		// Marks which clue images have been dealt, so each image is used at most once for the
		// whole game.
		_used = new bool[clueImages.Length];

		SetClues ();																	// Setup the clues
		OnButtonPointerUp (2);															// Select the Default casing
	}

	private void SetClues()
	{
		for (int i = 0; i < clues.Length; i++)
		{
			// Only empty slots are refilled, so clues still on screen keep their image between
			// rounds.
			if(clues[i]._spriteRenderer.sprite == null)
			{
				for (int j = 0; j < _sequence.Length; j++)
				{
					// Walks the shuffled pool and takes the first unused image; if all are used,
					// the slot stays empty and _activeClues keeps its old value.
					if(!_used[_sequence[j]])											// Shuffling the sprites
					{
						_used[_sequence[j]] = true;
						clues[i]._spriteRenderer.sprite = clueImages[_sequence[j]];
						clues[i].Show (1f);
						_activeClues [i] = _sequence [j];
						break;
					}
				}
			}
		}

		SetSigns ();																	// Hidden words setup
	}

	/// <summary>
	/// Hidden word setup
	/// </summary>
	private void SetSigns ()
	{
		for (int i = 0; i < signs.Length; i++)											// For all hidden words
		{
			signs[i].Hide(0f, true);													// Hide it all

			for (int j = 0; j < _activeClues.Length; j++)								// Check for the active sprites in the clues
			{
				// Sign i belongs to clue image i, so a sign is shown only while its image is on
				// screen and not yet found.
				if(_activeClues[j] == i)												// You found it! Reveal the word
				{
					bool notFoundYet = true;
					for (int k = 0; k < foundElements.Count; k++)						// Already found that word?
					{
						if(foundElements[k].name.Equals(signs[i].name))					// Yes! Dont show it.
						{
							notFoundYet = false;
						}
					}
					if(notFoundYet)															// It hasnt found before!
					{
						signs[i].Show (1f);												// So show it!
					}
					break;
				}
			}
		}
	}

	private void CircleDrag_OnUpdatePos (int index, Vector3 position, float percentX, float percentY)
	{
		// Negated so the casings move opposite the circle, making the circle look still over
		// moving casings.
		diff = (position - _lastCirclePos) * -1f;										// Find the movement difference
		_lastCirclePos = position;														// Save last pos

		casingHolder.transform.position += diff;										// Reversed movements so things match
		casingCopyHolder.transform.position += diff;
	}

	/// CASING BUTTONS ///

	public void OnButtonPointerUp (int index)											// Selecting a button
	{
		for (int i = 0; i < casings.Length; i++)
		{
			// Button indices count from 1 while the arrays count from 0.
			if(i == index - 1)
			{
				casings[i].FadeIn(1f, 1f, -1f);											// Show active casing FX
				casings[i].AnimateScale(1f, 1f, false);									// No scaling 
				casingsCopy[i].FadeIn(1f, 1f, -1f);
				casingsCopy[i].AnimateScale(1f, 1f, false);
				buttonActive[i].Show(1f);												// Show the Pressed image
				buttonPressed[i].Show(1f);												// Show the active state image
				// Disabling the selected button stops repeated presses on the casing already
				// shown.
				Element ("button_" + (i+1).ToString("D2"))._event.Disable();			// Disable the button event
			}
			else
			{
				casings[i].FadeOut(1f, 0f, -1f, true);									// Hide active casing FX
				casings[i].AnimateScale(1f, 1f, false);									// No scaling 
				casingsCopy[i].FadeOut(1f, 0f, -1f, true);
				casingsCopy[i].AnimateScale(1f, 1f, false);
				buttonActive[i].Hide(0f, true);											// Hide the active state image
				buttonPressed[i].Hide(0f, true);										// Hide the Pressed image
				Element ("button_" + (i+1).ToString("D2"))._event.Enable();				// Enable the button event
			}
		}

		SetSigns ();																	// Hide All Words
	}


	/// EVENT ///


	public void OnFpDetectorCollisionEnter(GameObject target)
	{
		if(fpFoundRoutine!=null)														// is the coroutine running?
		{
			StopCoroutine(fpFoundRoutine);												// stop it, the newest print wins
		}
		int targetIndex	=	int.Parse(target.name.Substring(target.name.Length - 2));
		fpFoundRoutine = StartCoroutine(FpFoundRoutine(targetIndex, 0.7f));
	}
	
	public void OnFpDetectorCollisionStay(GameObject target)
	{
	}
	
	public void OnFpDetectorCollisionExit(GameObject target)
	{
		if(fpFoundRoutine!=null)														// is the coroutine running?
		{
			StopCoroutine(fpFoundRoutine);												// stop it
		}
		int targetIndex	=	int.Parse(target.name.Substring(target.name.Length - 2));
		OnFingerprintPointerUp (targetIndex);
	}
	
	private System.Collections.IEnumerator FpFoundRoutine (int index, float delay)
	{
		yield return new WaitForSeconds(delay);
		OnFingerprintPointerDown(index);
	}

	public void OnFingerprintPointerDown (int index)									// OnPointerDown response
	{
		// Re-entering the print still being filled restarts its fill, so only one fill runs.
		if(fillRoutine != null && printId == index)										// is the coroutine running?
		{
			StopCoroutine(fillRoutine);													// stop it
			fillRoutine = StartCoroutine(CircleFill(index));							// and fill again
			return;
		}
		
		printId = index;																// Save this print id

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
		float start 	=	0f;
		float time 		=	1f;
		float target	=	1f;
		// Time-based fill of about one second regardless of frame rate; the final SetFloat makes
		// sure it ends at exactly 1.
		for (float t = 0f; t <= time; t += Time.deltaTime)								// animate
		{
			_material.SetFloat(CROP_X_ID, Mathf.Lerp(start, target, t / time));			// Fill the crop shader
			yield return new WaitForEndOfFrame();										// wait for next frame
		}
		_material.SetFloat(CROP_X_ID, target);											// set the material property
		
		FingerprintFound(fingerprintIndex);

		yield return null;
	}
	
	public void OnFingerprintPointerUp (int index)										// Mouse Up response
	{
		if(fillRoutine != null)															// is the coroutine running?
		{
			StopCoroutine(fillRoutine);													// stop it
			fillRoutine = null;															// release the reference
			
			fillCircle.AnimateFx(1, 1f, float.NegativeInfinity, 0f);					// hide the drag circle
		}
	}
	
	private void FingerprintFound (int index)
	{
		audioSystem.PlayEffect("mg_correct_glow", false, 0.1f, 1f, 1f);					// Clue matched

		// Builds the name as "sign_0" plus the index, so this only matches for single-digit
		// indices.
		Element ("sign_0" + index).Deactivate ();										// Take off the selected clue
		foundElements.Add (Element ("sign_0" + index));									// Add to the found clues
		int activeClue = -1;
		for (int i = 0; i < clues.Length; i++)											// Check left and right clues
		{
			// Print indices count from 1 while clue image indices count from 0.
			if(_activeClues[i] == index - 1)											// Their index vs left clue index
			{
				activeClue = i;
				clues[i]._spriteRenderer.sprite = null;									// Remove sprite and take off the clue
				clues[i].Hide (0f, true);
				
				checkParticles.transform.position = checkMarks[i].transform.position;	// Animate the check
				checkParticles._particleSystem.Emit(100);								// Burst the Effect
			}
		}

		fillCircle.AnimateFx(1, 1f, float.NegativeInfinity, 0f);						// Hide the drag circle
		
		// prepare for next
		printId = -1;																	// Reset the print id for next
		fillRoutine = null;																// Reset coroutine
		
		_printsFound ++;																// found clues add
		if(_printsFound == printsNumber) 												// Are all the clues found?
		{
			if(activeClue != -1)
			{
				checkMarks[activeClue].Show (1f);										// Show the last check
			}
			game.DisableInputFor(1f);													// Input Disable
			Invoke("OnMgEnd", 1f);														// Finish MiniGame
		}
		else if(printsNumber - _printsFound >= clues.Length)							// If we gonna have less than 3 for the next round, dont reset
		{
			SetClues();																	// Setup new clues
		}
		else
		{
			if(activeClue != -1)
			{
				checkMarks[activeClue].Show (1f);										// Show the check
			}
		}
	}

	/// UTILS ///
	
	protected override void OnClose()
	{
	}
	
	protected override void OnDestroy()
	{
		// Clears references so the sprites are not held by this object after destruction.
		for (int i = 0; i < clueImages.Length; i++)										// Clear sprite list
		{
			clueImages[i] = null;														// Each of references
		}
		for (int i = 0; i < clues.Length; i++)											// Clear left
		{
			if(clues[i] && clues[i]._spriteRenderer)									// Check if null
			{
				clues[i]._spriteRenderer.sprite = null;									// Clear references
			}
		}
		Destroy(_material);
	}
}
