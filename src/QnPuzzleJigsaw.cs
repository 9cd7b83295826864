/*
 * Cuts a texture into an xPieces by yPieces grid of sprite tiles, shuffles their positions and
 * lets the player move them until each tile is back where it was created. StartPuzzle builds the
 * tiles, records their world positions in tile-list order, shuffles and enables input. In DRAG
 * mode a pressed tile follows the mouse and swaps with the tile on the slot where it is released;
 * CLICK mode swaps on a second click or, for HOLE puzzles, swaps the clicked tile with the
 * invisible hole tile. Each move checks for a solution, which disables input.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(QnDefaultEvent))]
public class QnPuzzleJigsaw : QnBehaviour {

    public Texture2D image;
    public int xPieces = 4;
    public int yPieces = 4;
    public float paddingX = 1;
    public float paddingY = 1;
    public Texture2D black;


	private List<Vector3> _originalPositions;
	private List<Tile> _pieces;
    private GameObject _takenTile;
    private Vector3 _takenTilePos;
    private Vector3 _tempV;

	private float _snapOffsetX;
	private float _snapOffsetY;

    private int _emptyTile;

    private bool _swap;

    public enum ControlType { DRAG, CLICK };
    public enum PuzzleType { STANDARD, HOLE };

    private PuzzleType _type;
    private ControlType _control;

    void Awake() {
    	_pieces = new List<Tile>();
		_originalPositions = new List<Vector3> ();
    	_takenTile = null;
    	_tempV = Vector3.zero;
    }

    public void SetControl(ControlType ct)
    {
        _control = ct;
    }

    void InitPuzzle(PuzzleType type = PuzzleType.STANDARD)
    {
        _type = type;
        _emptyTile = -1;
        // Integer Random.Range excludes the maximum, so the hole is one of the x*y indices; x
        // outer and y inner make a tile's index x*yPieces+y, matching this check, SetActive and
        // the position list.
        if (_type == PuzzleType.HOLE)
            _emptyTile = Random.Range(0, xPieces*yPieces);

    	for(int x = 0; x < xPieces; ++x)
		{
            for (int y = 0; y < yPieces; ++y)
            {
                GameObject pieceObject = new GameObject();
            	pieceObject.name = "puzzle_jigsaw_tile";
            	// Integer division happens before the float assignment: a 1000-pixel image split 3
            	// ways gives 333-pixel tiles.
            	float tileWidth = image.width/xPieces;
            	float tileHeight = image.height/yPieces;
                Rect pieceRect = new Rect(x * tileWidth, y * tileHeight, tileWidth, tileHeight);
            	Sprite tempSprite = Sprite.Create(image, pieceRect, new Vector2(0.5f, 0.5f));

                SpriteRenderer sr = pieceObject.AddComponent<SpriteRenderer>();
                sr.sprite = tempSprite;

                if (_type == PuzzleType.HOLE && _emptyTile == x * yPieces + y)
                	sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 0.0f);

                // Snap half-extents in world units at Sprite.Create's default 100 pixels per unit:
                // 256-pixel tiles are 2.56 units wide and snap within 1.28.
                _snapOffsetX = tileWidth / 100 / 2;
                _snapOffsetY = tileHeight / 100 / 2;

                pieceObject.AddComponent<QnDefaultEvent>();
                QnElement e = pieceObject.AddComponent<QnElement>();
                e._event.OnPointerUpEvent += OnTileMouseUp;
                e._event.OnPointerDownEvent += OnTileMouseDown;

					pieceObject.transform.parent = gameObject.transform;
	            
	    
                float xPadding = paddingX/10;
                float yPadding = paddingY/10;
	            if(x == 0) xPadding = 0;
                if (y == 0) yPadding = 0;

                // With 256-pixel tiles and paddingX 1, column 2 sits at x = 2*2.56 + 2*0.1 = 5.32.
                pieceObject.transform.localPosition = new Vector3(x * tileWidth/100 + x*xPadding, y * tileHeight/100 + y*yPadding, 0.0f);

                BoxCollider2D pieceCol = pieceObject.AddComponent<BoxCollider2D>();
                pieceCol.size = new Vector2(sr.sprite.rect.width / 100f, sr.sprite.rect.height / 100f);

                _pieces.Add(new Tile(pieceObject, type == PuzzleType.HOLE && _emptyTile == x * yPieces + y));
                _originalPositions.Add (pieceObject.transform.position);
			}
		}

        SetActive(false);
    }

    void RandomizePieces() {
    	for(int i = 0; i < _pieces.Count; ++i)
	      {
	          // Exchange i-th element with a random (maybe the same)
			  Vector3 temp = _pieces[i].go.transform.position;
	          // j runs from i to the end, so each position is swapped with one not yet fixed; j
	          // may equal i.
	          int j = Random.Range(i, _pieces.Count);
	          _pieces[i].go.transform.position = _pieces[j].go.transform.position;
	          _pieces[j].go.transform.position = temp;
	      }
    }

    void SetActive (bool yes) {
        for (int i = 0; i < _pieces.Count; ++i)
        {
            if (!yes || (_type == PuzzleType.HOLE && _emptyTile == i))
                _pieces[i].go.GetComponent<QnDefaultEvent>().Disable();
            else
                _pieces[i].go.GetComponent<QnDefaultEvent>().Enable();
        }

        _swap = false;
    }

    public void StartPuzzle(PuzzleType type = PuzzleType.STANDARD)
    {
        // Control is reset to DRAG here, so SetControl(CLICK) takes effect only if called after
        // StartPuzzle.
        SetControl(ControlType.DRAG);
    	InitPuzzle(type);
    	RandomizePieces();
        SetActive(true);
    }

    public void FinishPuzzle()
    {
        SetActive(false);
    }

    bool CheckSolved() {
    	for (int i = 0; i < _pieces.Count; ++i) {
    		if (_pieces[i].go.transform.position != _originalPositions[i]) 
    			return false;
    	}

    	return true;
    }

    public void OnTileMouseDown(GameObject g)
    {
        if (_control == ControlType.CLICK && _type == PuzzleType.HOLE)
        {
            for (int i = 0; i < _pieces.Count; ++i)
            {
                if (_pieces[i].hole)
                {
                    _tempV = _pieces[i].go.transform.position;
                    _pieces[i].go.transform.position = g.transform.position;
                    g.transform.position = _tempV;
                    break;
                }
            }

            if (CheckSolved())
            {
                FinishPuzzle();
            }

            return;
        }

        // DRAG takes the tile on every press; CLICK only on the first click of a pair, while _swap
        // is false.
        if ((_control == ControlType.CLICK) && (!_swap) 
                || (_control == ControlType.DRAG))
        {
        	_takenTile = g;
        	_takenTilePos = _takenTile.transform.position;

        	_tempV.x = _takenTile.transform.localPosition.x;
        	_tempV.y = _takenTile.transform.localPosition.y;
            // Lifts the held tile to one below the puzzle's z; _tempV keeps that z for Update
            // while dragging.
            _tempV.z = gameObject.transform.position.z - 1;

            _takenTile.transform.localPosition = _tempV;
        }

        // First click: the tile grows to 1.1, _swap is set, and OnTileMouseUp returns early,
        // keeping it held. Second click: _swap clears and OnTileMouseUp places the first tile on
        // the slot under the mouse.
        if (_control == ControlType.CLICK && _type != PuzzleType.HOLE)
        {
            if (!_swap)
                _takenTile.transform.localScale = new Vector3(1.1f, 1.1f, 1);

            _swap = !_swap;

            OnTileMouseUp(g);
        }

    }

    public void OnTileMouseUp(GameObject g)
    {
        // Skips while a CLICK selection waits for its second click, or when nothing is held.
        if ((_control == ControlType.CLICK) && (_swap) || 
            (_takenTile == null))
            return;
        
    	bool done = false;

        Vector3 worldPos = Vector3.zero;

        if (_control == ControlType.DRAG)
            worldPos = _takenTile.transform.position;
        else if (_control == ControlType.CLICK)
            worldPos = QnUtil.GetWorldPosition(Input.mousePosition);

    	foreach(Vector3 originalPosition in _originalPositions) {
    		// Bounds are strict and half a tile wide: with a slot at x 2.56 and snap 1.28, a drop
    		// at 3.3 snaps and one at 3.84 does not.
    		if(worldPos.x < originalPosition.x + _snapOffsetX && worldPos.x > originalPosition.x - _snapOffsetX &&
                worldPos.y < originalPosition.y + _snapOffsetY && worldPos.y > originalPosition.y - _snapOffsetY) {
    			foreach (Tile t in _pieces) {
                    // The tile now on that slot takes the held tile's starting place; in HOLE
                    // puzzles only the hole tile can be displaced.
                    if ((_type != PuzzleType.HOLE && t.go.transform.position == originalPosition) ||
                        (_type == PuzzleType.HOLE && t.hole && t.go.transform.position == originalPosition))
                    {
    					t.go.transform.position = _takenTilePos;
    			    	done = true;
                        break;
    				}
    			}
    			if(done) _takenTile.transform.position = originalPosition;
    			break;
    		}
    	}

    	// With no matching slot or no swappable tile, the held tile returns to where it was taken.
    	if(!done) { 
    		_takenTile.transform.position = _takenTilePos;
    	}

    	if(CheckSolved()) {
    		FinishPuzzle();
    	}

        if (!_swap)
        	_takenTile.transform.localScale = new Vector3(1, 1, 1);
    	_takenTile = null;
    }

    void Update() {
    	if(_takenTile && (_control == ControlType.DRAG)) {
    		_tempV.x = QnUtil.GetWorldPosition (Input.mousePosition).x;
    		_tempV.y = QnUtil.GetWorldPosition (Input.mousePosition).y;
    		_takenTile.transform.position = _tempV;
    	}
    }

    public class Tile {
		public GameObject go;
        public bool hole;
        
        public Tile(GameObject go) {
    		this.go = go;
    	}

        public Tile(GameObject go, bool hole)
        {
            this.go = go;
            this.hole = hole;
        }
    }

}
