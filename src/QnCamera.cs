/*
 * Shakes and zooms the camera. CameraShake finds an ancestor named "CAMERA_SHAKE". When there is
 * none, it creates one and puts the root of the camera's hierarchy under it, then sets a timer.
 * FixedUpdate counts that timer down and jitters the parent's local position each step, weakening
 * the jitter inside the fade-out window. When time runs out it tweens the parent back, detaches
 * the parent's children and destroys it. CameraZoom lerps the orthographic size in a coroutine
 * while game input is disabled for the same span, then runs the optional callback once.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using System;
   
public class QnCamera : MonoBehaviour
{
    float _originalShakeStrength = 0.1f;
    float _shakeStrength = 0.1f;
    GameObject _shakeParent;
    float _shakeTime;
    float _fadeoutTime;
    Vector3 _originalParentPosition = Vector3.zero;
    bool _stoppingShake;

    int _quadrant_phase;
    Vector3 _tempV;
    Tweener tweener;

    //Camera Zoom
    float _zoomValue;
    float _zoomTime;
    Action _zoomCallback;

    public void FixedUpdate()
    {
        // The else branch runs every fixed step while no shake is active, but StopShake only acts
        // once per shake because it checks _stoppingShake and whether _shakeParent still exists.
        if (_shakeTime > 0f && _shakeParent)
        {
            _shakeTime -= Time.deltaTime;
            if (_shakeTime > 0f)
            {
                FadeOutShake();
                Shake();
            }
            else
            {
                _shakeTime = 0f;
                _fadeoutTime = 0f;
                StopShake();
            }

        }
        else
        {
            _shakeTime = 0f;
            _fadeoutTime = 0f;
            StopShake();
        }
    }

    void FadeOutShake()
    {
        // Strength stays at its original value until the remaining time reaches _fadeoutTime, then
        // falls linearly; with strength 0.1 and fade 0.5, 0.25 s left gives 0.05. A zero fade time
        // always returns here, since this is only called while time remains, so the division never
        // sees zero.
        if (_shakeTime > _fadeoutTime) return;
        float v = _shakeTime / _fadeoutTime;
        _shakeStrength = _originalShakeStrength * v;

    }
    #region CameraZoom
    public void CameraZoom(float value, float time, Action callback = null)
    {
        _zoomTime = time;
        _zoomValue = value;
        _zoomCallback = callback;
        // Input stays blocked for exactly the zoom duration.
        TGlobalSingleton<QnGame>.Instance.DisableInputFor(time);
        StartCoroutine("Zoom");
    }

    IEnumerator Zoom()
    {
        float startSize = transform.GetComponent<Camera>().orthographicSize;
        float endSize = _zoomValue;
        // The loop variable advances by frame time, so the duration is in seconds; the last lerp
        // fraction is below 1, so the size is snapped to the target after the loop.
        for (float i = 0; i < _zoomTime; i += Time.deltaTime)
        {
            transform.GetComponent<Camera>().orthographicSize = Mathf.Lerp(startSize, endSize, i / _zoomTime);
            yield return new WaitForEndOfFrame();
        }
        transform.GetComponent<Camera>().orthographicSize = endSize;
        // Clearing the callback after it runs makes it fire once per zoom.
        if (_zoomCallback != null)
        {
            _zoomCallback();
            _zoomCallback = null;
        }
        yield return null;
    }
    #endregion
    void Shake()
    {
        float valueX = UnityEngine.Random.value;
        float valueY = UnityEngine.Random.value;

        // The phase runs 1, 2, 3 and then wraps to 0 on the fourth call with both signs positive,
        // so successive offsets visit all four quadrants; random values are 0 to 1, so each axis
        // moves at most _shakeStrength.
        _quadrant_phase++;

        if (_quadrant_phase == 1)
        {
            valueX *= -1f;
        }
        else if (_quadrant_phase == 2)
        {
            valueY *= -1f;
        }
        else if (_quadrant_phase == 3)
        {
            valueX *= -1f;
            valueY *= -1f;
        }
        else
        {
            _quadrant_phase = 0;
        }

        _tempV.x = valueX;
        _tempV.y = valueY;
        _tempV *= _shakeStrength;

        // The position is rebuilt from the stored base each step rather than accumulated, so the
        // jitter does not drift.
        _shakeParent.transform.localPosition = _originalParentPosition + _tempV;
    }

    void StopShake()
    {
        if (_shakeParent && !_stoppingShake)
        {
            _stoppingShake = true;
            // Moves the parent back to its base position over 0.15 s, then OnShakeStop removes it.
            tweener = _shakeParent.transform.DOMove(_originalParentPosition, 0.15f);
            tweener.OnComplete(OnShakeStop);
        }
    }

    void OnShakeStop()
    {
        if (_shakeParent)
        {
            // Children are detached first so the camera and its hierarchy survive the parent's
            // destruction.
            _shakeParent.transform.DetachChildren();
            Destroy(_shakeParent);
        }
    }

    public void CameraShake(float time, float strength, float fadeoutTime)
    {
        // The strength is scaled by a tenth; strength 1 gives at most 0.1 units of offset per
        // axis.
        _shakeStrength = _originalShakeStrength = strength / 10f;
        _fadeoutTime = fadeoutTime;
        _stoppingShake = false;
        _quadrant_phase = 0;

        // This kills every running tween, not only this camera's, including a stop tween left from
        // an earlier shake.
        DOTween.Clear(true);

        Transform tr = gameObject.transform;
        _shakeParent = null;
        // Walks up from the camera looking for an existing shake parent; if none is found, tr ends
        // at the hierarchy root.
        while (tr.parent)
        {
            tr = tr.parent;
            if (tr.gameObject.name == "CAMERA_SHAKE")
            {
                _shakeParent = tr.gameObject;
                break;
            }
        }

        if (_shakeParent == null)
        {
            _shakeParent = new GameObject("CAMERA_SHAKE");

        }
        tr.SetParent(_shakeParent.transform);
        // The timer is set last, so shaking begins on the next FixedUpdate.
        _shakeTime = time;
    }

}
