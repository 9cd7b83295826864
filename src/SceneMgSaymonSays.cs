/*
 * Runs a repeat-the-sequence game. OnOpen picks a game by the name in the pending action's first
 * parameter, or startWithGame, hides the others and hooks pointer-up on its targets. The first
 * round begins when the tutorial holder is released. Each round, SetupGame draws startSteps random
 * 1-based target numbers, shows them one by one and then enables input. A correct full sequence
 * ticks a checkbox, plays a reward animation and grows startSteps by one, until it passes endSteps
 * and OnMgEnd is called. A wrong press plays a punishment and restarts the round at the same
 * length.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneMgSaymonSays : TSceneCode
{


    /// <summary>
    /// One inspector-set game. startSteps is the current round's length and is increased in place,
    /// endSteps is the last length, and easy mode leaves out the last target until currentLevelStep
    /// reaches easyModLastSteps.
    /// </summary>
    [Serializable]
    public class MgSaymonSays
    {
        public string name;
        public QnElement[] targets;
        public int startSteps;
        public int endSteps;
        public bool StartEasyMod;
        public int easyModLastSteps;
        public QnElement ArtStuff;
    }

    public int startWithGame;
    public MgSaymonSays[] AllMgGames;
    public QnElement[] CheckBoxes;
    /// <summary>
    /// Counts the reward animations played so far and picks the AnimateGoodHit case. From 3 on, no
    /// case matches.
    /// </summary>
    int animCounter;
    int animCounterpunish;
    private MgSaymonSays currentMg;

    private int currentMgIndex = -1;
    /// <summary>
    /// The number of rounds, fixed at open: startSteps 3 and endSteps 6 give 4.
    /// </summary>
    private int comboCount;
    private QnElement[] activeTargets;

    public QnElement hit;
    public QnElement lights;
    public QnElement PC_character;
    public QnElement mysterio_body;
    public QnElement bodyguard_body;
    public QnElement joo_body;
    public QnElement garthy_body;
    public QnElement policeman_body;
    public QnElement mrs_garthy;
    public QnElement hands;




    /// <summary>
    /// Target numbers not yet used in the current sequence; renewed each round.
    /// </summary>
    private List<int> shuffleBag;

    private float startTargetScale;

    /// <summary>
    /// Rounds cleared. It drives easy mode and is the only value saved.
    /// </summary>
    private int currentLevelStep;
    /// <summary>
    /// The position in the sequence that the next press must match.
    /// </summary>
    private int currentStep;
    private int[] playerSteps;
    private int[] solutionSteps;

    protected override void OnOpen()
    {

        audioSystem.ChangeMusic("mg_gun_game");
        if (TGlobalSingleton<QnGlobals>.Instance.pendingAction != null && TGlobalSingleton<QnGlobals>.Instance.pendingAction.parameters.Count > 0)
        {
            string gameName = TGlobalSingleton<QnGlobals>.Instance.pendingAction.parameters[0];
            for (int i = 0; i < AllMgGames.Length; i++)
            {
                if (AllMgGames[i].name == gameName)
                {
                    currentMgIndex = i;
                }
            }
            if (currentMgIndex == -1)
            {
                Debug.LogError("Wrong MG parameter!");
                currentMgIndex = 1;
            }
        }
        else
        {
            Debug.LogError(_activeSceneName + " is missing required MG parameter! MG will revert to default settings.");
            currentMgIndex = startWithGame;
        }


        HideAllUnnecessaryAssets();
        currentMg = AllMgGames[currentMgIndex];
        hud.HideHUD();
        for (int i = 0; i < currentMg.targets.Length; i++)
        {
            currentMg.targets[i]._event.OnPointerUpEvent += OnPointerUp;

        }
        startTargetScale = currentMg.targets[0].transform.localScale.x;
        comboCount = currentMg.endSteps - currentMg.startSteps + 1;

        for (int i = 0; i < CheckBoxes.Length; i++)
        {
            CheckBoxes[i].Deactivate();
        }


    }

    /// <summary>
    /// The first round starts here, after the tutorial holder is released, not in OnOpen.
    /// </summary>
    protected override void OnTutorialHolderPointerUp()
    {
        base.OnTutorialHolderPointerUp();
        SetupGame();
    }


    private void SetupGame()
    {
        // Once currentLevelStep reaches easyModLastSteps, the flag is cleared on the game data and
        // stays off. With easyModLastSteps 2, rounds at levels 0 and 1 are easy.
        if (currentLevelStep >= currentMg.easyModLastSteps && currentMg.StartEasyMod)
            currentMg.StartEasyMod = false;
        if (!currentMg.StartEasyMod)
        {
            currentStep = 0;
            activeTargets = new QnElement[currentMg.targets.Length];
            for (int i = 0; i < currentMg.targets.Length; i++)
            {
                currentMg.targets[i].Show(1f);
                activeTargets[i] = currentMg.targets[i];
            }
            // The new sequence is judged only once it has been shown.
            DisableEvents();
            shuffleBag = new List<int>();
            RandomSolution(currentMg.startSteps);
            Invoke("StartShowingSteps", 2f);
        }
        else
        {
            currentStep = 0;
            // Easy rounds use every target but the last, which is hidden at once, so random
            // numbers run only to targets.Length - 1.
            activeTargets = new QnElement[(currentMg.targets.Length - 1)];

            for (int i = 0; i < currentMg.targets.Length - 1; i++)
            {
                activeTargets[i] = currentMg.targets[i];

            }
            currentMg.targets[currentMg.targets.Length - 1].Hide(0, true);
            DisableEvents();

            shuffleBag = new List<int>();
            RandomSolution(currentMg.startSteps);
            Invoke("StartShowingSteps", 2f);
        }
    }

    private void StartShowingSteps()
    {
        // Input stays off while the sequence plays; ShowSteps turns it back on at the end.
        DisableEvents();
        StartCoroutine(ShowSteps());
    }

    private void DisableEvents()
    {
        for (int i = 0; i < activeTargets.Length; i++)
        {
            activeTargets[i]._event.Disable();
        }
    }
    private void EnableEvents()
    {
        for (int i = 0; i < activeTargets.Length; i++)
        {
            activeTargets[i]._event.Enable();
        }
    }
    private void OnPointerUp(GameObject element)
    {

        // Target numbers are 1-based, matching solutionSteps; -1 means the element is not an
        // active target.
        int index = ReturnIndexOfTarget(element);
        playerSteps[currentStep] = index;
        if (playerSteps[currentStep] == solutionSteps[currentStep])
        {
            // GoodClick works on the 0-based activeTargets position, hence index - 1.
            StartCoroutine(GoodClick(index - 1));
        }
        else
        {
            PunishPlayer();
            game.DisableInputFor(1.0f);
            // SetupGame inside PunishPlayer has already set currentStep to 0 and built a new
            // sequence of the same length, so the increment below is skipped.
            return;
        }

        if (currentStep == solutionSteps.Length - 1)
        {
            // startSteps minus the first round's length gives the checkbox for the round just
            // cleared; a checkbox past the array end is skipped.
            if (currentMg.startSteps - (currentMg.endSteps - comboCount + 1) < CheckBoxes.Length)
            {
                // With startSteps 3 and endSteps 6, comboCount is 4, so the index is 3 - 3 = 0
                // after the first round and 1 after the second.
                CheckBoxes[currentMg.startSteps - (currentMg.endSteps - comboCount + 1)].Activate();
            }

            currentLevelStep++;
            // This changes the inspector-set game data, so the next SetupGame builds a sequence
            // one step longer.
            currentMg.startSteps++;
            AnimateGoodHit();
            // With endSteps 6, the game ends after the 6-step round, when startSteps becomes 7.
            if (currentMg.startSteps > currentMg.endSteps)
            {
                Invoke("OnMgEnd", 1);
                return;
            }
            else
            {
                DisableEvents();
                Invoke("SetupGame", 1);

            }
        }
        // After a cleared round this still runs, leaving currentStep past the end until the
        // delayed SetupGame sets it to 0.
        currentStep++;

    }

    /// <summary>
    /// Each step is lit for 0.5 seconds with a 0.3-second gap, so a 4-step sequence takes 3.2
    /// seconds before input is enabled. Stored numbers are 1-based, hence the - 1.
    /// </summary>
    private IEnumerator ShowSteps()
    {
        for (int i = 0; i < solutionSteps.Length; i++)
        {
            AnimateHit(activeTargets[solutionSteps[i] - 1]);
            yield return StartCoroutine(WaitFor(0.5f));
            DeAnimateHit(activeTargets[solutionSteps[i] - 1]);
            yield return StartCoroutine(WaitFor(0.3f));


        }
        EnableEvents();
        yield break;
    }
    private IEnumerator GoodClick(int i)
    {
        DisableEvents();
        AnimateHit(activeTargets[i].GetComponent<QnElement>());
        yield return StartCoroutine(WaitFor(0.3f));

        DeAnimateHit(activeTargets[i].GetComponent<QnElement>());
        // Input comes back 0.2 seconds after the highlight fades, so a rapid second press is
        // ignored; not once the round is cleared (startSteps has grown past it), as the next
        // round's SetupGame or the end follows.
        if (currentMg.startSteps == solutionSteps.Length)
            Invoke("EnableEvents", 0.2f);
        yield break;
    }

    private IEnumerator WaitFor(float seconds)
    {

        yield return new WaitForSeconds(seconds);

    }

    /// <summary>
    /// Highlighting scales the target's first child, which must carry a QnElement. DeAnimateHit
    /// scales it back to 0.
    /// </summary>
    private void AnimateHit(QnElement element)
    {
        element.transform.GetChild(0).GetComponent<QnElement>().AnimateScale(0.2f, 1.1f, false);
    }

    private void DeAnimateHit(QnElement element)
    {
        element.transform.GetChild(0).GetComponent<QnElement>().AnimateScale(0.2f, 0, false);
    }

    private void AnimateGoodHit()
    {
        // The green lights play after every cleared round, but the character animations play only
        // for the first three.
        lights.Animate("anim_green", 1f, float.NegativeInfinity);
        switch (animCounter)
        {
            case 0:
                audioSystem.PlayEffect("mg_fight_face_punch_01");
                bodyguard_body.Animate("anim_bodyguard_scale", 1f, float.NegativeInfinity);
                mysterio_body.Animate("anim_hit_mister_scale", 1f, float.NegativeInfinity);
                joo_body.Animate("anim_joo_scaled", 1f, float.NegativeInfinity);
                garthy_body.Animate("anim_garthi_scaled", 1f, float.NegativeInfinity);
                policeman_body.Animate("anim_policeman_scale", 1f, float.NegativeInfinity);
                mrs_garthy.Animate("granny_simons_says_2");
                hands.Animate("anim_hands");
                animCounter = animCounter + 1;
                break;
            case 1:
                bodyguard_body.Animate("anim_hit_bodyguard_03", 1f, float.NegativeInfinity);
                mysterio_body.Animate("anim_hit_mysterio_03", 1f, float.NegativeInfinity);
                joo_body.Animate("anim_hit_joo_03", 1f, float.NegativeInfinity);
                garthy_body.Animate("anim_hit_garthy_03", 1f, float.NegativeInfinity);
                policeman_body.Animate("anim_hit_policeman_03", 1f, float.NegativeInfinity);
                mrs_garthy.Animate("granny_simons_says_3");
                animCounter = animCounter + 1;
                break;
            case 2:

                bodyguard_body.Animate("anim_hit_bodyguard_04", 1f, float.NegativeInfinity);
                mysterio_body.Animate("anim_hit_mysterio_04", 1f, float.NegativeInfinity);
                joo_body.Animate("anim_hit_joo_04", 1f, float.NegativeInfinity);
                garthy_body.Animate("anim_hit_garthy_04", 1f, float.NegativeInfinity);
                policeman_body.Animate("anim_hit_policeman_04", 1f, float.NegativeInfinity);
                mrs_garthy.Animate("granny_simons_says_4");
                animCounter = animCounter + 1;
                break;
        }
    }
    private void PunishPlayer()
    {


        // The first branch animates every character. Once a reward has played, only the lights,
        // hands and hit elements animate.
        if (animCounter == 0)
        {

            lights.Animate("anim_red", 1f, float.NegativeInfinity);
            hit.Animate("anim_saymon_pow", 1f, float.NegativeInfinity);
            mysterio_body.Animate("anim_mysterio_hit_us", 1f, float.NegativeInfinity);
            bodyguard_body.Animate("anim_bodyguard_hit_us", 1f, float.NegativeInfinity);
            joo_body.Animate("anim_joo_hit_us", 1f, float.NegativeInfinity);
            garthy_body.Animate("anim_garthy_hit_us", 1f, float.NegativeInfinity);
            policeman_body.Animate("anim_policeman_hit_us", 1f, float.NegativeInfinity);

            audioSystem.PlayEffect("error");

            // CancelInvoke clears every pending Invoke on this script, such as StartShowingSteps,
            // EnableEvents or a queued SetupGame, before the round restarts.
            CancelInvoke();
            SetupGame();
        }
        else
        {
            lights.Animate("anim_red", 1f, float.NegativeInfinity);
            hands.Animate("anim_hands_hide", 1f, float.NegativeInfinity);
            hit.Animate("anim_01", 1f, float.NegativeInfinity);

            audioSystem.PlayEffect("error");

            CancelInvoke();
            SetupGame();

        }




    }


    /// <summary>
    /// playerSteps gets the same length, so each press is stored at its own step.
    /// </summary>
    private void RandomSolution(int length)
    {
        solutionSteps = new int[length];
        playerSteps = new int[length];
        for (int i = 0; i < solutionSteps.Length; i++)
        {
            solutionSteps[i] = GiveMeRandomNumber();
        }
    }

    /// <summary>
    /// Draws without replacement and refills only when empty. With 4 targets and 6 steps, the first
    /// 4 numbers are all different and the bag is refilled for the last 2.
    /// </summary>
    private int GiveMeRandomNumber()
    {


        if (shuffleBag.Count != 0)
        {
            int index = UnityEngine.Random.Range(0, shuffleBag.Count);
            int res = shuffleBag[index];
            shuffleBag.RemoveAt(index);
            return res;
        }
        else
        {
            PopulateShuffleBag();
            int index = UnityEngine.Random.Range(0, shuffleBag.Count);
            int res = shuffleBag[index];
            shuffleBag.RemoveAt(index);
            return res;

        }



    }

    private void PopulateShuffleBag()
    {
        // Fills 1 to the active target count, so easy rounds never draw the hidden last target.
        for (int i = 1; i <= activeTargets.Length; i++)
        {
            shuffleBag.Add(i);
        }
    }

    private int ReturnIndexOfTarget(GameObject g)
    {
        for (int i = 0; i < activeTargets.Length; i++)
        {
            if (activeTargets[i].gameObject == g)
            {
                return i + 1;
            }
        }
        return -1;
    }

    private void HideAllUnnecessaryAssets()
    {
        for (int i = 0; i < AllMgGames.Length; i++)
        {
            if (i != currentMgIndex)
            {
                for (int y = 0; y < AllMgGames[i].targets.Length; y++)
                {
                    AllMgGames[i].targets[y]._event.Disable();
                    AllMgGames[i].targets[y].Hide(0, true);
                }

                if (AllMgGames[i].ArtStuff != null)
                {
                    AllMgGames[i].ArtStuff.Hide(0, true);
                }

            }

        }
    }

    protected override void OnSerialize(int version, QnBinaryWriter writer)
    {
        writer.WriteInt(currentLevelStep);
    }

    protected override void OnDeserialize(int version, QnBinaryReader reader)
    {
        // The restored count decides, on the next SetupGame, whether easy mode has ended.
        currentLevelStep = reader.ReadInt();

    }



}
