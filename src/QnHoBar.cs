/*
 * Drives a countdown bar by writing the shader float "_FillX" on the Image's material, moving it
 * from 1 down to 0 over QnGame.COMBO_TIME. StartCountdown initializes, stops any running countdown
 * and starts a new one. Pause and resume freeze the timer through a shared flag. At the end, the
 * bar is set to 0 and the HUD controller hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class QnHoBar : QnBehaviour
{
    private int CROP_X_ID;
    private Material _material;

    private Coroutine _cropRoutine;
    private bool _initialized;
    private bool _paused;

    private float cropValue = 1;
     
    void Awake()
    {
        Init();       
    }

    void Init()
    {
        if( _initialized == false )
        {
            CROP_X_ID = Shader.PropertyToID( "_FillX" );
            _material = GetComponent<Image>().material;
            _material.SetFloat( CROP_X_ID, cropValue );
        }
    }

    public void StartCountdown()
    {
        Init();
        StopCountdown();
        _cropRoutine = StartCoroutine( Countdown( QnGame.COMBO_TIME ) );
    }

    public void StopCountdown()
    {
        if ( _cropRoutine != null )
        {
            StopCoroutine( _cropRoutine );
            _cropRoutine = null;
        }
    }

    public void PauseCountdown()
    {
        _paused = true;
    }

    public void ResumeCountdown()
    {
        _paused = false;
    }

    public bool IsHoPaused()
    {
        return _paused;
    }

    IEnumerator Countdown( float time )
    {
        float start = 1;
        float end = 0;

        cropValue = start;
        _material.SetFloat( CROP_X_ID, start );

        for ( float t = 0f; t <= time; t += Time.deltaTime )
        {
            if ( _paused == false )
            {
                _material.SetFloat( CROP_X_ID, cropValue );
                cropValue = Mathf.Lerp( start, end, t / time );
            }
            else
            {
                // Undoing the loop's increment keeps paused frames out of the elapsed time, so the
                // countdown resumes where it stopped.
                t -= Time.deltaTime;
            }

            yield return new WaitForEndOfFrame();
        }

        // The loop can exit while the last written value is still slightly above 0, so the end
        // value is written explicitly.
        _material.SetFloat( CROP_X_ID, end );

        TPlainSingleton<QnHudController>.Instance.HideHoBar();

        yield return null;
    }
}
