/*
 * Runs a photo puzzle: the player drags photo pieces onto matching target slots. OnOpen picks the
 * photo and piece count from pendingAction or chapter progress, then SetupGame loads the photo
 * prefab from an asset bundle, copies its sprites and positions onto pieces and targets, and hides
 * the source. TangramPhoto reports trigger contacts by message, which sets _collidedTarget.
 * OnPhotoPointerUp snaps the piece, counts it, and ends the game after END_DELAY once the count
 * reaches photoPieces.
 */
using UnityEngine;
using System.Collections;

// Scene: mg_tangram
public class SceneMgTangram : TSceneCode
{
    public QnElement[] pieces;
    public QnElement[] targets;

    [Header("SceneMgTangram Properties")]
    public int photoPieces = 6;

    public string photo = "ch3_loc1_photo";
    private GameObject _collidedTarget;
    /// <summary>
    /// Number of pieces snapped so far; the puzzle ends when it equals photoPieces.
    /// </summary>
    private int _completed;
    private const float END_DELAY = 3.0f;
    private QnElement _currentDrag;

    /// <summary>
    /// Bundle kept until OnDestroy so it can be unloaded there.
    /// </summary>
    private AssetBundle gameTypeBundle;

    private IEnumerator SetupGame()
    {
        // Waits until the bundle callback has stored the bundle before loading the t_<photo>
        // prefab from it.
        yield return this.StartCoroutine(game.assetBundleManager.GetAssetBundle("mg_tangram_" + this.photo, bundle => {
                this.gameTypeBundle = bundle;
            }, 3));
        GameObject gameType = Instantiate(gameTypeBundle.LoadAsset<GameObject>("t_" + this.photo));
        gameType.transform.SetParent(Element("photo_holder").transform);

        for (int a = 0; a < gameType.transform.childCount; a++)
        {
            // Prefab children go into elements so that SetupPhoto can find them by name through
            // Element.
            elements.Add(gameType.transform.GetChild(a).GetComponent<QnElement>());
        }

        SetupPhoto();
        SetupBg();

        for (int j = 0; j < targets.Length; j++)
        {
            // Targets take their sprites from pieces, so this must run after SetupPhoto has filled
            // them; a zero-length fade leaves every target invisible until a piece touches it.
            targets[j]._spriteRenderer.sprite = pieces[j]._spriteRenderer.sprite;
            targets[j].FadeOut(0f, 0f, -1f, false);
        }

        // The photo prefab only supplies sprites and positions, so it is hidden once copied.
        Element("photo_holder").Hide(0f, true);
        hud.FadeFromBlack();
        hud.HideLoading();
    }

    protected override void OnOpen()
    {
        // Keeps the loading screen up until SetupGame calls HideLoading.
        QnGlobals.Instance.keepLoadingShown = true;
        hud.HideHUD();

        if (QnGlobals.Instance.pendingAction != null && QnGlobals.Instance.pendingAction.parameters.Count > 0)
        {
            this.photo = QnGlobals.Instance.pendingAction.parameters[0];
            if (QnGlobals.Instance.pendingAction.parameters.Count > 1)
            {
                // int.Parse throws FormatException on a non-numeric second parameter.
                this.photoPieces = int.Parse(QnGlobals.Instance.pendingAction.parameters[1]);
            }
            else
            {
                this.photoPieces = 6;
            }
        }
        else if (!QnGlobals.Instance.photoPuzzleComplete[ QnGlobals.Instance.CurrentChapter ] && QnGlobals.Instance.IsChapterComplete())
        {
            // A finished chapter whose photo puzzle is not done yet plays photo ch<chapter>, e.g.
            // ch4, with the skip button hidden.
            this.photo = "ch" + QnGlobals.Instance.CurrentChapter;
            Element("skip_button").Hide(0f, true);
            this.photoPieces = 6;
        }
        else
        {
            // Falls back to the inspector values of photo and photoPieces.
            Debug.LogError(_activeSceneName + " is missing required MG parameter! MG will revert to default settings.");
        }

        this.StartCoroutine(this.SetupGame());
    }

    private void SetupPhoto()
    {
        QnElement photoPiece;
        // Piece numbers are 1-based to match names. Example: photoPieces 4 with 6 pieces fills
        // pieces 1 to 4 from <photo>_01 to _04, moves their targets to those x and y while keeping
        // each target's z, and deactivates pieces and targets 5 and 6.
        for (int a = 1; a <= pieces.Length; a++)
        {
            if (a <= this.photoPieces)
            {
                photoPiece = Element(this.photo + "_" + a.ToString("D2"));
                pieces[a - 1]._spriteRenderer.sprite = photoPiece._spriteRenderer.sprite;
                targets[ a - 1]._gameObject.transform.position = new Vector3(photoPiece._gameObject.transform.position.x, photoPiece._gameObject.transform.position.y, targets[a - 1]._gameObject.transform.position.z);
            }
            else
            {
                pieces[a - 1].Deactivate();
                targets[a - 1].Deactivate();
            }
        }
    }

    private void SetupBg()
    {
        // !! PUZZLE DISPLAYS DIFFERENT PHOTOS, MANUALLY SET BACKGROUND TYPE
        if (this.photo == "ch4_loc5_mayor" || this.photo == "ch4_loc2_phonebook" || this.photo == "ch5_loc4_photo")
        { 

            Element("bg").Hide(0f, true);
            Element("bg_phonebook").Show(1f);
        }
        else
        {
            Element("bg").Show(1f);
            Element("bg_phonebook").Hide(0f, true);
        }
    }

    public void OnPhotoPointerDown(int index)
    {
        // Event indices are 1-based; the arrays are 0-based.
        index--;

        _currentDrag = pieces[ index ];

        pieces[index].AnimateScale(0.2f, 1.4f);
        // A held piece is scaled to 1.4 and placed at camera z + 1; pointer up restores scale 1
        // and camera z + 2.
        pieces[index]._gameObject.transform.position = new Vector3(pieces[ index ]._gameObject.transform.position.x, pieces[ index ]._gameObject.transform.position.y, Camera.main.transform.position.z + 1f);
    }

    public void OnPhotoPointerUp(int index)
    {
        index--;

        _currentDrag = null;

        pieces[index].AnimateScale(0.2f, 1f);
        pieces[index]._gameObject.transform.position = new Vector3(pieces[ index ]._gameObject.transform.position.x, pieces[ index ]._gameObject.transform.position.y, Camera.main.transform.position.z + 2f);

        // _collidedTarget is set only by the trigger handlers, so a drop counts only while the
        // piece overlaps a target.
        if (_collidedTarget)
        {
            this.StartCoroutine(SnapPhotoToGrid(index, _collidedTarget.transform.position));
            _collidedTarget.GetComponent<QnElement>().FadeOut(0.15f, 0f, -1f, true);

            pieces[ index ]._event.Complete();

            _completed++;
        }

        // Cleared on every release, so a later drop needs a new trigger enter.
        _collidedTarget = null;

        if (_completed == this.photoPieces)
        {
            
            // The first time the puzzle is solved for a finished chapter, it is marked done and
            // ShowAward runs after the delay; otherwise OnMgEnd is invoked by name.
            if (!QnGlobals.Instance.photoPuzzleComplete[ QnGlobals.Instance.CurrentChapter ] && QnGlobals.Instance.IsChapterComplete())
            {
                QnGlobals.Instance.photoPuzzleComplete[ QnGlobals.Instance.CurrentChapter ] = true;

                int reward = Random.Range(0, 4);
                int awardValue = -1;
                switch (reward)
                {
                    case 0:
                        awardValue = 50;
                        break;

                    case 1:
                        awardValue = 5;
                        break;

                    case 2:
                        awardValue = 3;
                        break;

                    case 3:
                        awardValue = 5;
                        break;
                }

                // Input stays off for the same END_DELAY as the Invoke, so nothing can be dragged
                // during the end effect.
                game.DisableInputFor(END_DELAY);

                Element("ps_holder").Show(1f);
                Invoke("ShowAward", END_DELAY);
            }
            else
            {
                game.DisableInputFor(END_DELAY);

                Element("ps_holder").Show(1f);
                Invoke("OnMgEnd", END_DELAY);
            }
        }
    }

    private void ShowAward() 
    {
        FinishTangram();
    }

    public void FinishTangram()
    {
        hud.ExitToCaseMap();
    }

    private IEnumerator SnapPhotoToGrid(int index, Vector3 pos)
    {
        // Moves 0.1 world units per frame toward the target, then sets the exact position.
        while (pieces[ index ]._gameObject.transform.position.x != pos.x && pieces[ index ]._gameObject.transform.position.y != pos.y)
        {
            pieces[ index ]._gameObject.transform.position = Vector2.MoveTowards(pieces[ index ]._gameObject.transform.position, pos, 0.1f);
            yield return new WaitForEndOfFrame();
        }

        pieces[ index ]._gameObject.transform.position = pos;

        yield return null;
    }

    public void OnPhotoPointerDrag(int index)
    {
        index--;

        // The mouse position is used for dragging; the result is clamped to x in [-5, 5] and y in
        // [-3, 3], and the piece's z is kept.
        Vector2 dragPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        dragPosition.x = Mathf.Clamp(dragPosition.x, -5f, 5f);
        dragPosition.y = Mathf.Clamp(dragPosition.y, -3f, 3f);
        pieces[ index ]._gameObject.transform.position = new Vector3(dragPosition.x, dragPosition.y, pieces[ index ]._gameObject.transform.position.z);
    }

    public void OnPhotoTrigger2DEnter(Collider2D collision)
    {
        _collidedTarget = collision.gameObject;
        // Shows the matched target at 0.4 alpha over 0.15 s as a drop hint; only the last target
        // entered is kept.
        _collidedTarget.GetComponent<QnElement>().FadeIn(0.15f, 0.4f);
    }

    public void OnPhotoTrigger2DExit(Collider2D collision)
    {
        if (_collidedTarget)
        {
            _collidedTarget.GetComponent<QnElement>().FadeOut(0.15f, 0f, -1f, false);
        }

        _collidedTarget = null;
    }

    protected override void OnDestroy()
    {
        // Unload(true) also frees the objects loaded from the bundle.
        if (gameTypeBundle != null)
            gameTypeBundle.Unload(true);

        // Clears sprite references on pieces and targets that still exist.
        for (int a = 0; a < pieces.Length; a++)
        {
            if (pieces[ a ] && pieces[ a ]._spriteRenderer)
            {
                pieces[ a ]._spriteRenderer.sprite = null;
            }
        }

        for (int b = 0; b < targets.Length; b++)
        {
            if (targets[ b ] && targets[ b ]._spriteRenderer)
            {
                targets[ b ]._spriteRenderer.sprite = null;
            }
        }
    }
}
