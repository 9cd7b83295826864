/*
 * Runs an ordering puzzle. OnOpen picks a puzzle by the name in the pending action's first
 * parameter, or startWithPuzzle when there is none, and hides every other puzzle. SetupGame then
 * spaces the placeholders in a row and drops the targets into them in random order. A drag lifts
 * one target over the placeholders. On release it swaps with the target in the hovered placeholder
 * when that is close enough, otherwise it returns. After each release the layout is compared with
 * solution, and a match locks the puzzle and ends it.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


public class SceneMgPuzzleOrder : TSceneCode
{
    /// <summary>
    /// One inspector-set puzzle. Placeholders and Targets pair up by index, XDistance is the
    /// horizontal gap between placeholders, and NumberOfSiblingsExchangable is the furthest a drop
    /// may land from its start.
    /// </summary>
    [Serializable]
    public class MgPuzzleOrder
    {
        public string name;
        public QnElement[] Placeholders;
        public QnElement[] Targets;
        public float XDistance;
        public int NumberOfSiblingsExchangable;
        public QnElement artStuff;
    }


    public int startWithPuzzle;
    public MgPuzzleOrder[] AllPuzzles;

    private MgPuzzleOrder currentPuzzle;
    private List<int> shuffleBag = new List<int>();
    private int puzzleIndex = -1;

    /// <summary>
    /// Indexed by placeholder, each entry holds the index of the target resting there. Setup fills
    /// it with a shuffle, and a drop only ever exchanges two entries.
    /// </summary>
    private int[] currentTargetSet;

    /// <summary>
    /// Holds 1-based target numbers in placeholder order. Its length also sizes currentTargetSet,
    /// so it must equal the placeholder count.
    /// </summary>
    public int[] solution;
    private int _startingPlaceholder;

    private int _currentPlaceholder;
    private int _currentIndex;
    private int _currentRandIndex;

    private Vector2 _amountMoved;
    private Vector2 _lastMousePosition;
    private Vector2 _currentMousePosition;
    private Collider2D _hit;

    protected override void OnOpen()
    {
        if (TGlobalSingleton<QnGlobals>.Instance.pendingAction != null && TGlobalSingleton<QnGlobals>.Instance.pendingAction.parameters.Count > 0)
        {
            string puzzleName = TGlobalSingleton<QnGlobals>.Instance.pendingAction.parameters[0];
            // The loop does not stop at a match, so if two puzzles share the name, the later one
            // is used.
            for (int i = 0; i < AllPuzzles.Length; i++)
            {
                if (AllPuzzles[i].name == puzzleName)
                {
                    puzzleIndex = i;
                }
            }
            // puzzleIndex starts at -1, so a name that matches nothing falls to the check below.
            if (puzzleIndex == -1)
            {
                Debug.LogError("Wrong MG parameter!");
                puzzleIndex = 1;
            }
        }
        else
        {
            Debug.LogError(_activeSceneName + " is missing required MG parameter! MG will revert to default settings.");
            puzzleIndex = startWithPuzzle;
        }

        HideAllUnnecessaryAssets();
        currentPuzzle = AllPuzzles[puzzleIndex];

        if (currentPuzzle.Placeholders.Length != currentPuzzle.Targets.Length)
        {
            Debug.LogError("Placeholderi i targets moraju biti iste velicine!!!");
        }
        hud.HideHUD();
        currentTargetSet = new int[solution.Length];
        SetupGame();
    }

    private void HideAllUnnecessaryAssets()
    {
        for (int i = 0; i < AllPuzzles.Length; i++)
        {
            if (i != puzzleIndex)
            {
                // Targets are indexed with the placeholder count, so each puzzle needs arrays of
                // equal length.
                for (int y = 0; y < AllPuzzles[i].Placeholders.Length; y++)
                {
                    AllPuzzles[i].Placeholders[y]._event.Disable();
                    AllPuzzles[i].Placeholders[y].Hide(0, true);
                    AllPuzzles[i].Targets[y]._event.Disable();
                    AllPuzzles[i].Targets[y].Hide(0, true);
                    
                }
                if(AllPuzzles[i].artStuff != null)
                {
                    AllPuzzles[i].artStuff.Hide(0, true);
                }
                
            }
            
        }
    }


    public void SetupGame()
    {
        for (int i = 0; i < currentPuzzle.Targets.Length; i++)
        {
            currentPuzzle.Placeholders[i]._event.OnPointerEnterEvent += OnPointerEnter;

            // Placeholder 0 fixes the row. With XDistance 1.5, placeholder 2 lands 3 units to its
            // right at the same y and z.
            currentPuzzle.Placeholders[i].transform.position = new Vector3(currentPuzzle.Placeholders[0].transform.position.x + (i * currentPuzzle.XDistance), currentPuzzle.Placeholders[0].transform.position.y, currentPuzzle.Placeholders[0].transform.position.z);

            currentPuzzle.Targets[i]._event.OnStartDragingEvent += OnDragStart;
            currentPuzzle.Targets[i]._event.OnDragingEvent += OnItemDrag;
            currentPuzzle.Targets[i]._event.OnEndDragingEvent += OnEndDrag;
            shuffleBag.Add(i);
        }
        for (int i = 0; i < currentPuzzle.Placeholders.Length; i++)
        {
            // Each draw removes its index from the bag, so every target lands in exactly one
            // placeholder.
            _currentRandIndex = ReturnRandomTargetIndex();
            currentTargetSet[i] = ReturnCurrentIndex(currentPuzzle.Targets[_currentRandIndex].gameObject);
            // A zero-length tween, so the targets jump straight into their slots.
            currentPuzzle.Targets[_currentRandIndex].transform.DOMove(currentPuzzle.Placeholders[i].transform.position, 0, false);


        }
        for (int i = 0; i < currentPuzzle.Placeholders.Length; i++)
        {
            // Placeholders stay off until a drag starts, so at rest only targets take pointer
            // input.
            currentPuzzle.Placeholders[i]._event.Disable();
        }
    }

    private int ReturnRandomTargetIndex()
    {
        // Unity's integer Random.Range excludes the upper bound, so index is always a valid bag
        // position.
        int index = UnityEngine.Random.Range(0, shuffleBag.Count);
        int res = shuffleBag[index];
        shuffleBag.RemoveAt(index);
        return res;
    }

    private void OnPointerEnter(GameObject g)
    {
    }

    private void OnDragStart(GameObject g, PointerEventData e)
    {
        // This guard, shared by all three drag handlers, ignores multi-touch input when no mouse
        // is present.
        if (UnityEngine.Input.touchCount == 1 || UnityEngine.Input.mousePresent)
        {
            _currentIndex = ReturnCurrentIndex(g);
            _startingPlaceholder = ReturnPlaceholderOfCurrentItem(_currentIndex);
            // A drop away from every placeholder puts the item back where it started.
            _currentPlaceholder = _startingPlaceholder;
           
            // While dragging, placeholders are switched on and targets off. OnEndDrag switches
            // them back.
            for (int i = 0; i < currentPuzzle.Placeholders.Length; i++)
            {
                currentPuzzle.Placeholders[i]._event.Enable();
                currentPuzzle.Targets[i]._event.Disable();
            }
        }

    }

    private void OnItemDrag(GameObject g, PointerEventData e)
    {
        if (UnityEngine.Input.touchCount == 1 || UnityEngine.Input.mousePresent)
        {
            _currentMousePosition = Camera.main.ScreenToWorldPoint(new Vector3(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y));
            _amountMoved = _lastMousePosition - _currentMousePosition;
            _lastMousePosition = _currentMousePosition;
            SetItemPosition(_currentIndex);
            _hit = QnUtil.PointerRaycast();
            // Only a collider on layer 10 changes the chosen placeholder. The last one hovered
            // stays chosen after the pointer leaves it.
            if (_hit != null && _hit.gameObject.layer == 10)
            {
                _currentPlaceholder = ReturnPlaceholderIndex(_hit.gameObject);
            }
        }

    }

    private void OnEndDrag(GameObject g, PointerEventData e)
    {
        if (UnityEngine.Input.touchCount == 1 || UnityEngine.Input.mousePresent)
        {
            for (int i = 0; i < currentPuzzle.Placeholders.Length; i++)
            {
                currentPuzzle.Placeholders[i]._event.Disable();
                currentPuzzle.Targets[i]._event.Enable();
            }
            // A drop away from any placeholder uses the last one hovered in this drag.
            if (_currentPlaceholder != _startingPlaceholder)
            {
                // Example: with NumberOfSiblingsExchangable 1, a target that starts in placeholder
                // 1 and is dropped on 2 moves there, the target held in 2 moves to 1, and both
                // entries of currentTargetSet are exchanged.
                if (CheckIfCanMoveTo(_currentPlaceholder))
                {
                    currentPuzzle.Targets[_currentIndex].transform.DOMove((currentPuzzle.Placeholders[_currentPlaceholder].transform.position), 0.5f, false);

                    // This must be read before the entry is overwritten, or the displaced target
                    // is lost.
                    int swappedTarget = currentTargetSet[_currentPlaceholder];

                    currentTargetSet[_currentPlaceholder] = _currentIndex;
                    currentPuzzle.Targets[swappedTarget].transform.DOMove((currentPuzzle.Placeholders[_startingPlaceholder].transform.position), 0.5f, false);
                    currentTargetSet[_startingPlaceholder] = swappedTarget;
                }
                else
                {
                    currentPuzzle.Targets[_currentIndex].transform.DOMove((currentPuzzle.Placeholders[_startingPlaceholder].transform.position), 0.5f);
                }
            }
            else
            {
                currentPuzzle.Targets[_currentIndex].transform.DOMove((currentPuzzle.Placeholders[_startingPlaceholder].transform.position), 0.5f);
            }




            if (CheckIfComplete())
            {
                // All input is switched off so the solved layout cannot be changed while the
                // ending plays.
                for (int i = 0; i < currentPuzzle.Placeholders.Length; i++)
                {
                    currentPuzzle.Placeholders[i]._event.Disable();
                    currentPuzzle.Targets[i]._event.Disable();
                }

                Element("ps_holder").Show(1f);
               
                Invoke("OnMgEnd", 4f);
            }
        }

    }

    private void SetItemPosition(int index)
    {
        // The dragged item is held 0.5 in front of the placeholders' row, over the resting items.
        currentPuzzle.Targets[index].transform.position = new Vector3(_currentMousePosition.x, _currentMousePosition.y, currentPuzzle.Placeholders[0].transform.position.z - 0.5f);
    }

    private int ReturnCurrentIndex(GameObject g)
    {
        for (int i = 0; i < currentPuzzle.Targets.Length; i++)
        {
            if (currentPuzzle.Targets[i].gameObject == g)
            {
                return i;
            }
        }
        Debug.LogError("NE SME DA UDJE OVDE");
        return -1;
    }

    private int ReturnPlaceholderIndex(GameObject g)
    {
        for (int i = 0; i < currentPuzzle.Placeholders.Length; i++)
        {
            if (currentPuzzle.Placeholders[i].gameObject == g)
            {
                return i;
            }
        }
        Debug.LogError("NE SME DA UDJE OVDE");
        return -1;
    }

    private bool CheckIfComplete()
    {
        for (int i = 0; i < solution.Length; i++)
        {
            // solution is 1-based and currentTargetSet is 0-based, so solution {2, 1, 3} is met
            // when currentTargetSet is {1, 0, 2}.
            if (solution[i] - 1 != currentTargetSet[i])
                return false;
        }
        return true;
    }

    /// <summary>
    /// The inverse of currentTargetSet: finds the placeholder holding the given target index.
    /// </summary>
    private int ReturnPlaceholderOfCurrentItem(int index)
    {

        for (int i = 0; i < currentTargetSet.Length; i++)
        {
            if (currentTargetSet[i] == index)
                return i;
        }
        Debug.LogError("NE SME DA UDJE OVDE");
        return -1;
    }
    private bool CheckIfCanMoveTo(int index)
    {
        // A value of 0 allows no move at all, since this is only called when the drop placeholder
        // differs from the start. A value of 2 allows up to two places either way.
        if (Mathf.Abs(_startingPlaceholder - index) <= currentPuzzle.NumberOfSiblingsExchangable)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
