using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

/// <summary>
/// Results screen for a finished scene: sets the star fills, the score breakdown, the rewards, and
/// a "solve" or "back" button, then plays delayed animations.
/// </summary>
public class QnHoScoreInfo : QnBehaviour
{
    public TextMeshProUGUI nextStarScore;
    public TextMeshProUGUI hoName;
    public TextMeshProUGUI scoreValue;
    public TextMeshProUGUI energyCost;
    public TextMeshProUGUI baseScore;
    public TextMeshProUGUI accuracyScore;
    public TextMeshProUGUI timeScore;
    public QnElement continueButtonText;
    public QnElement continueButton;
    public QnElement continueButtonGreen;
    public QnElement hoCompleted;
    public QnElement finalText;
    public QnElement middleSection;
    public QnElement rewardImg1;
    public QnElement rewardTxt1;
    public QnElement rewardImg2;
    public QnElement rewardTxt2;
    public Image scoreFill;               //Used in the score spend or gain animation
    public QnElement highscoreElements;   //Highscore elements to display
    public QnElement[] star;              //The star (determined by difficulty)
    public QnElement puff;                //Star puff parent used to pay visuals

    QnElement _prevFillStar;  //Star to fill before the final star if 1 previous star was earned
    QnElement _fillStar;     //The star to fill in the sequence
    bool _twoStarsFill;      //If we need to fill two stars
    Coroutine _fillRoutine;   //The routine for filling a stat

    float _fillAmount = -1; //the end fill of the star as a percentage between 0 and 1

    float _lastFill = -1;

    /// <summary>
    /// CLAIMED means no reward and clears the slot; any other type indexes QnReward._rewards, so
    /// the enum value must be a valid array index.
    /// </summary>
    public void SetReward(QnDailyReward.RewardType type1 = QnDailyReward.RewardType.CLAIMED, int count1 = -1, QnDailyReward.RewardType type2 = QnDailyReward.RewardType.CLAIMED, int count2 = -1)
    {
        if ( type1 == QnDailyReward.RewardType.CLAIMED )
        {
            rewardImg1._image.sprite = null;
        }
        else
        {
            rewardImg1._image.sprite = TGlobalSingleton<QnReward>.Instance._rewards[ ( int ) type1 ];
            QnUtil.SetImageSpriteSize( ref rewardImg1._image,3000 );
        }

        if ( type2 == QnDailyReward.RewardType.CLAIMED )
        {
            rewardImg2._image.sprite = null;
        }
        else
        {
            rewardImg2._image.sprite = TGlobalSingleton<QnReward>.Instance._rewards[ ( int ) type2 ];
            QnUtil.SetImageSpriteSize( ref rewardImg2._image, 3000 );
        }
    }

    public void ClearRewards()
    {
        rewardImg1._image.sprite = null;
        rewardImg2._image.sprite = null;
    }
    /// <summary>
    /// Sets the values in the success screen
    /// </summary>
    /// <param name="name">The name of the HO to be displayed</param>
    /// <param name="stars">The animation star count to be displayed</param>
    /// <param name="score">The score to be displayed and animated in the score bar</param>
    /// <param name="energy">The amount of energy to be displayed if the player wants to retry</param>
    /// <param name="highscore">If the score equals the highscore, there is an effect to signify a highscore</param>
    /// <param name="locscore">The users localstore score for animation purposes</param>
    /// <param name="basescore">The base score to be displayed on the break down</param>
    /// <param name="accuracyscore">The accuracy score to be displayed on the break down</param>
    /// <param name="timescore">The time score to be displayed on the break down</param>
    /// <param name="prevstars">The last stars the player had. Used to see if we should visualize a new star, or fill a an already acquired star.</param>
    public void SetValues(string name, int stars, int score, int energy, int highscore, int locscore, int basescore, int accuracyscore, int timescore, int prevstars, Objective ob )
    {
        // Next-star score measured from before this run (locscore minus score) at the previous
        // star count; it gives the fill the animation starts from.
        int locStarScore = TGlobalSingleton<QnGlobals>.Instance.GetNextStarScore( locscore - score, prevstars );
        int starScore = TGlobalSingleton<QnGlobals>.Instance.GetNextStarScore( locscore, stars ); //score to get next star
       
        // Five is the top star count; the completed badge animates only when the fifth star was
        // earned in this run.
        if ( stars == QnGame.MAX_STARS )
        {
            if ( stars > prevstars )
            {
                hoCompleted.Hide( 0f, true );
                Invoke("CompletedAnim", 0.5f);
            }
            else
            {
                hoCompleted.Show( 1f );
            }
        }
        else
        {
            hoCompleted.Hide( 0f, true );
        }

        // A new star below five needs two fills: the previous star is finished first, then the new
        // star is filled.
        if ( stars > prevstars && stars < QnGame.MAX_STARS) // if we got a new star 
        {
            _twoStarsFill = true;
            // Example: 300 still needed against a level of 1000 gives a starting fill of 1 − 0.3 =
            // 0.7.
            _lastFill = 1f - Mathf.Clamp01((float) locStarScore / TGlobalSingleton<QnGame>.Instance._hoStarLevels[prevstars]);
        }
        else if ( stars == QnGame.MAX_STARS )
        {
            _twoStarsFill = false;
            // With five stars, index stars − 1 keeps the read inside the five star levels.
            _lastFill = 1f - Mathf.Clamp01((float) locStarScore / TGlobalSingleton<QnGame>.Instance._hoStarLevels[stars-1]);
        }
        else
        {
            _twoStarsFill = false;
            _lastFill = 1f - Mathf.Clamp01((float) locStarScore / TGlobalSingleton<QnGame>.Instance._hoStarLevels[stars]);
        }

        // Store visualization fill amount for star animation
        _fillAmount = 1;

        //Set the next star score level

        if ( starScore == 0 ) // if we got all 5 stars
        {
            nextStarScore.text = game.GetLocalText("got_all_stars");
            scoreFill.fillAmount = _fillAmount; // fill amount immediately becomes 1 if we got all 5 stars
        }
        else
        {
            nextStarScore.text = QnUtil.FormatNumber( starScore ); // set the remaining amount toward next star if there are any to go 
            // The end fill uses the same rule: the fraction of the current star level already
            // covered.
            _fillAmount = 1f - Mathf.Clamp01((float) starScore / TGlobalSingleton<QnGame>.Instance._hoStarLevels[stars]); 
                       
        }

        //Set values
        hoName.text = name;
        scoreValue.text = QnUtil.FormatNumber( score );
        energyCost.text = energy.ToString();

        // Set the highscore
        if ( score == highscore )
        {
            highscoreElements.Show(1f);
            finalText.Hide(0, true);
        }
        else
        {
            highscoreElements.Hide( 0f, true );
            finalText.Show( 1f );
        }

        // Reset star stuffs; with all five stars the last star is the one to fill
        _prevFillStar = null;
        _fillStar = star[ star.Length - 1 ];

        // Set the appropriate star count
        for ( int i = 0; i < star.Length; i++ )
        {
            star[ i ].transform.localScale = new Vector3( 0.6f, 0.6f, 1f );

            // Stars up to and including index stars are shown; the star at index stars is the
            // partial one to fill, and the ones before it are full.
            if( i <= stars )
            {
                star[ i ].Show( 1f );

                if ( i == stars )
                {
                    _fillStar = star[ i ];

                    if ( _twoStarsFill )
                    {
                        // _twoStarsFill needs stars > prevstars, so stars is at least 1 and i − 1
                        // is never negative.
                        _prevFillStar = star[ i - 1 ];
                    }
                }
                else
                {
                    star[ i ]._image.fillAmount = 1;
                }
            }
            else
            {
                star[ i ].Hide( 0f, true );
            }
        }

        // If we got to this screen without a star fill, then we fix the prev fill star to the single fillstar
        if ( !_prevFillStar )
        {
            _prevFillStar = _fillStar;
        }

        //Set break down friend
        accuracyScore.text = QnUtil.FormatNumber( accuracyscore );
        baseScore.text = QnUtil.FormatNumber( basescore );
        timeScore.text = QnUtil.FormatNumber( timescore );

        // Set the base fill of the stars
        if ( _twoStarsFill )
        {
            _prevFillStar._image.fillAmount = _lastFill;
            _fillStar._image.fillAmount = 0;
        }
        else if ( _fillStar )
        {
            _fillStar._image.fillAmount = _lastFill;
        }

        // Fill the score bar to its last value
        scoreFill.fillAmount = _lastFill;

        // Green is sticky: once set on the HUD controller it stays true, so later result screens
        // also offer "solve".
        if( TPlainSingleton<QnHudController>.Instance.green || ( ob != null && ( ( ob.type == Objective.ObjectiveType.CLUE && ob.currentState == Objective.ObjectiveState.COMPLETED ) || ( ob.type != Objective.ObjectiveType.TIMED && ob.starCount > 0 && ob.starCount <= hud.Stars && TGlobalSingleton<QnGlobals>.Instance.IsPostObjective( ob ) == false ) ) ) )
        {
            TPlainSingleton<QnHudController>.Instance.green = true;

            continueButtonGreen.Show(1f);
            continueButton.Hide(0f, true);

            continueButtonText._textMeshProUgui.text = game.GetLocalText("solve");
        }
        else
        {
            continueButtonGreen.Hide( 0f, true );
            continueButton.Show( 1f );

            continueButtonText._textMeshProUgui.text = game.GetLocalText("back");
        }

        middleSection.AnimateFx(1, 1f, float.NegativeInfinity, 0f);

        if(_fillStar)
        {
            Invoke("StartStarFill", 0.5f);
        }

        // Only one reward animation runs; the second slot takes priority, and input is blocked for
        // the same 0.8 seconds as the delay.
        if ( rewardImg2._image.sprite != null )
        {
            game.DisableInputFor( 0.8f );
            Invoke("PlayRewardAnim2", 0.8f);
        }
        else if ( rewardImg1._image.sprite != null )
        {
            game.DisableInputFor( 0.8f );
            Invoke("PlayRewardAnim", 0.8f);
        }
    }

    void PlayRewardAnim()
    {
        middleSection.Animate(2, 1f, float.NegativeInfinity, 0f);
    }

    void PlayRewardAnim2()
    {
        middleSection.Animate(3, 1f, float.NegativeInfinity, 0f);
    }

    void CompletedAnim()
    {
        hoCompleted.Show( 1f );
        hoCompleted.AnimateFx( 1, 1f, float.NegativeInfinity, 0f );
    }

    void StartStarFill()
    {
        _fillRoutine = StartCoroutine( StarFillRoutine( 1f ) );
    }

    void StarPuff()
    {
        puff._particleSystem.Emit( 25 );
    }

    /// <summary>
    /// speed scales seconds per unit of fill; with 1, filling from 0.7 to 1 takes 0.3 seconds.
    /// </summary>
    IEnumerator StarFillRoutine( float speed )
    {
        float from = _lastFill;
        float to = _fillAmount;

        if ( _twoStarsFill )
        {
            // First we fill to the max
            float time = ( 1 - from ) * speed;

            // If from is already 1 the time is 0, the loop runs once with t/time as NaN, and the
            // exact values set right after cover it.
            for ( float t = 0; t <= time; t += Time.deltaTime )
            {
                float value = Mathf.Lerp( from, 1, t / time );
                scoreFill.fillAmount = value;
                _prevFillStar._image.fillAmount = value;

                yield return new WaitForEndOfFrame();
            }

            _prevFillStar._image.fillAmount = 1;
            scoreFill.fillAmount = 1;

            audioSystem.PlayEffect( "star_shimmer_pop", false, 0.1f, 1f, 1f );

            // Set the puff position and schedule her
            puff.transform.position = _prevFillStar.transform.position;

            Invoke( "StarPuff", 0.15f );

            _prevFillStar.AnimateScale( 0.15f, 1, true );

            // now the scale the star, and fill to the new value
            from = 0;
            yield return new WaitForEndOfFrame();

        }

        // Then we fill to the last cached value
        float time2 = ( to - from ) * speed;

        for ( float t = 0; t <= time2; t += Time.deltaTime )
        {
            float value = Mathf.Lerp( from, to, t / time2 );
            scoreFill.fillAmount = value;
            _fillStar._image.fillAmount = value;

            yield return new WaitForEndOfFrame();
        }

        scoreFill.fillAmount = to;
        _fillStar._image.fillAmount = to;

        // The puff plays only when the final star ends completely full.
        if( to >= 1 )
        {
            puff.transform.position = _fillStar.transform.position;

            Invoke( "StarPuff", 0.15f );

            _fillStar.AnimateScale( 0.15f, 1, true );
        }

        yield return null;
    }

    /// <summary>
    /// Cancels pending delayed animations and the fill routine so nothing keeps running into the
    /// next scene after exit.
    /// </summary>
    public void OnHoExit()
    {
        CancelInvoke( "StartStarFill" );
        CancelInvoke( "CompletedAnim" );
        CancelInvoke( "PlayRewardAnim" );
        CancelInvoke( "PlayRewardAnim2" );
        CancelInvoke( "StarPuff" );

        if ( _fillRoutine != null )
        {
            StopCoroutine( _fillRoutine );
        }
    }
}
