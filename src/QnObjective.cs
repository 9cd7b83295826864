/*
 * Holds objective data and drives the objective popup. Objective is a serializable record of an
 * objective's kind, star cost, timer, cash values and state. QnObjective.SetObjective must run
 * before CompleteObjective: it stores the objective, rewrites its starCount by name, and sets the
 * title, icon, button text and star display. CompleteObjective then checks the player's stars or
 * photo pieces against that starCount and hands off to QnGlobals or the HUD. The timer methods
 * count currentTime down once per second, lowering the cash price and switching the button text
 * when time runs out.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[System.Serializable]
public class Objective
{
    public enum ObjectiveType
    {
        DIALOGUE,
        PUZZLE,
        CLUE,
        TIMED,
        LAST_CHAPTER,
		STAR_EXCHANGE_ENERGY,
		STAR_EXCHANGE_CASH,
		PHOTO_PUZZLE
    }

    public enum ObjectiveState
    {
        INACTIVE,
        IN_PROGRESS,
        COMPLETED,
        ON_TIMER,
        TIMER_FINISHED
    }

    /// <summary>
    /// Starts at INACTIVE when built by the parameterless constructor; both other constructors set
    /// IN_PROGRESS.
    /// </summary>
    public ObjectiveState currentState;
    public ObjectiveType type;

    public string name;
    public int starCount;
    public int time;
    public int cashCost;
    public string location;
    public string item;

    public int imageId;

    public Sprite thumbnail;
    public Sprite cluePopup;

    //Current Values
    public int currentCashCost;
    /// <summary>
    /// currentCashCost and currentTime start equal to cashCost and time and are counted down by
    /// QnObjective.UpdateTimer.
    /// </summary>
    public int currentTime;

    public Objective() { }

    public Objective(string name, int starCount, int time, int cash, ObjectiveType type, int imgId)
    {
        this.name = name;
        this.starCount = starCount;
        this.time = time;
        this.type = type;
        this.cashCost = cash;
        this.imageId = imgId;
        this.currentCashCost = this.cashCost;
        this.currentTime = this.time;
        this.currentState = ObjectiveState.IN_PROGRESS;
    }

    //Constructor for Clue objectives
    public Objective(string name, string location, string item, int imgId)
    {
        this.name = name;
        this.location = location;
        this.item = item;
        this.starCount = 0;
        this.time = 0;
        this.imageId = imgId;
        this.type = ObjectiveType.CLUE;
        // cashCost is not assigned in this constructor, so currentCashCost copies its default of
        // 0; SetObjective later overwrites starCount anyway.
        this.currentCashCost = this.cashCost;
        this.currentTime = this.time;
        this.currentState = ObjectiveState.IN_PROGRESS;
    }

    public void SetState(ObjectiveState state)
    {
        currentState = state;
    }
}

public class QnObjective : QnBehaviour
{

    public QnElement clue;
    public QnElement type;
    public QnElement title;
    public QnElement starCount;
    public QnElement buttonText;

    //Timed-Only
    public QnElement energy;
    public QnElement energyVal;
    public QnElement timer;
    public QnElement cash;


    public enum ObjectiveIcon
    {
        DIALOG,
        TIMED,
        INVESTIGATION,
        PUZZLE,
        STAR
    }

    public QnElement star;

    /// <summary>
    /// The objective last passed to SetObjective; CompleteObjective and the timer methods throw a
    /// NullReferenceException if none has been set.
    /// </summary>
    private Objective _objective;

    public QnObjective() { }

    //Called by HUD when popup-objective opened (ex. through blinking shield or through complete button)
    public void SetObjective(Objective ob, Sprite thumbnail)
    {
        _objective = null;
        _objective = ob;
        // The title is a localization key built from the objective name passed through
        // QnUtil.ConvertLowerCase.
        title._textMeshProUgui.text = game.GetLocalText("objective_" + QnUtil.ConvertLowerCase(_objective.name));
        clue._image.sprite = thumbnail;

        // Hiding the timed-only widgets on each call stops state from a previously shown objective
        // carrying over.
        energy.Hide(0f, true);
        timer.Hide(0f, true);
        cash.Hide(0f, true);
        type.Show();

        // Objective is a class, so the rewritten starCount lands on the caller's object as well as
        // _objective.
        ChangeStarValue(ref _objective);

        //Calculation and Sprite and button text settings
        if (_objective.type == Objective.ObjectiveType.CLUE)
        {
            buttonText._textMeshProUgui.text = game.GetLocalText("investigate");
            type._image.sprite = TPlainSingleton<QnHudController>.Instance.GetObjectiveIcon(ObjectiveIcon.INVESTIGATION);
        }
        else if (_objective.type == Objective.ObjectiveType.PUZZLE)
        {
            buttonText._textMeshProUgui.text = game.GetLocalText("solve");
            type._image.sprite = TPlainSingleton<QnHudController>.Instance.GetObjectiveIcon(ObjectiveIcon.PUZZLE);
        }
        else if (_objective.type == Objective.ObjectiveType.DIALOGUE)
        {
            buttonText._textMeshProUgui.text = game.GetLocalText("solve");
            type._image.sprite = TPlainSingleton<QnHudController>.Instance.GetObjectiveIcon(ObjectiveIcon.DIALOG);
        }
        else if (_objective.type == Objective.ObjectiveType.TIMED)
        {
            buttonText._textMeshProUgui.text = game.GetLocalText("complete");
            type._image.sprite = TPlainSingleton<QnHudController>.Instance.GetObjectiveIcon(ObjectiveIcon.TIMED);
        }
        else if (_objective.type == Objective.ObjectiveType.LAST_CHAPTER)
        {
            // Last-chapter objectives replace the thumbnail passed in with the HUD's
            // latest-chapter image and hide the type icon.
            clue._image.sprite = TPlainSingleton<QnHudController>.Instance._latestChapterThumbnail;
            buttonText._textMeshProUgui.text = game.GetLocalText("go");
            type.Hide(0f, true);
        }
		else if(_objective.type == Objective.ObjectiveType.STAR_EXCHANGE_ENERGY)
		{
			
		}
		else if(_objective.type == Objective.ObjectiveType.STAR_EXCHANGE_CASH)
		{
			
		}
		else if(_objective.type == Objective.ObjectiveType.PHOTO_PUZZLE)
		{
			// This runs after ChangeStarValue, so photo puzzles need 3 pieces whatever their name
			// maps to.
			_objective.starCount = 3;
			type._image.sprite = TPlainSingleton<QnHudController>.Instance.GetObjectiveIcon(ObjectiveIcon.PUZZLE);
			clue._image.sprite = TPlainSingleton<QnHudController>.Instance._photoPiece;
			buttonText._textMeshProUgui.text = game.GetLocalText("go");
		}
        else
        {
            // Every named ObjectiveType has its own branch above, so this branch is reached only
            // by a value outside the enum.
            buttonText._textMeshProUgui.text = game.GetLocalText("solve");
            type._image.sprite = TPlainSingleton<QnHudController>.Instance.GetObjectiveIcon(ObjectiveIcon.STAR);
        }


        //Set Star Count Value
        if (_objective.starCount > 0)
        {
            // Once LastChapter exceeds 1, timed objectives cost nothing: starCount is forced to 0,
            // which matches CompleteObjective skipping the star check there, and the method
            // returns early.
            if (_objective.type == Objective.ObjectiveType.TIMED && TGlobalSingleton<QnGlobals>.Instance.LastChapter > 1)
            {
                star.Hide(0f, true);
                starCount.Hide(0f, true);
                _objective.starCount = 0;
				return;
            }
            else
            {


                starCount.Show();
				if(_objective.type == Objective.ObjectiveType.PHOTO_PUZZLE)
				{
					star.Hide(0f,true);
					// Photo puzzles show progress as pieces held over pieces needed, for example
					// 1/3, instead of a star.
					starCount._textMeshProUgui.text = hud.PhotoPiece + "/" + _objective.starCount.ToString();
				}
				else
				{
					star.Show();
					starCount._textMeshProUgui.text = _objective.starCount.ToString();
				}
            }
        }
        else
        {
            // Objectives with zero cost, such as "investigate house", show no cost at all.
            star.Hide(0f, true);
            starCount.Hide(0f, true);
        }


        //Reset Investigate objective icon if coming back from a photo location
        if (_objective.type == Objective.ObjectiveType.CLUE && type._image.sprite != TPlainSingleton<QnHudController>.Instance.GetObjectiveIcon(ObjectiveIcon.INVESTIGATION))
        {
            type._image.sprite = TPlainSingleton<QnHudController>.Instance.GetObjectiveIcon(ObjectiveIcon.INVESTIGATION);
        }
    }

    /// <summary>
    /// Handles the popup button for the objective stored by SetObjective. Each branch compares the
    /// HUD's current Stars, or PhotoPiece for photo puzzles, against the starCount that
    /// SetObjective assigned. It then either proceeds through QnGlobals or the HUD, or shows the
    /// out-of-stars or out-of-photos message.
    /// </summary>
    public void CompleteObjective()
    {
        if (_objective.type == Objective.ObjectiveType.CLUE)
        {
            if (TPlainSingleton<QnHudController>.Instance.Stars >= _objective.starCount)
            {
                // This branch does not call QnGlobals.CompleteObjective; it selects the target
                // location by name and enters it.
                TGlobalSingleton<QnGlobals>.Instance.selectedLocation = TGlobalSingleton<QnGlobals>.Instance.GetLocationByName(_objective.location);
                TPlainSingleton<QnHudController>.Instance.EnterLocation(true);
            }
            else
            {
                TPlainSingleton<QnHudController>.Instance.ShowOutOfStars();
            }
        }
        else if (_objective.type == Objective.ObjectiveType.TIMED)
        {
            // Past the first chapter the star check is skipped, consistent with SetObjective
            // zeroing the cost.
            if (TGlobalSingleton<QnGlobals>.Instance.LastChapter > 1)
            {
                TGlobalSingleton<QnGlobals>.Instance.CompleteObjective(_objective.name, this);
            }
            else if (TPlainSingleton<QnHudController>.Instance.Stars >= _objective.starCount)
            {
                TGlobalSingleton<QnGlobals>.Instance.CompleteObjective(_objective.name, this);
            }
            else
            {
                TPlainSingleton<QnHudController>.Instance.ShowOutOfStars();
            }
        }
        else if (_objective.type == Objective.ObjectiveType.LAST_CHAPTER)
        {
            if (TPlainSingleton<QnHudController>.Instance.Stars >= _objective.starCount)
            {
                // The objective is marked complete before the HUD moves to the last chapter.
                TGlobalSingleton<QnGlobals>.Instance.CompleteObjective(_objective.name, this);
                TPlainSingleton<QnHudController>.Instance.GoToLastChapter();
            }
            else
            {
                TPlainSingleton<QnHudController>.Instance.ShowOutOfStars();
            }
        }
		else if(_objective.type == Objective.ObjectiveType.STAR_EXCHANGE_ENERGY)
		{
			
		}
		else if(_objective.type == Objective.ObjectiveType.STAR_EXCHANGE_CASH)
		{
			
		}
		else if(_objective.type == Objective.ObjectiveType.PHOTO_PUZZLE)
		{
			// The comparison uses the 3 that SetObjective assigns to photo puzzles.
			if(TPlainSingleton<QnHudController>.Instance.PhotoPiece >= _objective.starCount)
			{
				// With enough pieces, this opens the tangram minigame scene directly.
				game.SwitchScene("00_00_mg_tangram");
			}
			else
			{
				hud.ShowOutOfPhotos();
			}
		}
		else
        {
            if (TPlainSingleton<QnHudController>.Instance.Stars >= _objective.starCount)
            {
                TGlobalSingleton<QnGlobals>.Instance.CompleteObjective(_objective.name, this);
            }
            else
            {
                TPlainSingleton<QnHudController>.Instance.ShowOutOfStars();
            }
        }
    }

    //This function is used to change cost of each objective in the game
    private void ChangeStarValue(ref Objective ob)
    {
        // Matching uses the full lowercased name, and ob.name must not be null. Every objective
        // costs 1 star unless its name matches one in the list below, which replaces that default;
        // "Chief2" ends at 3 and "Investigate House" at 0.
        string name = ob.name.ToLower();

        if (name == "investigate house")
        {
            ob.starCount = 0;
        }
        else
        {
            ob.starCount = 1;
        }


        if (name == "ch9 policeman1")
        {
            ob.starCount = 0;
        }

        if (name == "mayor conclusion")
        {
            ob.starCount = 2;
        }


        if (name == "chiefyacht")
        {
            ob.starCount = 2;
        }


        if (name == "ch3 mayor")
        {
            ob.starCount = 2;
        }

        if (name == "chief2")
        {
            ob.starCount = 3;
        }


        if (name == "square")
        {
            ob.starCount = 2;
        }


        if (name == "chief")
        {
            ob.starCount = 2;
        }


        if (name == "visit mayor")
        {
            ob.starCount = 0;
        }

        if (name == "arrest reporter")
        {
            ob.starCount = 3;
        }


        if (name == "ch6 white conclusion")
        {
            ob.starCount = 3;
        }


        if (name == "ch6 chief1")
        {
            ob.starCount = 2;
        }


        if (name == "ch7 brother2")
        {
            ob.starCount = 2;
        }


        if (name == "ch7 chief2")
        {
            ob.starCount = 2;
        }


        if (name == "ch7 chief1")
        {
            ob.starCount = 2;
        }


        if (name == "ch7 white2")
        {
            ob.starCount = 2;
        }


        if (name == "ch10 interrogate")
        {
            ob.starCount = 3;
        }


    }

    //Starts the countdown when the objective is in "timed" mode
    void StartTimer()
    {
        cash.Show();
        _objective.currentState = Objective.ObjectiveState.ON_TIMER;
        // Cancelling first stops a repeated call from stacking a second once-per-second
        // UpdateTimer schedule.
        CancelInvoke("UpdateTimer");
        // The first tick runs almost immediately, so the countdown drops by one second as soon as
        // the timer starts.
        InvokeRepeating("UpdateTimer", 0.001f, 1f);
        buttonText._textMeshProUgui.text = _objective.cashCost.ToString();
        // The local notification uses id 3, the same id OnTimerComplete cancels, and receives
        // currentTime as its first argument.
        UTNotifications.Manager.Instance.ScheduleNotification(_objective.currentTime, TGlobalSingleton<QnGame>.Instance.GetLocalText("notification_title"), TGlobalSingleton<QnGame>.Instance.GetLocalText("notification_text_objective"), 3);
    }

    //Completing the timer
    void OnTimerComplete()
    {
        // Clears the pending notification because the countdown it announced has ended.
        UTNotifications.Manager.Instance.CancelNotification(3);
        cash.Hide(0f, true);
        buttonText._textMeshProUgui.text = game.GetLocalText("complete");
        _objective.currentState = Objective.ObjectiveState.TIMER_FINISHED;
        //disable timer 
        timer.Hide(0f, true);
        //stop calling timer updates
        CancelInvoke("UpdateTimer");
    }

    //Updates timer every second
    void UpdateTimer()
    {
        // currentTime counts down to 0; the tick after it reaches 0 runs OnTimerComplete, which
        // stops the repeats.
        if (_objective.currentTime > 0)
        {
            _objective.currentTime--;
            timer._textMeshProUgui.text = QnUtil.SecondsToTimeString(_objective.currentTime);
            // The price falls in proportion to the time left and reaches 1 when currentTime hits
            // 0. With cashCost 50, time 600 and 300 seconds left, the price is 50*300/600+1 = 26.
            // Multiplying before dividing stops integer division from truncating the ratio to 0,
            // and time must be nonzero.
            _objective.currentCashCost = (_objective.cashCost * _objective.currentTime) / _objective.time + 1;
            buttonText._textMeshProUgui.text = _objective.currentCashCost.ToString();
        }
        else
        {
            OnTimerComplete();
        }
    }
}
