/*
 * Controls a hint button's glow and a timed cooldown. StartHintCooldown runs a coroutine that
 * fills the hint image from 0 to 1 over 25 seconds. Pausing freezes both the fill and the elapsed
 * time. When the cooldown finishes or is stopped, the cooldown flag clears and Enable is called.
 * While cooling down, pointer enter hides the glow and WobbleHint does nothing. Otherwise the glow
 * fades in, and a wobble schedules a glow fade-out one second later, which PointerUp cancels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class QnHint : QnEvent
{
    //The glow around the hint button (used for pointer enter/exit and hint cooldown)
    public QnElement _hintGlow;

    //The hint button image (used for cooldown)
    public QnElement _hintImage;

    //Cooldown of the hint
    bool _cooldown;
    //Cooldown pausing
    bool _paused;
    Coroutine cooldownRoutine;

    public override void PointerUp( PointerEventData e )
    {
        CancelInvoke( "FadeOutGlow" );
    }

    public override void PointerEnter()
    {
        if ( _cooldown )
        {
            _hintGlow.Hide( 0f, true );
        }
        else
        {
            _hintGlow.FadeIn( 0.3f, 1f, -1f );
        }
    }

    public void SetStartHintValues()
    {
        StartHintCooldown();
    }

    public void StartHintCooldown()
    {
        // A running cooldown is stopped first, so a restart does not leave two coroutines writing
        // the same fill.
        if ( cooldownRoutine != null )
        {
            StopHintCooldown();
        }

        _cooldown = true;
        cooldownRoutine = StartCoroutine( CooldownRoutine( 25 ) );
    }

    public void PauseHintCooldown()
    {
        _paused = true;
    }

    public void ResumeHintCooldown()
    {
        _paused = false;
    }

    public void StopHintCooldown()
    {
        if ( cooldownRoutine != null )
        {
            StopCoroutine( cooldownRoutine );
        }

        _paused = _cooldown = false;

        Enable();
    }

    IEnumerator CooldownRoutine( float time )
    {
        float start = 0f;
        float end = 1f;

        float cropValue = start;

        for ( float t = 0f; t <= time; t += Time.deltaTime )
        {
            if ( _paused == false )
            {
                // The fill is written before the lerp, so each frame shows the value computed on
                // the previous frame. For example, at t = 12.5 of 25 the value 0.5 is computed and
                // then displayed on the next frame.
                _hintImage._image.fillAmount = cropValue;
                cropValue = Mathf.Lerp( start, end, t / time );
            }
            else
            {
                // Subtracting deltaTime cancels the loop's increment, so paused frames do not
                // count toward the 25 seconds.
                t -= Time.deltaTime;
            }
            yield return new WaitForEndOfFrame();
        }

        OnCooldownFinished();

        yield return null;

    }

    public void WobbleHint()
    {
        //Don't do anything if on cooldown
        if ( _cooldown ) return;

        _hintGlow.FadeIn( 0.3f, 1f, -1f );
        _element.Wobble( 1f, 7, 3 );
        Invoke( "FadeOutGlow", 1 );
    }

    void FadeOutGlow()
    {
        if ( _hintGlow.gameObject.activeInHierarchy )
        {
            _hintGlow.FadeOut( 0.3f, 0f, -1f, true );
        }
        else
        {
            _hintGlow.Hide( 0f, true );
        }
    }

    public bool IsOnCooldown()
    {
        return _cooldown;
    }

    void OnCooldownFinished()
    {
        _hintImage._image.fillAmount = 1;
        _paused = _cooldown = false;

        Enable();
    }
}
