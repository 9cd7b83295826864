/*
 * Runs one two-character dialog scene. OnOpen reads the QnDialog prefab named by
 * glbs.selectedDialog and starts LoadCharacters, which loads the chapter's item bundle, an
 * optional chapter-specific bundle and one bundle per loaded character, then places the
 * characters, shows the first sentence and fades the screen in. Each sentence is fetched as
 * localized text and typed out one character at a time. The speaking side is drawn bright, full
 * size and in its color, and the other side is darkened, blurred and shrunk. After each sentence
 * starts, a method whose name is built from the dialog id is invoked by name to stage props, music
 * or animations. Clicks either complete the typing, advance to the next sentence, or end the
 * dialog and switch to the chapter's map scene.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

/// <summary>
/// The scene's state is shared across a strict sequence: OnOpen, then the LoadCharacters coroutine,
/// then repeated ShowNextSentence calls driven by clicks, then OnDialogEnd. The styling helpers
/// rely on _leftCharacter, _rightCharacter, their cached materials and the shader IDs, all of which
/// LoadCharacters fills before the first sentence is shown.
/// </summary>
public class SceneDialog : TSceneCode
{
	/// <summary>
	/// Indexed by the same character id as _characters, using the speaking side's id from
	/// _currentDialog. The array therefore needs an entry for every id a dialog can place on either
	/// side. For example, id 4 reads colors[4].
	/// </summary>
	public Color[] colors;

	/// <summary>
	/// Its sprite is flipped horizontally so the box points at whichever side is speaking: not
	/// flipped for the left speaker, flipped for the right.
	/// </summary>
	public QnElement dialogBox;
	/// <summary>
	/// Its TextMeshPro component receives the typed prefix of the sentence, and its color is set
	/// from colors for the speaker.
	/// </summary>
	public QnElement dialogText;

	/// <summary>
	/// This is a placeholder, not the character itself. SetCharacters copies its world position
	/// onto the loaded left character before reparenting it.
	/// </summary>
	public QnElement leftCharacter;
	/// <summary>
	/// This is the right-side placeholder. Only its world position is used, and it is copied onto
	/// the loaded right character.
	/// </summary>
	public QnElement rightCharacter;

	/// <summary>
	/// Its sprite is replaced with the dialog's background, and the shared material of its Renderer
	/// gets the blur intensity.
	/// </summary>
	public QnElement background;

	/// <summary>
	/// This element already lives in the scene and is reused directly whenever a side's id resolves
	/// to the name Tina. No bundle is loaded for it.
	/// </summary>
	public QnElement Tina;

	/// <summary>
	/// These are instances created from the character bundles. They are set only for ids above 0
	/// whose name is not Tina; otherwise they stay null.
	/// </summary>
	private GameObject leftChar;
	private GameObject rightChar;

	/// <summary>
	/// The element that all styling acts on for each side. It is either Tina or the QnElement on
	/// leftChar/rightChar. It stays null when the side's id is 0, and every use is guarded by an id
	/// &gt; 0 check.
	/// </summary>
	private QnElement _leftCharacter;
	private QnElement _rightCharacter;

	public Transform charactersRoot;
	/// <summary>
	/// Characters are parented under these roots, and SetCharacterScale scales the root rather than
	/// the character. This lets the swap between normal and small size leave the character's own
	/// transform untouched.
	/// </summary>
	public Transform leftScaleRoot;
	public Transform rightScaleRoot;

	/// <summary>
	/// Read from the dialog prefab, not from an instance. It supplies the two character ids, their
	/// starting expressions, the background sprite and the ordered sentences list.
	/// </summary>
	private QnDialog _currentDialog;

	/// <summary>
	/// This is 1-based while a sentence is showing: 0 after ResetSentenceIndex, 1 once the first
	/// sentence is shown. The sentence handlers compare against these values, and the click handler
	/// compares it with the sentence count.
	/// </summary>
	private int _sentenceIndex;
	/// <summary>
	/// Set to true only while SentenceEnumerator is revealing text. The click handler uses it to
	/// decide between finishing the text and advancing.
	/// </summary>
	private bool _textWrite;

	/// <summary>
	/// Holds the full, already wrapped text of the current sentence. The typing coroutine shows
	/// growing prefixes of it, and a click copies it whole into the text field.
	/// </summary>
	private string _sentenceText = string.Empty;

	/// <summary>
	/// This value is passed as _Darken for the silent side. Because it is not exactly 1,
	/// SetCharacterDarkness also applies BLUR_AMOUNT to that side.
	/// </summary>
	private float fadedChar = 0.36f;
	/// <summary>
	/// This value is passed as _Darken for the speaker. It equals 1, which is the exact value
	/// SetCharacterDarkness checks before setting blur to 0.
	/// </summary>
	private float normalChar = 1.0f;
	/// <summary>
	/// The scale root of the speaking side is set to this size.
	/// </summary>
	private Vector3 normalScale = new Vector3(1.0f, 1.0f, 1.0f);
	/// <summary>
	/// The scale root of the silent side is set to this size. SetCharacterScale compares against
	/// this exact value to choose the render layer.
	/// </summary>
	private Vector3 smallScale = new Vector3(0.8f, 0.8f, 0.8f);

	/// <summary>
	/// Blur intensity written to the background material and to every material of the non-speaking
	/// side.
	/// </summary>
	private float BLUR_AMOUNT = 1.0f;

	/// <summary>
	/// Holds the name of the per-dialog handler that is invoked after each sentence starts. It is
	/// built once in OnOpen from the dialog id.
	/// </summary>
	private string nextSentenceStartInvocation = string.Empty;

	/// <summary>
	/// Maps a character id to a bundle and prefab name. For example, id 1 loads bundle
	/// characters_officer_c and asset officer_c. Id 0 is never loaded because every side check
	/// needs id &gt; 0, and id 4 resolves to the scene's Tina element. Dialog data stores these
	/// positions, so inserting an entry anywhere but the end shifts every higher id to a different
	/// character.
	/// </summary>
	private string[] _characters = new string[] {
		"None", "officer_c", "mayor_c", "journalist", "Tina", "mickey", "samantha", "laboratorist", "mickeysamantha", "mickey_arrested", "journalist_arrested", "bank_women",
		"unknown_hat", "mr_white", "brother", "doctor", "it_guy", "policeman", "boss", "sunders", "secretary", "doctor_gun", "trgovac_s3", "nurse_s3", "agent_s3",
		"journalist_s3", "bodyguard_s3", "bodyguard_twin_s3", "rick_s3", "misterio_s3","kids_s4", "bartender_s4", "ex_husband_s4", "chief_s4", "director_s4", "doctor_rogers_s4",
		"joo_s4", "kid_s4", "library_worker_s4", "mr_garthy_s4", "mrs_garthy_s4", "psycho_s4", "receptionist_s4", "social_worker_s4", "receptionist_brother_s4", "thomas_s4", "phone"
	}; // !! ADD CHARACTERS HERE !!

	/// <summary>
	/// Handle to the running typing coroutine. It is kept so that a new sentence or a click can
	/// stop the previous reveal before it writes more text.
	/// </summary>
	private Coroutine _sentenceRoutine;

	/// <summary>
	/// Holds the sharedMaterial of each direct child of the left character, in child order. It is
	/// filled in SetCharacters, written by SetCharacterDarkness and destroyed in OnClose.
	/// </summary>
	private Material[] _leftCharacterMats;
	/// <summary>
	/// The same per-child shared material cache as above, for the right character.
	/// </summary>
	private Material[] _rightCharacterMats;
	/// <summary>
	/// The shared material of the background Renderer. It is set in SetBackground and destroyed in
	/// OnClose.
	/// </summary>
	private Material _backgroundMaterial;

	/// <summary>
	/// Each loaded bundle is kept so that OnDestroy can unload it. A field stays null when its
	/// bundle was not requested or the load gave null.
	/// </summary>
	private AssetBundle leftCharacterBundle;
	private AssetBundle rightCharacterBundle;
	private AssetBundle itemBundle;
	private AssetBundle additionalBundle;

	/// <summary>
	/// These are shader property IDs for _Darken and _Intensity. They are resolved once in
	/// LoadCharacters before any styling call; before that they hold 0.
	/// </summary>
	private int DARKEN;
	private int BLUR;

	/// <summary>
	/// The root of the chapter's prop set, instantiated under the items_holder element.
	/// </summary>
	private GameObject items;
	/// <summary>
	/// The single extra animated object for specific dialogs, instantiated under the characters
	/// element. It stays null for all other dialogs.
	/// </summary>
	private GameObject additionalObject;

	/// <summary>
	/// A coroutine that performs each load in sequence: each yield waits for the asset bundle
	/// manager's coroutine to finish and run its callback before the next step reads the result.
	/// Only after items, the optional extra object and both characters are ready does it style the
	/// characters, show sentence 1, set the background, fade in and hide the loading screen.
	/// </summary>
	private IEnumerator LoadCharacters()
	{
		// items
		yield return StartCoroutine(game.assetBundleManager.GetAssetBundle("dialog_items_" + glbs.CurrentChapter.ToString("D2"),
			(AssetBundle bundle) =>
			{
				// The bundle name and asset name both use the chapter zero-padded to two digits.
				// For example, chapter 7 loads bundle dialog_items_07 and instantiates asset
				// items_07.
				itemBundle = bundle;
				items = (GameObject)Instantiate(itemBundle.LoadAsset("items_" + glbs.CurrentChapter.ToString("D2"), typeof(GameObject)), Element("items_holder").transform);

				// Each direct child of the prop root has its QnElement appended to elements. The
				// sentence handlers later move props by child names such as 04_letter. Only direct
				// children are added, not deeper descendants.
				for (int i = 0; i < items.transform.childCount; i++)
				{
					elements.Add(items.transform.GetChild(i).GetComponent<QnElement>());
				}
			}, (int)QnRoot.ASSET_BUNDLE_PRIORITY.DIALOG));

		// additional
		string additional = string.Empty;

		// These chapters each get their own bundle, named with the padded chapter number; for
		// example, chapter 5 uses dialog_additional_05.
		if (glbs.CurrentChapter == 5 || glbs.CurrentChapter == 6 || glbs.CurrentChapter == 10 ||
			glbs.CurrentChapter == 17 || glbs.CurrentChapter == 18 ||glbs.CurrentChapter == 19 || glbs.CurrentChapter == 20)
			additional = "dialog_additional_" + glbs.CurrentChapter.ToString("D2");

		// Chapters 11, 12 and 13 share one extra bundle.
		if (glbs.CurrentChapter == 11 || glbs.CurrentChapter == 12 || glbs.CurrentChapter == 13)
			additional = "dialog_additional_11_12_13";

		// This check runs after the first one, so chapter 20, which also matches the first list,
		// ends up with dialog_additional_14_15_20.
		if (glbs.CurrentChapter == 14 || glbs.CurrentChapter == 15 || glbs.CurrentChapter == 20)
			additional = "dialog_additional_14_15_20";

		// When no chapter matched, no extra bundle is requested and additionalBundle keeps its
		// initial null, which skips the whole extra-object block below.
		if(additional != string.Empty)
		{
			yield return StartCoroutine(game.assetBundleManager.GetAssetBundle(additional, (AssetBundle bundle) =>
			{
				additionalBundle = bundle;
			}, (int)QnRoot.ASSET_BUNDLE_PRIORITY.DIALOG));
		}

		// Each branch tests a distinct dialog id, so at most one extra object is instantiated.
		// Every branch parents its object under the characters element.
		if(additionalBundle != null)
		{
			// The asset name chosen here is also the element name that the matching handler shows.
			// For example, this object is shown by OnCh14AfterStreet3SentenceStart.
			if (glbs.selectedDialog == "ch14_after_street3")
			{
				additionalObject = (GameObject)Instantiate(additionalBundle.LoadAsset("bodyguard_twin_car_go_away", typeof(GameObject)), Element("characters").transform);
			}
			// This object is shown and animated by OnCh10AfterKeys2SentenceStart on the first
			// sentence.
			if (glbs.selectedDialog == "ch10_after_keys2")
			{
				additionalObject = (GameObject)Instantiate(additionalBundle.LoadAsset("doctor_gun", typeof(GameObject)), Element("characters").transform);
			}
			if (glbs.selectedDialog == "ch17_after_villa2")
			{
				additionalObject = (GameObject)Instantiate(additionalBundle.LoadAsset("joo_attacks", typeof(GameObject)), Element("characters").transform);
			}
			// This object is shown and animated by OnCh5FightSentenceStart.
			if (glbs.selectedDialog == "ch5_fight")
			{
				additionalObject = (GameObject)Instantiate(additionalBundle.LoadAsset("journalist_tunel", typeof(GameObject)), Element("characters").transform);
			}
			if (glbs.selectedDialog == "ch6_before_brother2")
			{
				additionalObject = (GameObject)Instantiate(additionalBundle.LoadAsset("brother_escape", typeof(GameObject)), Element("characters").transform);
			}
			if (glbs.selectedDialog == "ch20_after_stop")
			{
				additionalObject = (GameObject)Instantiate(additionalBundle.LoadAsset("mrs_garthy_attacks", typeof(GameObject)), Element("characters").transform);
			}
			// Five dialogs share one extra asset. Their handlers call Element("mysterio_attack")
			// and animate Element("mysterio_body_dial").
			if (glbs.selectedDialog == "ch14_after_cave51" || glbs.selectedDialog == "ch15_after_ship4" || 
				glbs.selectedDialog == "ch14_after_mysterio" || glbs.selectedDialog == "ch14_sam_hurt" || glbs.selectedDialog == "ch15_after_hallway3")
			{
				additionalObject = (GameObject)Instantiate(additionalBundle.LoadAsset("mysterio_attack", typeof(GameObject)), Element("characters").transform);

				// Unlike the other children, the first child gets SetupComponents and is added to
				// elements here, before the shared registration below.
				if (additionalObject != null)
				{
					additionalObject.transform.GetChild(0).GetComponent<QnElement>().SetupComponents();
					elements.Add(additionalObject.transform.GetChild(0).GetComponent<QnElement>());
				}
			}
			// Two dialogs from different chapters share this asset. Their handlers each block
			// input for 5 seconds while it animates.
			if (glbs.selectedDialog == "ch20_after_stop1" || glbs.selectedDialog == "ch15_after_time")
			{
				additionalObject = (GameObject)Instantiate(additionalBundle.LoadAsset("opening_eyes", typeof(GameObject)), Element("characters").transform);
			}
			if (glbs.selectedDialog == "ch18_after_clinic2")
			{
				additionalObject = (GameObject)Instantiate(additionalBundle.LoadAsset("receptionist_attacks", typeof(GameObject)), Element("characters").transform);
			}
			if (glbs.selectedDialog == "ch19_after_stop")
			{
				additionalObject = (GameObject)Instantiate(additionalBundle.LoadAsset("thomas_attacks", typeof(GameObject)), Element("characters").transform);
			}
			// Both of these dialogs animate the twin_anim element with different clips.
			if (glbs.selectedDialog == "ch14_after_cave21" || glbs.selectedDialog == "ch14_after_street22")
			{
				additionalObject = (GameObject)Instantiate(additionalBundle.LoadAsset("twin_anim", typeof(GameObject)), Element("characters").transform);
			}
			// Four dialogs across chapters 11 to 13 share this asset. As with mysterio_attack, the
			// first child is set up and registered separately.
			if (glbs.selectedDialog == "ch11_after_smith3" || glbs.selectedDialog == "ch12_after_warning3" ||
				glbs.selectedDialog == "ch13_after_sounds1" || glbs.selectedDialog == "ch13_after_talk")
			{
				additionalObject = (GameObject)Instantiate(additionalBundle.LoadAsset("unknown_bodyguard", typeof(GameObject)), Element("characters").transform);

				if (additionalObject != null)
				{
					additionalObject.transform.GetChild(0).GetComponent<QnElement>().SetupComponents();
					elements.Add(additionalObject.transform.GetChild(0).GetComponent<QnElement>());
				}
			}

			// Unity appends (Clone) to instantiated names. Stripping it makes the name equal the
			// asset name, for example journalist_tunel, which the handlers pass to Element. The
			// root is then set up and added, followed by its descendants. GetComponentsInChildren
			// is called without includeInactive, so components on inactive descendants are not
			// returned.
			if (additionalObject != null)
			{
				additionalObject.name = additionalObject.name.Replace("(Clone)", string.Empty);
				additionalObject.GetComponent<QnElement>().SetupComponents();
				elements.Add(additionalObject.GetComponent<QnElement>());

				elements.AddRange(additionalObject.GetComponentsInChildren<QnElement>());
			}
		}

		// Index 0 is excluded first by the > 0 test on each branch, so a side with no character
		// loads nothing. For Tina, the scene element is used directly and no bundle is fetched.
		if (_characters[_currentDialog.leftCharacter] == "Tina" && _currentDialog.leftCharacter > 0)
			_leftCharacter = Tina;
		else if (_characters[_currentDialog.leftCharacter] != string.Empty && _currentDialog.leftCharacter > 0)
		{
			// Bundle characters_<name> is loaded and the coroutine waits for the callback before
			// instantiating the prefab with the same name.
			yield return StartCoroutine(game.assetBundleManager.GetAssetBundle("characters_" + _characters[_currentDialog.leftCharacter], 
				(AssetBundle bundle) =>
				{
					leftCharacterBundle = bundle;
				}, (int)QnRoot.ASSET_BUNDLE_PRIORITY.DIALOG));

			// A null bundle is only logged here; execution continues to the LoadAsset call below.
			if (leftCharacterBundle == null)
				Debug.LogError("Bundle failed to load");

			// The prefab is instantiated directly under leftScaleRoot. SetCharacters later moves
			// it to the placeholder position and parents it under the same root again.
			leftChar = (GameObject)Instantiate(leftCharacterBundle.LoadAsset(_characters[_currentDialog.leftCharacter], typeof(GameObject)), leftScaleRoot);
		}

		// The right side follows the same steps as the left: Tina is reused, any other id above 0
		// gets its own bundle and instance under rightScaleRoot.
		if (_characters[_currentDialog.rightCharacter] == "Tina" && _currentDialog.rightCharacter > 0)
			_rightCharacter = Tina;
		else if (_characters[_currentDialog.rightCharacter] != string.Empty && _currentDialog.rightCharacter > 0)
		{
			yield return StartCoroutine(game.assetBundleManager.GetAssetBundle("characters_" + _characters[_currentDialog.rightCharacter],
				(AssetBundle bundle) => {
					rightCharacterBundle = bundle;
				}, (int)QnRoot.ASSET_BUNDLE_PRIORITY.DIALOG));

			if (rightCharacterBundle == null)
				Debug.LogError("Bundle failed to load");

			rightChar = (GameObject)Instantiate(rightCharacterBundle.LoadAsset(_characters[_currentDialog.rightCharacter], typeof(GameObject)), rightScaleRoot);
		}

		// This is done after both loads so that leftChar and rightChar exist. For ids above 0 that
		// are not Tina, the active element is the instance's QnElement. For id 0 the field remains
		// null.
		if (_characters[_currentDialog.leftCharacter] != "Tina" && _currentDialog.leftCharacter > 0)
			_leftCharacter = leftChar.GetComponent<QnElement>();
		if (_characters[_currentDialog.rightCharacter] != "Tina" && _currentDialog.rightCharacter > 0)
			_rightCharacter = rightChar.GetComponent<QnElement>();

		// These must be resolved before SetCharacters, ShowNextSentence and SetBackground run.
		// Those calls pass the IDs to SetFloat, and before this point both would still be 0.
		DARKEN = Shader.PropertyToID("_Darken");
		BLUR = Shader.PropertyToID("_Intensity");

		// The order here matters. SetCharacters fills the material caches that ShowNextSentence's
		// darkness calls iterate. ResetSentenceIndex sets 0 so that ShowNextSentence shows
		// sentence 1 and its handler sees _sentenceIndex == 1.
		SetCharacters();
		ResetSentenceIndex();
		ShowNextSentence();
		SetBackground(_currentDialog.background);

		// The fade and hiding the loading screen come last, after keepLoadingShown was set in
		// OnOpen, so the player sees the scene only once it is fully staged.
		hud.FadeFromBlack();
		hud.HideLoading();
	}

	/// <summary>
	/// Prepares global state and starts the asynchronous load. OnOpen returns immediately, and the
	/// scene is populated later by LoadCharacters.
	/// </summary>
	protected override void OnOpen()
	{
		// Keeps the loading screen visible until LoadCharacters calls hud.HideLoading at the end
		// of its work.
		glbs.keepLoadingShown = true;
		hud.HideHUD();

		// Only in development builds, this logs the path of the dialog being opened, built from
		// the padded chapter and the dialog id.
		if (Debug.isDebugBuild)
			Debug.Log("_dialogs/ch" + glbs.CurrentChapter.ToString("D2") + "/" + glbs.selectedDialog);

		// The dialog prefab is read straight from the loaded asset without instantiating it. A
		// QnDialog component on it is required, because every later step dereferences
		// _currentDialog.
		_currentDialog = game.dialogs.LoadAsset<GameObject>(glbs.selectedDialog).GetComponent<QnDialog>();

		// The handlers in the Sentence Events region follow this naming. For example, dialog
		// ch14_after_street3 is paired with OnCh14AfterStreet3SentenceStart.
		nextSentenceStartInvocation = "On" + QnUtil.ConvertUpperCase(glbs.selectedDialog) + "SentenceStart";
		audioSystem.ChangeMusic("dialogue");
		
		// All loading runs as a coroutine, so the rest of the setup happens over several frames
		// after OnOpen has returned.
		StartCoroutine(LoadCharacters());
	}

	/// <summary>
	/// Rewinds the sentence counter so that the next ShowNextSentence call shows sentence 1.
	/// </summary>
	private void ResetSentenceIndex()
	{
		_sentenceIndex = 0;
	}

	/// <summary>
	/// Replaces the background sprite and blurs it. The blur is written to the Renderer's
	/// sharedMaterial, so every renderer using that material sees the change, and OnClose later
	/// destroys that material.
	/// </summary>
	private void SetBackground(Sprite bg)
	{
		background._spriteRenderer.sprite = bg;
		_backgroundMaterial = background.GetComponent<Renderer>().sharedMaterial;
		// BLUR must already hold the resolved _Intensity ID. LoadCharacters calls this only after
		// setting it.
		_backgroundMaterial.SetFloat(BLUR, BLUR_AMOUNT);
	}

	/// <summary>
	/// Sets each present side's starting state: its position, cached materials, parent and starting
	/// expression. A side with id 0 is skipped in every block, so _leftCharacter or _rightCharacter
	/// may stay null without being touched.
	/// </summary>
	private void SetCharacters()
	{
		if (_currentDialog.leftCharacter > 0)
		{
			// The world position is copied before reparenting. SetParent with one argument keeps
			// world position, so the character stays on the placeholder spot once it is under the
			// scale root.
			_leftCharacter.transform.position = leftCharacter.transform.position;
		}

		if (_currentDialog.rightCharacter > 0)
		{
			_rightCharacter.transform.position = rightCharacter.transform.position;
		}

		// Setup Materials
		if (_currentDialog.leftCharacter > 0)
		{
			// The array is sized to the number of direct children, and each child must carry a
			// Renderer whose material becomes a cache entry. Deeper descendants and the root's own
			// Renderer are not included, so darkening affects only these child materials.
			_leftCharacterMats = new Material[_leftCharacter.transform.childCount];

			for (int i = 0; i < _leftCharacterMats.Length; i++)
			{
				_leftCharacterMats[i] = _leftCharacter.transform.GetChild(i).GetComponent<Renderer>().sharedMaterial;
			}
		}

		if (_currentDialog.rightCharacter > 0)
		{
			_rightCharacterMats = new Material[_rightCharacter.transform.childCount];

			for (int i = 0; i < _rightCharacterMats.Length; i++)
			{
				_rightCharacterMats[i] = _rightCharacter.transform.GetChild(i).GetComponent<Renderer>().sharedMaterial;
			}
		}

		if (_currentDialog.leftCharacter > 0)
		{
			// Parenting under the scale root makes the later localScale changes on leftScaleRoot
			// resize this character.
			_leftCharacter.transform.SetParent(leftScaleRoot);

			// Applies the dialog's starting expression before the first sentence. ShowNextSentence
			// then replaces it with the speaker's per-sentence expression.
			SetCharacterExpression(_leftCharacter._qnCharacter, _currentDialog.leftCharacterStartExpression);
		}

		if (_currentDialog.rightCharacter > 0)
		{
			_rightCharacter.transform.SetParent(rightScaleRoot);

			SetCharacterExpression(_rightCharacter._qnCharacter, _currentDialog.rightCharacterStartExpression);
		}
	}

	/// <summary>
	/// Advances to the next sentence and restyles both sides for its speaker. The previous typing
	/// coroutine is stopped before a new one starts, so two reveals never write to the text field
	/// at once. The per-dialog handler is then invoked by name after 0.1 seconds. It reads
	/// _sentenceIndex when it runs rather than when it was scheduled, so advancing twice within
	/// that delay makes it see the later index.
	/// </summary>
	private void ShowNextSentence()
	{
		// The increment comes first, which makes the index 1-based. The sentence entry for index n
		// is sentences[n - 1].
		_sentenceIndex++;

		// The localization key is dlg_, then the dialog's name, then the index padded to two
		// digits. For example, sentence 3 of a dialog named ch1_opening1 uses dlg_ch1_opening1_03.
		_sentenceText = game.GetLocalText("dlg_" + _currentDialog.name + "_" + _sentenceIndex.ToString("D2"));
		// Wrapping is done once on the full text, so each prefix shown during typing keeps the
		// final line breaks.
		_sentenceText = QnUtil.WrapTMPString(dialogText._textMeshPro, _sentenceText);

		// Text Layout
		if (_currentDialog.sentences[_sentenceIndex - 1].character == 0)
		{
			// A sentence character of 0 means the left side speaks; any other value means the
			// right side. Here the left side is drawn at brightness 1 with no blur and full scale,
			// and the right side at 0.36, blurred and at 0.8 scale. If there is no left character,
			// the text keeps the color from the previous sentence.
			dialogBox._spriteRenderer.flipX = false;
			if (_currentDialog.leftCharacter > 0)
				SetCharacterDarkness(_leftCharacter, normalChar);

			if(_currentDialog.rightCharacter > 0)
				SetCharacterDarkness(_rightCharacter, fadedChar);
			if (_currentDialog.leftCharacter > 0)
			{
				// The color comes from the left side's character id, not from the sentence. For
				// example, left id 4 uses colors[4].
				SetTextColor(colors[_currentDialog.leftCharacter]);
				SetCharacterScale(_leftCharacter.transform, normalScale, true);
			}

			if (_currentDialog.rightCharacter > 0)
				SetCharacterScale(_rightCharacter.transform, smallScale, false);

			if (_currentDialog.leftCharacter > 0)
			{
				SetCharacterExpression(_leftCharacter._qnCharacter, _currentDialog.sentences[_sentenceIndex - 1].expression);
			}

		}
		else
		{
			// The right side speaks here, with the roles mirrored: the left side is faded, blurred
			// and shrunk, and the right side is bright, colored, full size and given the
			// sentence's expression.
			dialogBox._spriteRenderer.flipX = true;
			if (_currentDialog.leftCharacter > 0)
			{
				SetCharacterDarkness(_leftCharacter, fadedChar);
				SetCharacterScale(_leftCharacter.transform, smallScale, true);
			}

			if (_currentDialog.rightCharacter > 0)
			{
				SetCharacterDarkness(_rightCharacter, normalChar);
				SetTextColor(colors[_currentDialog.rightCharacter]);
			}
			if (_currentDialog.rightCharacter > 0)
			{
				SetCharacterScale(_rightCharacter.transform, normalScale, false);
				SetCharacterExpression(_rightCharacter._qnCharacter, _currentDialog.sentences[_sentenceIndex - 1].expression);
			}
		}

		//Text Write Anim
		if (_sentenceRoutine != null)
			StopCoroutine(_sentenceRoutine);
		// The new coroutine is stored so that the next call or a click can stop it.
		_sentenceRoutine = StartCoroutine(SentenceEnumerator());

		// Sentence Related Stuff
		Invoke(nextSentenceStartInvocation, 0.1f);
	}

	/// <summary>
	/// Turns off all six layer groups, then turns on only the group for the requested expression.
	/// An expression outside these six leaves every group off. A null character returns before
	/// anything changes, and each layer array on a non-null character must itself be non-null.
	/// </summary>
	private void SetCharacterExpression(QnCharacter character, QnCharacter.CharacterExpression expression)
	{
		if (character == null) return;

		for (int i = 0; i < character.defaultLayers.Length; i++)
			character.defaultLayers[i].SetActive(false);
		for (int i = 0; i < character.scaredLayers.Length; i++)
			character.scaredLayers[i].SetActive(false);
		for (int i = 0; i < character.prisonLayers.Length; i++)
			character.prisonLayers[i].SetActive(false);
		for (int i = 0; i < character.bandageLayers.Length; i++)
			character.bandageLayers[i].SetActive(false);
		for (int i = 0; i < character.homelessLayers.Length; i++)
			character.homelessLayers[i].SetActive(false);
		for (int i = 0; i < character.gunLayers.Length; i++)
			character.gunLayers[i].SetActive(false);

		// Only one group is enabled at a time. For example, SCARED activates scaredLayers and
		// leaves defaultLayers off.
		if (expression == QnCharacter.CharacterExpression.DEFAULT)
		{
			for (int i = 0; i < character.defaultLayers.Length; i++)
				character.defaultLayers[i].SetActive(true);
		}
		else if (expression == QnCharacter.CharacterExpression.SCARED)
		{
			for (int i = 0; i < character.scaredLayers.Length; i++)
				character.scaredLayers[i].SetActive(true);
		}
		else if (expression == QnCharacter.CharacterExpression.PRISON)
		{
			for (int i = 0; i < character.prisonLayers.Length; i++)
				character.prisonLayers[i].SetActive(true);
		}
		else if (expression == QnCharacter.CharacterExpression.BANDAGE)
		{
			for (int i = 0; i < character.bandageLayers.Length; i++)
				character.bandageLayers[i].SetActive(true);
		}
		else if (expression == QnCharacter.CharacterExpression.HOMELESS)
		{
			for (int i = 0; i < character.homelessLayers.Length; i++)
				character.homelessLayers[i].SetActive(true);
		}
		else if (expression == QnCharacter.CharacterExpression.GUN)
		{
			for (int i = 0; i < character.gunLayers.Length; i++)
				character.gunLayers[i].SetActive(true);
		}
	}

	/// <summary>
	/// Scales the side's root rather than the character passed in, so the left flag, not the
	/// transform, decides which root changes. The character's own GameObject is then moved to layer
	/// 15 when shrunk and to layer 9 otherwise. Only the root object's layer changes, not its
	/// children's.
	/// </summary>
	private void SetCharacterScale(Transform character, Vector3 scale, bool left)
	{
		if (left)
			leftScaleRoot.transform.localScale = scale;
		else
			rightScaleRoot.transform.localScale = scale;

		// The comparison is against smallScale itself. Only the 0.8 scale selects layer 15, and
		// any other scale selects layer 9.
		if (scale == smallScale)
			character.gameObject.layer = 15;
		else
			character.gameObject.layer = 9;
	}

	private void SetTextColor(Color c)
	{
		dialogText._textMeshPro.color = c;
	}

	/// <summary>
	/// Writes brightness and blur into every cached material of one side. The side is chosen by
	/// reference: the left cache when the element is _leftCharacter, the right cache for anything
	/// else. Called with 0.36, this sets _Darken 0.36 and _Intensity to BLUR_AMOUNT. Called with
	/// 1.0, it sets _Darken 1.0 and _Intensity 0.
	/// </summary>
	private void SetCharacterDarkness(QnElement character, float intensity)
	{
		if (character == _leftCharacter)
		{
			for (int i = 0; i < _leftCharacterMats.Length; i++)
			{
				_leftCharacterMats[i].SetFloat(DARKEN, intensity);

				// Only an intensity of exactly 1 clears the blur. Any other value, including
				// values above 1, applies BLUR_AMOUNT.
				if (intensity == 1)
					_leftCharacterMats[i].SetFloat(BLUR, 0);
				else
					_leftCharacterMats[i].SetFloat(BLUR, BLUR_AMOUNT);
			}
		}
		else
		{
			for (int i = 0; i < _rightCharacterMats.Length; i++)
			{
				_rightCharacterMats[i].SetFloat(DARKEN, intensity);

				if (intensity == 1)
					_rightCharacterMats[i].SetFloat(BLUR, 0);
				else
					_rightCharacterMats[i].SetFloat(BLUR, BLUR_AMOUNT);
			}
		}
	}

	/// <summary>
	/// The typewriter reveal. It shows prefixes of _sentenceText of length 1 up to its full length.
	/// After a space it waits one frame; after any other character it waits 0.025 seconds. For Go
	/// on (5 characters), the four non-space characters wait 0.1 seconds in total, plus one frame
	/// for the space. With empty text the loop body never runs, so the text field is not written
	/// and _textWrite returns to false at once.
	/// </summary>
	private IEnumerator SentenceEnumerator()
	{
		int charCount = 0;
		_textWrite = true;

		// charCount is incremented before the first test, so the first prefix shown has one
		// character.
		for (charCount++; charCount <= _sentenceText.Length; charCount++)
		{
			dialogText._textMeshPro.text = _sentenceText.Substring(0, charCount);

			// This checks the character just revealed, which sits at index charCount - 1 of the
			// sentence.
			if (_sentenceText.Substring(dialogText._textMeshPro.text.Length - 1, 1) == " ")
			{
				yield return new WaitForEndOfFrame();
			}
			else
			{
				yield return new WaitForSeconds(0.025f);
			}
		}

		// Cleared only when the reveal ran to the end. When a click stops the coroutine early, the
		// click handler clears the flag itself.
		_textWrite = false;
		yield return null;
	}

	/// <summary>
	/// Handles each click in one of three ways, in priority order: finish the typing, show the next
	/// sentence, or end the dialog. For example, with 5 sentences the fifth one sets _sentenceIndex
	/// to 5, and since 5 is not below 5, the click after its typing finishes calls OnDialogEnd.
	/// </summary>
	public void OnDialogNextClickPointerUp()
	{
		if (_textWrite)
		{
			// The reveal is stopped before the full text is written, so it cannot overwrite the
			// completed text with a shorter prefix.
			StopCoroutine(_sentenceRoutine);
			dialogText._textMeshPro.text = _sentenceText;
			_textWrite = false;
		}
		else if (_sentenceIndex < _currentDialog.sentences.Count)
		{
			ShowNextSentence();
		}
		else
		{
			OnDialogEnd();
		}
	}

	/// <summary>
	/// Ends the dialog by returning to the chapter's map scene. The target comes from
	/// GetCaseMapLevel with the padded chapter; for example, chapter 7 passes 07.
	/// </summary>
	protected override void OnDialogEnd()
	{
		string targetScene = glbs.GetCaseMapLevel(glbs.CurrentChapter.ToString("D2"));

		// The pending action's id is signalled to the target scene before the switch, using the
		// OnActionComplete message.
		Signal(targetScene, "OnActionComplete", glbs.pendingAction.id);
		// The selected dialog is cleared before the scene changes, so glbs no longer names this
		// dialog afterwards.
		glbs.selectedDialog = string.Empty;
		game.SwitchScene(targetScene);
        audioSystem.ChangeMusic("dialogue");
    }

	protected override void OnUpdate()
	{
	}

	/// <summary>
	/// Destroys the materials this scene cached and wrote to: each side's child materials, when a
	/// cache was built, and the background material. These are the shared materials read from the
	/// renderers, so any other renderer still using them loses them as well.
	/// </summary>
	protected override void OnClose()
	{
		if (_leftCharacterMats != null)
		{
			for (int i = 0; i < _leftCharacterMats.Length; i++)
			{
				Destroy(_leftCharacterMats[i]);
			}
		}

		if (_rightCharacterMats != null)
		{
			for (int i = 0; i < _rightCharacterMats.Length; i++)
			{
				Destroy(_rightCharacterMats[i]);
			}
		}
		
		Destroy(_backgroundMaterial);
	}

	// Sentence Events
	#region Sentence Events
	
	void OnCh4LetterSentenceStart()
	{
		// Sets the pattern most handlers follow. It acts only on the first sentence, moves one
		// prop element from the items bundle onto the items_place_holder position, and shows the
		// bg_holder_frame element over 1 second. The index check is needed because the handler is
		// invoked after every sentence of its dialog.
		if(_sentenceIndex == 1)
		{
			Element("04_letter").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh4TheHouseSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("04_letter_opened").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh4TheHouse1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("04_house").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh4BeforePhonebookSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("04_phonebook").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh4AfterPhonebookSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("04_jeremy").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh4BeforeFingerprintSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("04_camera").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh4AfterFingerprintSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("04_camera_opened").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	/// <summary>
	/// This handler stages no prop. On the first sentence it only switches the music to the
	/// mg_gun_game track.
	/// </summary>
	void OnCh4BeforeShootingSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
            audioSystem.ChangeMusic("mg_gun_game");
        }
	}
	void OnCh4BeforeHatSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("04_hat").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh4AfterHatSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("04_fingerprint").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh4BeforeNoteSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("04_mayor1").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh4AfterNoteSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("04_mayor2").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}

	/// <summary>
	/// Shows the mobile_phone element and plays its sms animation instead of moving a prop.
	/// </summary>
	void OnCh4AfterSmsSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("mobile_phone").Show(1.0f);
			Element("mobile_phone").Animate("sms",1.0f,float.NegativeInfinity,0.0f);
		}
	}
	/// <summary>
	/// The same prop is placed here and by the after-letter handler below, so two different dialogs
	/// present the same first image.
	/// </summary>
	void OnCh5BeforeLetterSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_clue_letter_part1").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5AfterLetterSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_clue_letter_part1").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5AfterLetter1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_clue_letter_part2").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5AfterLetter2SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_clue_letter_part3").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5AfterKeySentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_workroom_key").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5BeforePhoneTSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_workroom_phone").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5AfterPhoneTSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_workroom_phone_list").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5AfterPhone4SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_fingerprint").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5AfterPhone5SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_reporter").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5BeforeKey1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_reporter_key").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5AfterKey1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_reporter_key").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5BeforePhotosSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_reporter_photo").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5AfterPhotosSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_reporter_photo_complete").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5AfterPistolSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_reporter_letter_pen").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5AfterPistol1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_reporter_letter_pen").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5BeforePoisonSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_reporter_poison").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5AfterPoisonSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_reporter_poison").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5BeforeEyelashSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_door").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5AfterEyelashSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_stairs").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5AfterBulletSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_DNA").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5AfterFingerprintSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_DNA").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5DinamitSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_air_vent").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	/// <summary>
	/// The chapter 1 handlers use props with the 01_ prefix, which match child names in the chapter
	/// 1 item set.
	/// </summary>
	void OnCh1Opening1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("01_footprint").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh1TinaAfterIdSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("01_ID").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh1FoundLighterSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("01_lighter").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh1AfterFingerprintsSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("01_fingerprint").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh1TinaJournalistSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("01_old_house_key").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh1AfterKeySentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("01_old_house_key").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh1AfterKey2SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("01_basement_key").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	/// <summary>
	/// Chapter 2 props use the 02_ prefix, in line with the dialog_items_02 bundle loaded for that
	/// chapter.
	/// </summary>
	void OnCh2JournalistSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("02_journalist_camera").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh2AfterHouseSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("02_safe").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh2AfterBodyPhoto0SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("02_phot_body").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh2BulletsSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("02_phot_bullet").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh2AfterBulletsSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("02_phot_bullet").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh2AfterBodyMickeySentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("02_prison_body").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh2Conclusion1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("02_prison_number").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	/// <summary>
	/// This handler only changes the music on the first sentence; nothing is moved or shown.
	/// </summary>
	void OnCh2Conclusion11SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
            audioSystem.ChangeMusic("mg_gun_game");
        }
	}
	void OnCh2BeforeFoodSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("02_prison_food").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	/// <summary>
	/// Two differently named dialogs, AfterClients and AfterClientst, each get their own handler
	/// that places the same 03_banks_clients prop.
	/// </summary>
	void OnCh3AfterClientsSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("03_banks_clients").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh3AfterClientstSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("03_banks_clients").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh3AfterClients2SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("03_banks_right").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh3AfterSafeSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("03_bank_safe").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh3BeforeBankSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("03_bank_papers").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh3BankSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("03_bank_photo").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh3BeforeRoomnumberSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("03_patients_list").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh3AfterDoctorsSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("03_room_number").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	/// <summary>
	/// This handler acts on the twelfth sentence rather than the first. It fades the music out over
	/// 0.5 seconds and plays the window_foley effect once.
	/// </summary>
	void OnCh3HospitalRoomSentenceStart()
	{
		if (_sentenceIndex == 12)
		{
			audioSystem.StopMusic(0.5f);
			audioSystem.PlayEffect("window_foley", false,0.1f);

		}
	}
	void OnCh3AfterChartSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("03_room_chart").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh3AfterRoomSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("03_room_letter").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh3AfterHairSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("03_hair").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh3AfterAnalyseSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("03_hair").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh3BeforeReporter1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("03_reporter").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh5AfterPlanSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("05_blueprint").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	/// <summary>
	/// Shows the extra object loaded for ch5_fight, switches to the mg_gun_game music and starts
	/// its tunnel animation. The element exists only because LoadCharacters instantiated and
	/// registered it for this dialog.
	/// </summary>
	void OnCh5FightSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("journalist_tunel").Show(1.0f);
            audioSystem.ChangeMusic("mg_gun_game");
            Element("journalist_tunel").Animate("anim_journalit_tunel",1.0f,float.NegativeInfinity,0.0f);
		}
	}
	/// <summary>
	/// Chapter 6 handlers follow the usual first-sentence prop placement with 06_ props.
	/// </summary>
	void OnCh6White1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("06_bullet").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh6BeforeLetterSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("06_letter1").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh6AfterLetterSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("06_letter2").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh6BeforeBrotherSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("06_hairpin").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh6BeforeBrother1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("06_house_number").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	/// <summary>
	/// Plays the brother_escape extra object, loaded for ch6_before_brother2, with its anim_01
	/// clip.
	/// </summary>
	void OnCh6BeforeBrother2SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("brother_escape").Show(1.0f);
			Element("brother_escape").Animate("anim_01",1.0f,float.NegativeInfinity,0.0f);
		}
	}
	void OnCh6AfterBrotherSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("06_footprint").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh6AfterBrother1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("06_footprint").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh6AfterTracksSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("06_footprint").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	/// <summary>
	/// Here the frame is shown before the prop is moved. Both happen in the same call, so the order
	/// does not change what is seen.
	/// </summary>
	void OnCh6AfterInventarSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("06_gun").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh6AfterGunSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("06_gun").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Chapter 7 handlers place 07_ props from that chapter's item set.
	/// </summary>
	void OnCh7AfterSearchSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("07_ID").transform.position = Element("items_place_holder").transform.position;

			Element("bg_holder_frame").Show(1.0f);
		}
	}
	void OnCh7AfterBullets1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("07_bullets").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh7AfterBullets2SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("07_guna").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh7AfterMatchesSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("07_matches").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh7AfterIt5SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("07_report").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh7BeforeMapSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("07_map1").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh7AfterMapSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("07_map2").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh7BeforeChiefSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("07_wallet").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Chapter 8 handlers follow the same frame-and-prop pattern with 08_ props.
	/// </summary>
	void OnCh8AfterPoison1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("08_poison").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh8AfterPoison2SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("08_page").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh8AfterRoomSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("08_bank2").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh8AfterReport2SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("08_warrant").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh8AfterClerk1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("08_bell").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh8AfterMapSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("08_map").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh8BeforeLockSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("08_hairpin").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh8AfterArchive1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("08_safe").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh8AfterArchive2SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("08_banks_clients").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh8AfterArchive3SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("08_file").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh8AfterPolice11SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("08_wanted1").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh8AfterPolice12SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("08_wanted2").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Two phone dialogs in chapter 9 place the same 09_phone prop.
	/// </summary>
	void OnCh9BeforePhoneSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("09_phone").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh9BeforePhone2SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("09_phone").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh9AfterAdressSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("09_phonebook2").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh9AfterPhonebookSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("09_phonebook1").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh9BeforePlantSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("09_plant").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh9AfterPlantSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("09_page").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh9AfterRing1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("09_ring").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh9AfterEvidence1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("09_documents").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// The prop goes to items_place_holder_mid, and bg_holder_frame is not shown. This is one of
	/// the few handlers that places an item without the frame.
	/// </summary>
	void OnCh9AfterEvidence2SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("09_picture").transform.position = Element("items_place_holder_mid").transform.position;
		}
	}
	void OnCh9AfterEvidenceSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("09_picture").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Chapter 10 handlers place 10_ props. The footprint prop is reused by three different
	/// dialogs.
	/// </summary>
	void OnCh10AfterIdSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("10_ID").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh10AfterNoteSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("10_letter_2").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh10AfterDoctorSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("10_otrov").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh10AfterDoctor2SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("10_page").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh10AfterDoctor3SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("10_kanta").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh10AfterCalendarSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("10_calendar").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh10AfterHome1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("10_holster").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh10AfterHome2SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("10_picture1").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh10AfterHome3SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("10_picture2").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh10BeforeFollowSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("10_footprint").transform.position = Element("items_place_holder").transform.position;
		}
	}

	void OnCh9BeforePenSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("09_pen").transform.position = Element("items_place_holder").transform.position;
		}
	}

	void OnCh10AfterFootprintSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("10_footprint").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh10AfterFootprint1SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("10_footprint").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh10AfterKeysSentenceStart()
	{
		if(_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("10_keys").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Switches the music, then shows and animates the doctor_gun extra object loaded for
	/// ch10_after_keys2.
	/// </summary>
	void OnCh10AfterKeys2SentenceStart()
	{
		if(_sentenceIndex == 1)
		{
            audioSystem.ChangeMusic ("mg_gun_game");

            Element("doctor_gun").Show(1.0f);
			Element("doctor_gun").Animate("doctor_gun_pow",1.0f,float.NegativeInfinity,0.0f);
		}
	}
	/// <summary>
	/// Acts on two sentences. The first places the gasoline prop with the frame; the second fades
	/// the music out over 0.5 seconds and plays the woman_scream_rec effect once.
	/// </summary>
	void OnCh13AfterGasolineSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_gasoline").transform.position = Element("items_place_holder").transform.position;
		} else if (_sentenceIndex == 2) {
            audioSystem.StopMusic(0.5f);
            audioSystem.PlayEffect("woman_scream_rec", false, 0.1f);
        }
	}
	void OnCh13AfterKeySentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_key").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh13AfterSoundsSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_cassete").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// On the first sentence this handler places a prop, fades out the music and plays the scream
	/// effect, all in one step.
	/// </summary>
	void OnCh13BeforeLockpickSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_cassete").transform.position = Element("items_place_holder").transform.position;

            audioSystem.StopMusic(0.5f);
            audioSystem.PlayEffect("woman_scream_rec", false, 0.1f);

        }
	}
	void OnCh13AfterPhone1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_phone").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh13AfterPhone2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_report").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh13AfterDiningroom1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_lock").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh13AfterDiningroom2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_paper1").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh13AfterDiningroom21SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_paper1").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh13AfterDiningroom3SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_paper2").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh13AfterDiningroom4SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_paper3").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh13AfterPaperSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_paper4").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh13AfterBody1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_body").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh13AfterBody2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_morgue_report").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh13AfterDocuments1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_documents").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh13AfterDocuments2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_microfilm").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh13AfterDocuments3SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_microfilm").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh13AfterDocuments4SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("mobile_phone").Show(1.0f);
			Element("mobile_phone").Animate("sms",1.0f,float.NegativeInfinity,0.0f);
		}
	}
	void OnCh13AfterRestaurant1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("13_flowers").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Chapter 12 handlers place 12_ props from the item set shared by the chapter.
	/// </summary>
	void OnCh12AfterNeedlesSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("12_spricevi").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh12AfterStars3SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("12_wardrobe").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh12AfterDrugs1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("12_bags").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh12AfterDocksSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("12_rick").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh12AfterLockSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("12_lock").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// This handler triggers on the second sentence, not the first, so the lock prop appears only
	/// after the opening line.
	/// </summary>
	void OnCh12AfterLockoickSentenceStart()
	{
		if (_sentenceIndex == 2)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("12_lock").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh12AfterWarningSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("12_table1").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh12AfterWarning11SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("12_table1").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh12AfterWarning2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("12_table2").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh12AfterWarning21SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("12_table2").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Chapter 11 handlers place 11_ props. The morgue report prop is used by several dialogs and
	/// at different placeholders.
	/// </summary>
	void OnCh11AfterBodySentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("11_body1").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh11AfterResultsSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("11_morgue_report").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh11AfterClothesSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("11_clothes").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh11AfterMatchesSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("11_matches").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh11AfterGasoline1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("11_gasoline").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh11AfterGasoline2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("11_gasoline").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh11AfterBagSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("11_bag1").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh11AfterDrugsSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("11_bag2").transform.position = Element("items_place_holder").transform.position;
		}
	}

	/// <summary>
	/// These chapter 18 handlers sit among the chapter 11 ones, but still move 18_ props onto the
	/// standard placeholder.
	/// </summary>
	void OnCh18AfterDocumentSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("18_boy").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh18AfterCenter3SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("18_girl").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh11AfterThinkSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("11_morgue_report").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh11AfterFilesSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("11_patients").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh11AfterSmithSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("11_smith").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// The smoke prop is moved to items_place_holder without showing the frame.
	/// </summary>
	void OnCh11AfterSmith1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("11_smoke1").transform.position = Element("items_place_holder").transform.position;

		}
	}
	/// <summary>
	/// Uses the items_place_holder_bot position, the only bottom placement here, also without the
	/// frame.
	/// </summary>
	void OnCh11AfterSmith2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("11_smoke").transform.position = Element("items_place_holder_bot").transform.position;

		}
	}
	void OnCh11AfterVisitSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("11_body2").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh11AfterGasoline3SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("11_gasoline2").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh11BeforeReporter1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("11_dictaphone").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh11BeforeReporter2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("11_dictaphone").transform.position = Element("items_place_holder_mid").transform.position;
		}
	}
	void OnCh11AfterHelpSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("11_mysterio").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh11BeforeResultsSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("11_morgue_report").transform.position = Element("items_place_holder_mid").transform.position;
		}
	}
	/// <summary>
	/// Chapter 14 handlers place 14_ props, with a few dialogs sharing the same message and wallet
	/// props.
	/// </summary>
	void OnCh14AfterRoom1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("14_message").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh14AfterRoom11SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("14_message").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh14AfterRoom2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("14_calendar").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh14AfterPaperSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("14_calendar_ceo").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh14AfterStreet1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("14_gasoline_ch4").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh14AfterStreet2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("14_wallet").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh14AfterStreet21SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("14_wallet_opened").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Starts the twin attack animation on the twin_anim extra object. It then hides the
	/// twin_secret_agent and twin_misterio_body elements with a 0 duration, so they vanish at once.
	/// </summary>
	void OnCh14AfterStreet22SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("twin_anim").Show(1.0f);
            audioSystem.ChangeMusic("mg_gun_game");
			Element("twin_anim").Animate("twin_attacks",1.0f,float.NegativeInfinity,0.0f);
			Element("twin_secret_agent").Hide(0.0f, true);
			Element("twin_misterio_body").Hide(0.0f, true);
		}
	}
	void OnCh14AfterDocks2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("14_car").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh14AfterDocks1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("14_metal_pipe").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh14AfterDocks3SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("14_metal_door").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh14AfterCave3SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("14_blood").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh14AfterCave4SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("14_drugs").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh14AfterCave5SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("14_ship_flag").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Chapter 15 handlers place 15_ props. The blood prop is used by two differently numbered
	/// house dialogs.
	/// </summary>
	void OnCh15AfterHouse1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("15_blood").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh15AfterHouse11SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("15_lock").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh15AfterHouse2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("15_wire").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh15AfterHallway1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("15_drugs1").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh15AfterHallway2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("15_picture").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh15AfterHallway22SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("15_picture").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh15AfterPolice1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("15_documentation").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh15AfterPolice2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("15_proud_m").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh15AfterTruck2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("15_drugs2").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh15AfterShip1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("15_ship").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh15AfterShip3SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("15_drugs3").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Shows the car extra object loaded for ch14_after_street3 and switches the music. No
	/// animation is started here.
	/// </summary>
	void OnCh14AfterStreet3SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bodyguard_twin_car_go_away").Show(1.0f);
            audioSystem.ChangeMusic("mg_gun_game");
		}
	}
	void OnCh14AfterStreet4SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("14_paper").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh14AfterDocks11SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("14_wooden_door").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh15AfterHouse10SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("15_blood").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh11AfterSmith3SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("unknown_bodyguard").Show(1.0f);
            audioSystem.ChangeMusic("mg_gun_game");
		}
	}
	/// <summary>
	/// Blocks input for 2 seconds while mysterio_attack is shown and its body element plays the
	/// mysterio_attacks clip, so clicks cannot skip the animation's start.
	/// </summary>
	void OnCh15AfterHallway3SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			game.DisableInputFor(2.0f);
			Element("mysterio_attack").Show(1.0f);
            audioSystem.ChangeMusic("mg_gun_game");
			Element("mysterio_body_dial").Animate("mysterio_attacks",1.0f,float.NegativeInfinity,0.0f);
		}
	}
	/// <summary>
	/// Three handlers below play the same twin_attacks_02 clip on the shared mysterio_attack object
	/// for different dialogs.
	/// </summary>
	void OnCh14AfterCave51SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("mysterio_attack").Show(1.0f);
            audioSystem.ChangeMusic("mg_gun_game");
			Element("mysterio_body_dial").Animate("twin_attacks_02",1.0f,float.NegativeInfinity,0.0f);
        }
	}
	void OnCh14SamHurtSentenceStart()
	{
		print("POZOVI !!!!!!!!!!!!!!!!!!");
		if (_sentenceIndex == 1)
		{
            Element("mysterio_attack").Show(1.0f);
            audioSystem.ChangeMusic("mg_gun_game");
			Element("mysterio_body_dial").Animate("twin_attacks_02",1.0f,float.NegativeInfinity,0.0f);
        }
	}
	void OnCh15AfterShip4SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("mysterio_attack").Show(1.0f);
            audioSystem.ChangeMusic("mg_gun_game");
			Element("mysterio_body_dial").Animate("twin_attacks_02",1.0f,float.NegativeInfinity,0.0f);
        }
	}
	void OnCh14AfterCave21SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("twin_anim").Show(1.0f);
            audioSystem.ChangeMusic("mg_gun_game");
			Element("twin_anim").Animate("twin_attacks_misterio",1.0f,float.NegativeInfinity,0.0f);
        }
	}
	/// <summary>
	/// Shows the unknown_bodyguard extra object and animates the unknown_body element. The dialog
	/// ch13_after_talk uses a different clip, attacks_03.
	/// </summary>
	void OnCh12AfterWarning3SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("unknown_bodyguard").Show(1.0f);
            audioSystem.ChangeMusic("mg_gun_game");
			Element("unknown_body").Animate("unknown_bodyguard_attacks_02",1.0f,float.NegativeInfinity,0.0f);
		}
	}
	void OnCh13AfterSounds1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("unknown_bodyguard").Show(1.0f);
            audioSystem.ChangeMusic("mg_gun_game");
			Element("unknown_body").Animate("unknown_bodyguard_attacks_02",1.0f,float.NegativeInfinity,0.0f);
		}
	}
	void OnCh13AfterTalkSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("unknown_bodyguard").Show(1.0f);
            audioSystem.ChangeMusic("mg_gun_game");
			Element("unknown_body").Animate("unknown_bodyguard_attacks_03",1.0f,float.NegativeInfinity,0.0f);
		}
	}
	void OnCh11AfterAgentSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
		}
	}
	/// <summary>
	/// Chapter 20 handlers place 20_ props. The door prop is used by two consecutive house dialogs.
	/// </summary>
	void OnCh20AfterVilla1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("20_suitcase").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh20AfterVilla2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
		}
	}
	void OnCh20AfterVilla3SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("20_postcard").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh20AfterHouse1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("20_car").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh20AfterHouse2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("20_door").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh20AfterHouse3SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("20_door").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh20AfterHouse4SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("20_doll").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh20AfterHouse5SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("20_documents").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh20AfterHouse6SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("20_basement").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh20AfterPuzzleSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("20_puzzle").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh20AfterBasementSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("20_basement1").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Acts on the second sentence, fading the music out over 0.5 seconds and playing the scream
	/// effect once.
	/// </summary>
	void OnCh20AfterChief2SentenceStart()
	{
		if (_sentenceIndex == 2)
		{
            audioSystem.StopMusic(0.5f);
            audioSystem.PlayEffect("woman_scream_rec", false, 0.1f);
        }
	}
	void OnCh20AfterCellar1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("20_cage").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh20AfterSocial1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("20_poster").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Blocks input for 3.5 seconds and plays the mrs_garthy_attacks extra object with its
	/// animation of the same name.
	/// </summary>
	void OnCh20AfterStopSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			game.DisableInputFor(3.5f);
			Element("mrs_garthy_attacks").Show(1.0f);
			Element("mrs_garthy_attacks").Animate("mrs_garthy_attacks", 1.0f, float.NegativeInfinity, 0.0f);
        }
	}
	/// <summary>
	/// Blocks input for 5 seconds while the opening_eyes extra object plays eye_opening. The
	/// ch15_after_time handler below does the same.
	/// </summary>
	void OnCh20AfterStop1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			game.DisableInputFor(5.0f);
			Element("opening_eyes").Show(1.0f);
			Element("opening_eyes").Animate("eye_opening", 1.0f, float.NegativeInfinity, 0.0f);
		}
	}
	void OnCh15AfterTimeSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			game.DisableInputFor(5.0f);
			Element("opening_eyes").Show(1.0f);
			Element("opening_eyes").Animate ("eye_opening", 1.0f, float.NegativeInfinity, 0.0f);
		}
	}
	/// <summary>
	/// Two dialogs, here and in chapter 13, fade out the music and play the kiss effect on their
	/// first sentence.
	/// </summary>
	void OnCh20AfterAgentSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
            audioSystem.StopMusic(0.5f);
            audioSystem.PlayEffect("kiss", false, 0.1f);
        }
	}
	void OnCh13AfterRestaurant4SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
            audioSystem.StopMusic(0.5f);
            audioSystem.PlayEffect("kiss", false, 0.1f);
        }
	}
	/// <summary>
	/// Triggers on the sixth sentence, fading out the music and playing glass_break once.
	/// </summary>
	void OnCh16AfterBar3SentenceStart()
	{
		if (_sentenceIndex == 6)
		{
            audioSystem.StopMusic(0.5f);
            audioSystem.PlayEffect("glass_break", false, 0.1f);
        }
	}
	/// <summary>
	/// Only shows the 7_weeks element on the first sentence; no prop is moved and no frame is
	/// shown.
	/// </summary>
	void OnCh207weeksSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("7_weeks").Show(1.0f);
		}
	}
	/// <summary>
	/// Places the 16_anabel prop at the mid placeholder without the frame.
	/// </summary>
	void OnCh16OpeningSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("16_anabel").transform.position = Element("items_place_holder_mid").transform.position;
		}
	}
	/// <summary>
	/// Chapter 16 handlers use the standard frame-and-prop pattern with 16_ props.
	/// </summary>
	void OnCh16AfterHouse1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("16_202").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh16BeforeClothesSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("16_pile").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh16AfterClothesSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("16_phone1").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh16AfterTime11SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("16_phone2").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh16AfterCamera1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("16_camera").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh16AfterWork1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("16_ID_anabel").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh16AfterChief2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("16_thorn_letter").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh16AfterMessageSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("16_letter_completed").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh16AfterCar2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("16_knife1").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Chapter 17 handlers place 17_ props.
	/// </summary>
	void OnCh17AfterArchive1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("17_pile_file").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh17AfterArchive2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("17_pile_report").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh17AfterClinic1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("17_arte").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh17AfterVilla1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("17_key").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Switches the music and shows the joo_attacks extra object loaded for ch17_after_villa2,
	/// without starting an animation.
	/// </summary>
	void OnCh17AfterVilla2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
            audioSystem.ChangeMusic("mg_gun_game");

            Element("joo_attacks").Show(1.0f);
		}
	}
	/// <summary>
	/// Shows the shared mysterio_attack object and plays the mysterio_flee clip on its body
	/// element.
	/// </summary>
	void OnCh14AfterMysterioSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			audioSystem.ChangeMusic("mg_gun_game");
			Element("mysterio_attack").Show(1.0f);
			Element("mysterio_body_dial").Animate("mysterio_flee",1.0f,float.NegativeInfinity,0.0f);
        }
	}
	void OnCh17AfterHouse1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("17_body").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh17AfterHouse2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("17_knife").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh17AfterThink1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("17_rec_brother").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh17AfterBar4SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("17_characters").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Chapter 18 handlers place 18_ props. The knife prop is used by two different dialogs.
	/// </summary>
	void OnCh18AfterClinic1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("18_sign").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Switches the music and shows the receptionist_attacks extra object loaded for
	/// ch18_after_clinic2.
	/// </summary>
	void OnCh18AfterClinic2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
            audioSystem.ChangeMusic("mg_gun_game");
			Element("receptionist_attacks").Show(1.0f);
		}
	}
	void OnCh18AfterClinic3SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("18_photos").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh18AfterStoreRoom1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("18_knife").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh18AfterDnk1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("18_knife").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh18AfterCemter3SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("18_f87_part2").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh18AfterYard1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("18_f87_letter_opened").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Switches the music, plays a pistol_shot effect once and shows the 20_brother2 element. This
	/// element comes from the items set, not from an extra bundle.
	/// </summary>
	void OnCh18AfterBrother4SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
            audioSystem.ChangeMusic("mg_gun_game");
            audioSystem.PlayEffect("pistol_shot", false, 0.1f);
            Element("20_brother2").Show(1.0f);
		}
	}
	/// <summary>
	/// Chapter 19 handlers place 19_ props. The family prop is used by both puzzle dialogs.
	/// </summary>
	void OnCh19AfterVilla1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("19_house_sign").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh19AfterBrother1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("19_brother_ID").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh19AfterBrother2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("19_brother_papers").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh19AfterPuzzleSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("19_brother_family").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh19AfterPuzzle1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("19_brother_family").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh19AfterPsychiatric1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("19_psycho").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh19AfterSocial1SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("19_social_sign").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh19AfterSocial2SentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("19_blood").transform.position = Element("items_place_holder").transform.position;
		}
	}
	void OnCh19AfterSafeSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
			Element("bg_holder_frame").Show(1.0f);
			Element("19_safe_documents").transform.position = Element("items_place_holder").transform.position;
		}
	}
	/// <summary>
	/// Switches the music and shows the thomas_attacks extra object loaded for ch19_after_stop on
	/// the first sentence.
	/// </summary>
	void OnCh19AfterStopSentenceStart()
	{
		if (_sentenceIndex == 1)
		{
            if (_sentenceIndex == 1)
            {
                audioSystem.ChangeMusic ("mg_gun_game");
                Element ("thomas_attacks").Show (1.0f);
            }
		}
	}
	/// <summary>
	/// Unloads every bundle this scene loaded. Passing true also unloads the assets already loaded
	/// from each bundle, so objects built from them lose those assets. Bundles that were never
	/// requested, or whose load gave null, are skipped.
	/// </summary>
	protected override void OnDestroy()
	{
		if(leftCharacterBundle != null)
			leftCharacterBundle.Unload(true);

		if (rightCharacterBundle != null)
			rightCharacterBundle.Unload(true);

		if (itemBundle != null)
			itemBundle.Unload(true);

		if (additionalBundle != null)
			additionalBundle.Unload(true);
	}
	#endregion Sentence Events
}
