/*
 * Drives the chapter map menu: a draggable holder of case markers that the player can pan and
 * pinch-zoom, plus one info popup for a tapped case. OnOpen records the holder's start scale and
 * position and the screen corners in world space, then computes drag limits, unlocks reached cases
 * and centres the map on the last chapter. Pinch (run each frame) and the holder's position event
 * keep the popup pinned to the selected case's popupAttacher. _case is shared state: set by
 * OnCasePointerUp, cleared by HidePopup, and required by GoToCase.
 */
using UnityEngine;

public class SceneMainMenu : TSceneCode
{
    public QnAutoDrag holder;
    public QnElement popup;
    public QnElement locationName;
    public QnElement locationNumber;
    public QnElement locationImage;
    public QnElement tracks;

    private Camera _sceneCamera;
    /// <summary>
    /// Half-size of the holder's BoxCollider2D in world units; it changes with scale, so it is
    /// re-read in RecalculateHolderBounds.
    /// </summary>
    private Vector3 _bounds;
    /// <summary>
    /// World position of the bottom-left screen corner at the near clip plane; _coordsr is the
    /// top-right corner.
    /// </summary>
    private Vector3 _coords;
    private Vector3 _coordsr;

    private Vector3 _movedPopupPosition;
    private Vector3 _openedPopupPosition;
    /// <summary>
    /// Case whose popup is open, or null when no popup is shown.
    /// </summary>
    private QnCase _case;

    public int speed2 = 4;
    public float MINSCALE2 = 2f;
    public float MAXSCALE2 = 5f;
    /// <summary>
    /// Holder position and scale captured in OnOpen; the position feeds the drag limits, and the
    /// scale is the running zoom value that Pinch edits.
    /// </summary>
    private Vector3 _holderPosition;
    private Vector3 _holderScale;

    public float minPinchSpeed2 = 5f;
    public float varianceInDistances2 = 5f;
    Vector2 _prevDist = new Vector2(0,0);
    Vector2 _curDist = new Vector2(0,0);
    float _touchDelta = 0f;

    private bool _pinching;

    protected override void OnInit()
    {
        // Hides every child of tracks at once, with no fade.
        for (int j = 0; j < tracks.transform.childCount; j++)
        {
            tracks.transform.GetChild(j).GetComponent<QnElement>().Hide(0f, true);
        }
    }

    protected override void OnOpen()
    {
        if (QnGlobals.Instance.ShowDailyReward)
        {
            hud.ShowDailyReward();
        }
        hud.ShowMainMenuHUD();
        hud.DisableObjectivesInfo();

        // Captured before any pinch, so zoom starts from the authored scale and the limits use the
        // authored position.
        _holderScale = holder.transform.localScale;
        _holderPosition = holder.transform.position;
        _sceneCamera = Camera.main;
        _coords = _sceneCamera.ScreenToWorldPoint(new Vector3(0, 0, _sceneCamera.nearClipPlane));
        _coordsr = _sceneCamera.ScreenToWorldPoint(new Vector3(_sceneCamera.pixelWidth, _sceneCamera.pixelHeight, _sceneCamera.nearClipPlane));
        // Needs _coords and _coordsr from the two lines above, so it must stay after them.
        RecalculateHolderBounds();
        holder.OnUpdatePos += Holder_OnUpdatePos;

        audioSystem.ChangeMusic("music");
        // Unlocking runs before centring; centring runs last, so the clamp inside
        // RecalculateHolderBounds does not apply to the centred position.
        UpdateCases();
        CenterHolderToLastCase();
    }

    /// <summary>
    /// Shifts the holder so the last chapter's case marker lands at world point (-11.64, 7.46).
    /// Example: marker at (-10, 5) with holder at (0, 0) moves the holder by (-1.64, 2.46); z is
    /// kept.
    /// </summary>
    private void CenterHolderToLastCase()
    {
        float toX = -11.64f;
        float toY = 7.46f;
        Vector3 caseBoardPos = Element("case_" + QnGlobals.Instance.LastChapter.ToString("D2")).transform.position;

        holder.transform.position = new Vector3(holder.transform.position.x + (toX - caseBoardPos.x), holder.transform.position.y + (toY - caseBoardPos.y), holder.transform.position.z);
    }

    private void UpdateCases()
    {
        // The first chapter depends on gameNum: 1, 8 or 15, else 0. Every chapter from there to
        // LastChapter inclusive is checked.
        int startingChapter = 0;
        if (QnGlobals.gameNum == "GAME_1")
        {
            startingChapter = 1;
        }
        else if (QnGlobals.gameNum == "GAME_2")
        {
            startingChapter = 8;
        }
        else if (QnGlobals.gameNum == "GAME_3")
        {
            startingChapter = 15;
        }

        for (int chapter = startingChapter; chapter <= QnGlobals.Instance.LastChapter; chapter++)
        {
            // Chapters with no matching case_NN element are skipped.
            if (Element("case_" + chapter.ToString("D2")))
            {
                Debug.Log(Element("case_" + chapter.ToString("D2"))._qnCase.currentState);
                // Only cases still DISABLED are unlocked, so their hatching overlays are hidden
                // just the first time; cases already unlocked are left alone.
                if (Element("case_" + chapter.ToString("D2"))._qnCase.currentState == QnEvent.EventState.DISABLED)
                {
                    Element("case_" + chapter.ToString("D2"))._qnCase.Unlock();

                    if (chapter == 1)
                    {
                        Element("hatching_01").Hide(0f, true);
                    }
                    else if (chapter >= 6 && chapter <= 8)
                    {
                        Element("hatching_02").Hide(0f, true);
                    }
                    else if (chapter == 11)
                    {
                        Element("hatching_05").Hide(0f, true);
                    }
                    else if (chapter == 15)
                    {
                        Element("hatching_05").Hide(0f, true);
                        Element("hatching_03").Hide(0f, true);
                    }
                    else if (chapter == 16)
                    {
                        Element("hatching_03").Hide(0f, true);
                    }
                }
            }
        }
    }

    private void Holder_OnUpdatePos(int index, Vector3 position, float percentX, float percentY)
    {
        // Keeps the open popup on the case's attach point while the holder is dragged, keeping the
        // popup's own z so its depth does not change.
        if (_case)
        {
            _movedPopupPosition = _case.popupAttacher.transform.position;
            _movedPopupPosition.z = popup.transform.position.z;
            popup.transform.position = _movedPopupPosition;
        }
    }

    protected override void OnUpdate()
    {
        Pinch();
    }

    private void Pinch()
    { 
        // Zooms only when exactly two touches are both moving in this frame.
        if (Input.touchCount == 2 && Input.GetTouch(0).phase == TouchPhase.Moved && Input.GetTouch(1).phase == TouchPhase.Moved)
        {
            // The popup closes once, when a pinch begins.
            if (!_pinching)
            {
                _pinching = true;
                HidePopup();
            }

            _curDist = Input.GetTouch(0).position - Input.GetTouch(1).position;
            _prevDist = ((Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition));
            // Change in finger spread since the last frame. Example: fingers 300 px apart now and
            // 200 px before give +100, so scale grows by 0.5, say 1.0 to 1.5, the top of the
            // clamp.
            _touchDelta = _curDist.magnitude - _prevDist.magnitude;

            _holderScale.x += _touchDelta / 200f;
            _holderScale.y += _touchDelta / 200f;

            _holderScale.x = Mathf.Clamp(_holderScale.x, 0.8f, 1.5f);
            _holderScale.y = Mathf.Clamp(_holderScale.x, 0.8f, 1.5f);

            holder.transform.localScale = _holderScale;
            // Scale changes the collider's extents, so the drag limits and the current position
            // are recomputed after every zoom step.
            RecalculateHolderBounds();

            if (_case)
            {
                popup.transform.position = _case.popupAttacher.transform.position;
            }
        }
        else
        {
            if (_pinching)
            {
                _pinching = false;
            }
        }
    }

    /// <summary>
    /// Limits come from the screen corners, the holder's start position and the collider half-size.
    /// The current position is clamped into them at once, so a zoom-out cannot leave the map past
    /// an edge.
    /// </summary>
    private void RecalculateHolderBounds()
    {
        _bounds = holder.GetComponent<BoxCollider2D>().bounds.extents;
        holder.SetBounds(_coordsr.x - _holderPosition.x - _bounds.x, _coords.x + _holderPosition.x + _bounds.x, _coordsr.y - _holderPosition.y - _bounds.y, _coords.y + _holderPosition.y + _bounds.y);
        holder.transform.position = holder.ClampPosition(holder.transform.position);
    }

    public void HidePopup()
    {
        // Restores the star and star count that OnCasePointerUp hid for this case.
        if (_case)
        {
            _case.starCountText.gameObject.SetActive(true);
            _case.star.Show(1.0f);
        }

        popup.Hide(0f, true);
        _case = null;
    }

    /// <summary>
    /// Forwards presses and drags on a case to the holder, so a drag that starts on a marker still
    /// pans the map.
    /// </summary>
    private void OnCasePointerDown()
    {
        holder.PointerDown(null);
    }

    private void OnCasePointerDrag()
    {
        holder.PointerDrag(null);
    }
        
    private void OnHolderPointerTap()
    {
        // A tap that ends a drag does not close the popup.
        if (!holder.IsDragging())
        {
            HidePopup();
        }
    }

    private void OnCasePointerUp(int index)
    {
        // Drag releases are ignored, so only a real tap selects a case.
        if (!holder.IsDragging())
        {
            // index picks both names: 3 gives element case_03 and thumbnail
            // _chapter_thumbnails/ch3 (no zero padding).
            _case = Element("case_" + index.ToString("D2")).GetComponent<QnCase>();
            _openedPopupPosition = _case.popupAttacher.transform.position;
            // Keeps the popup's own z so only x and y follow the case.
            _openedPopupPosition.z = popup.transform.position.z;
            popup.transform.position = _openedPopupPosition;

            locationName._textMeshPro.text = game.GetLocalText("chapter_" + index.ToString("D2"));
            locationImage._spriteRenderer.sprite = Resources.Load<Sprite>("_chapter_thumbnails/ch" + index);
            locationNumber._textMeshPro.text = game.GetLocalText("location") + " " + index;

            // The star and count are hidden while the popup covers them; HidePopup shows them
            // again.
            _case.starCountText.gameObject.SetActive(false);
            _case.star.Hide(0f, true);

            popup.Show(1.0f);
        }
    }

    public void GoToCase()
    {
        // Uses _case, so it works only while a popup is open.
        hud.GoToChapter(_case.caseIndex);
    }
}
