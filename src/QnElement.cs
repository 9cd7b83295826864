/*
 * Caches the GameObject's components into typed fields and builds tweens, show/hide, Animator
 * playback, localisation and save forwarding on top of that cache. Awake records the starting
 * state, fills the cache through SetupComponents, takes an instanced copy of the renderer
 * material, applies localised text and image, and can hide the object at once. Each tween kind
 * keeps its own coroutine handle, so starting a new tween of that kind stops the previous one.
 * FadeIn, FadeOut and FadeColor share _fadeRoutine and the _fadeEnumActive flag, so they cancel
 * one another. The Animate overloads go through AnimateFx to AnimateByClip, which returns a wait
 * in seconds, and Animate also blocks game input for that long.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class QnElement : QnBehaviour
{
    public bool dontSave;
    /// <summary>
    /// When set, Awake ends by calling Hide(0, true), which zeroes the alpha of the first matching
    /// visual and deactivates the GameObject.
    /// </summary>
    public bool hideOnStart;
    /// <summary>
    /// Read by Awake and by UpdateLocalImage itself, so clearing it turns off the sprite swap even
    /// when UpdateLocalImage is called directly.
    /// </summary>
    public bool isLocalisedImage = false;
    /// <summary>
    /// Makes SetupComponents scan the GameObject once per instance. Components added after that
    /// scan stay out of the cached fields.
    /// </summary>
    private bool componentsInitialized;
    /// <summary>
    /// When non-empty, this key replaces the GameObject name in the localised text lookup.
    /// </summary>
    public string customTextKey = string.Empty;
    [HideInInspector] public QnEvent _event;
    /// <summary>
    /// These mirror the arguments of the running fade or colour coroutine. _fadeEnumActive also
    /// serves as the cancel flag: once it is cleared, the running loop breaks and skips its final
    /// colour snap.
    /// </summary>
    [HideInInspector] public bool _fadeEnumActive, _fadeEnumDisable;
    [HideInInspector] public float _fadeEnumTime, _fadeEnumAlpha;
    [HideInInspector] public bool _scaleEnumActive;
    [HideInInspector] public float _scaleEnumTime, _scaleEnumScale;
    [HideInInspector] public bool _moveEnumActive;
    [HideInInspector] public float _moveEnumTime;
    [HideInInspector] public bool _moveEnumX, _moveEnumY, _moveEnumZ;
    [HideInInspector] public bool _rotateEnumActive;
    [HideInInspector] public float _rotateEnumTime;
    /// <summary>
    /// These hold the values from the last Wobble call, which overwrites all three before
    /// WobbleRoutine reads them.
    /// </summary>
    [HideInInspector] public float _wobbleSpeed = 3f;
    [HideInInspector] public float _wobbleStrength = 7f;
    [HideInInspector] public int _wobbleAmount = 3;
    [HideInInspector] public Renderer _renderer;
    [HideInInspector] public Animator _animator;
    [HideInInspector] public Image _image;
    /// <summary>
    /// Filled by SetupComponents with every component on this GameObject. SetupComponentPointers
    /// then sorts them into the typed fields below.
    /// </summary>
    public Component[] components;
    [HideInInspector] public Transform _transform;
    public GameObject _gameObject { get { return gameObject; } }
    [HideInInspector] public RectTransform _rectTransform;
    [HideInInspector] public Camera _camera;
    [HideInInspector] public Collider _collider;
    [HideInInspector] public Collider2D _collider2D;
    [HideInInspector] public BoxCollider2D _boxCollider2D;
    [HideInInspector] public PolygonCollider2D _polygonCollider2D;
    [HideInInspector] public CapsuleCollider2D _capsuleCollider2D;
    [HideInInspector] public CircleCollider2D _circleCollider2D;
    [HideInInspector] public SpriteRenderer _spriteRenderer;
    [HideInInspector] public MeshRenderer _meshRenderer;
    [HideInInspector] public MeshFilter _meshFilter;
    [HideInInspector] public RawImage _rawImage;
    /// <summary>
    /// Reset and Awake record the active state, name and scene. FadeOut uses _initState to warn
    /// when an object that started inactive is deactivated again.
    /// </summary>
    [HideInInspector] public bool _initState;
    [HideInInspector] public string _objectName;
    [HideInInspector] public string _sceneName;
    [HideInInspector] public QnShopItem _qnShopItem;
    [HideInInspector] public QnShopTab _qnShopTab;
    [HideInInspector] public QnLocationInfo _qnLocationInfo;
    [HideInInspector] public QnHoScoreInfo _qnHoScoreInfo;
    [HideInInspector] public TMPro.TextMeshPro _textMeshPro;
    [HideInInspector] public TMPro.TextMeshProUGUI _textMeshProUgui;
    [HideInInspector] public QnFingerFollow _qnFingerFollow;
    [HideInInspector] public QnObjective _qnObjective;
    [HideInInspector] public QnDialog _qnDialog;
    [HideInInspector] public QnDailyBonusHolder _qnDailyBonusHolder;
    [HideInInspector] public QnCharacter _qnCharacter;
    [HideInInspector] public ParticleSystem _particleSystem;
    [HideInInspector] public QnLocation _qnLocation;
    /// <summary>
    /// Holds the per-renderer instance taken in Awake. This object owns it, and OnDestroy destroys
    /// it.
    /// </summary>
    [HideInInspector] public Material _material;
    [HideInInspector] public QnCase _qnCase;

    /// <summary>
    /// The baseline for WobbleRoutine. Only its x component is read, and it is used for both x and
    /// y.
    /// </summary>
    [HideInInspector] public Vector3 _initialScale = Vector3.one;
    [HideInInspector] public Vector3 _moveEnumPos = Vector3.zero;
    [HideInInspector] public Quaternion _rotateEnumRotation = Quaternion.identity;

    /// <summary>
    /// Serialize and Deserialize forward to this object.
    /// </summary>
    [HideInInspector] private QnElementInfo _elementSaveInfo = new QnElementInfo();

    /// <summary>
    /// Shared by FadeIn, FadeOut and FadeColor. StopFade stops it and clears the handle.
    /// </summary>
    [System.NonSerialized] public Coroutine _fadeRoutine;
    private Coroutine _flyawayRoutine;
    /// <summary>
    /// One handle per tween kind. The matching Animate* method stops the old coroutine before it
    /// starts a new one.
    /// </summary>
    private Coroutine _scaleRoutine, _shaderValueRoutine, _moveRoutine, _rotateRoutine;

    public void Reset()
    {
        // Unity calls Reset in the editor when the component is added or reset. If the GameObject
        // already holds another QnElement, DestroyThis is queued through Invoke with zero delay so
        // that this extra copy is removed.
        if (GetComponents<QnElement>().Length > 1)
        {
            Invoke("DestroyThis", 0);
        }

        // Captures the scene setup in the editor as well, so these serialized values match the
        // object before play starts.
        _initState = gameObject.activeSelf;
        _objectName = gameObject.name;
        _sceneName = gameObject.scene.name;
        _initialScale = transform.localScale;
    }

    private void DestroyThis()
    {
        DestroyImmediate(this);
    }

    private void OnDestroy()
    {
        // Drops the sprite references and destroys the instanced material. Renderer.material hands
        // out a copy that belongs to this object, so nothing else cleans it up.
        if (_image)
        {
            _image.sprite = null;
        }
        if (_spriteRenderer)
        {
            _spriteRenderer.sprite = null;
        }
        if (_material)
        {
            Destroy(_material);
        }
    }

    private void Awake()
    {
        _initState = gameObject.activeSelf;
        _objectName = gameObject.name;
        _sceneName = gameObject.scene.name;
        _initialScale = transform.localScale;
        // The cache must be built before anything else here, because every following step reads
        // _renderer, _spriteRenderer, _camera or the text fields.
        SetupComponents();
        if (_renderer)
        {
            // Reading Renderer.material creates a per-renderer material instance, so later colour
            // and shader changes affect only this object.
            _material = _renderer.material;
            // Passes the sprite's atlas rectangle to the shader as normalised UV bounds (minX,
            // minY, maxX, maxY). For example, a rect from (256,0) to (512,128) in a 1024x512
            // texture gives (0.25, 0, 0.5, 0.25). This step needs a SpriteRenderer with a sprite
            // whenever the material has _Rect.
            if (_material.HasProperty("_Rect"))
            {
                _material.SetVector("_Rect",
                    new Vector4(_spriteRenderer.sprite.textureRect.min.x / _spriteRenderer.sprite.texture.width,
                        _spriteRenderer.sprite.textureRect.min.y / _spriteRenderer.sprite.texture.height,
                        _spriteRenderer.sprite.textureRect.max.x / _spriteRenderer.sprite.texture.width,
                        _spriteRenderer.sprite.textureRect.max.y / _spriteRenderer.sprite.texture.height));
            }
        }
        if (_camera)
        {
            // An eventMask of 0 makes this camera send mouse events to no layer.
            _camera.eventMask = 0;
        }
        UpdateLocalText();
        if (isLocalisedImage)
        {
            UpdateLocalImage();
        }
        if (hideOnStart)
        {
            Hide(0, true);
        }
    }

    public void UpdateLocalImage()
    {
        // Loads the path "_local_images/<name>/<name>_<language>". For example, name "Sign" with
        // language "de" loads "_local_images/Sign/Sign_de". A SpriteRenderer takes priority over
        // an Image. With an empty language nothing changes. A missing resource makes
        // Resources.Load return null, which clears the sprite.
        if (isLocalisedImage && TGlobalSingleton<QnGlobals>.Instance.appSettings.language != string.Empty)
        {
            if (_spriteRenderer)
            {
                _spriteRenderer.sprite = Resources.Load<Sprite>("_local_images/" + name +"/"+ name + "_" + TGlobalSingleton<QnGlobals>.Instance.appSettings.language);
            }
            else if (_image)
            {
                _image.sprite = Resources.Load<Sprite>("_local_images/" + name + "/" + name + "_" + TGlobalSingleton<QnGlobals>.Instance.appSettings.language);
            }
        }
    }

    public void AnimationSceneEvent(string functionName)
    {
        // Lets an animation event call the method named functionName on the current scene script's
        // GameObject through SendMessage.
        game.CurrentSceneScript.SendMessage(functionName);
    }

    public void UpdateLocalText()
    {
        // The lookup key is the GameObject name unless customTextKey is set. Both TextMeshPro
        // kinds are updated independently. When the key has no entry, the existing text stays.
        var searchName = name;
        if (customTextKey != string.Empty)
        {            
            searchName = customTextKey;
        }
        
        if (_textMeshPro && game.HasLocalText(searchName))
        {
            _textMeshPro.text = game.GetLocalText(searchName);
        }

        if (_textMeshProUgui && game.HasLocalText(searchName))
        {
            _textMeshProUgui.text = game.GetLocalText(searchName);
        }
    }

    public void SetupComponents()
    {
        // Runs the scan only once. Later calls return at once, even if components were added after
        // the first scan.
        if (!componentsInitialized)
        {
            components = GetComponents(typeof(Component));
            SetupComponentPointers();
            componentsInitialized = true;
        }
    }

    public void SetupComponentPointers()
    {
        if (components != null)
        {
            // Matches on the exact runtime type name, not on inheritance, so a subclass of a
            // listed type hits none of the named cases. Only QnEvent falls back to an "is" check
            // and so also catches derived types.
            for (int id = 0; id < components.Length; id++)
            {
                // Null entries are skipped rather than cast.
                if (components[id] == null)
                {
                    continue;
                }
                switch (components[id].GetType().Name)
                {
                    case "Transform":
                        _transform = (Transform)components[id];
                        break;
                    case "Image":
                        _image = (Image)components[id];
                        break;
                    case "RectTransform":
                        _rectTransform = (RectTransform)components[id];
                        break;
                    case "Camera":
                        _camera = (Camera)components[id];
                        break;
                    case "Collider":
                        _collider = (Collider)components[id];
                        break;
                    // Each 2D collider case also fills the shared _collider2D. When several 2D
                    // colliders exist, the last one scanned is kept there.
                    case "BoxCollider2D":
                        _boxCollider2D = (BoxCollider2D)components[id];
                        _collider2D = (Collider2D)components[id];
                        break;
                    case "PolygonCollider2D":
                        _polygonCollider2D = (PolygonCollider2D)components[id];
                        _collider2D = (Collider2D)components[id];
                        break;
                    case "CircleCollider2D":
                        _circleCollider2D = (CircleCollider2D)components[id];
                        _collider2D = (Collider2D)components[id];
                        break;
                    case "CapsuleCollider2D":
                        _capsuleCollider2D = (CapsuleCollider2D)components[id];
                        _collider2D = (Collider2D)components[id];
                        break;
                    case "Renderer":
                        _renderer = (Renderer)components[id];
                        break;
                    // SpriteRenderer and MeshRenderer also fill _renderer, which Awake and the
                    // fade methods use as the general material source.
                    case "SpriteRenderer":
                        _spriteRenderer = (SpriteRenderer)components[id];
                        _renderer = (Renderer)components[id];
                        break;
                    case "MeshRenderer":
                        _meshRenderer = (MeshRenderer)components[id];
                        _renderer = (Renderer)components[id];
                        break;
                    case "MeshFilter":
                        _meshFilter = (MeshFilter)components[id];
                        break;
                    case "RawImage":
                        _rawImage = (RawImage)components[id];
                        break;
                    case "ImageRenderer":
                        _renderer = (Renderer)components[id];
                        break;
                    case "Animator":
                        _animator = (Animator)components[id];
                        break;
                    case "QnShopItem":
                        _qnShopItem = (QnShopItem)components[id];
                        break;
                    case "QnShopTab":
                        _qnShopTab = (QnShopTab)components[id];
                        break;
                    case "QnLocationInfo":
                        _qnLocationInfo = (QnLocationInfo)components[id];
                        break;
                    case "QnHoScoreInfo":
                        _qnHoScoreInfo = (QnHoScoreInfo)components[id];
                        break;
                    case "TextMeshPro":
                        _textMeshPro = (TMPro.TextMeshPro)components[id];
                        break;
                    case "TextMeshProUGUI":
                        _textMeshProUgui = (TMPro.TextMeshProUGUI)components[id];
                        break;
                    case "QnFingerFollow":
                        _qnFingerFollow = (QnFingerFollow)components[id];
                        break;
                    case "QnObjective":
                        _qnObjective = (QnObjective)components[id];
                        break;
                    case "QnDialog":
                        _qnDialog = (QnDialog)components[id];
                        break;
                    case "QnDailyBonusHolder":
                        _qnDailyBonusHolder = (QnDailyBonusHolder)components[id];
                        break;
                    case "QnCharacter":
                        _qnCharacter = (QnCharacter)components[id];
                        break;
                    case "ParticleSystem":
                        _particleSystem = (ParticleSystem)components[id];
                        break;
                    case "QnLocation":
                        _qnLocation = (QnLocation)components[id];
                        break;
                    case "QnCase":
                        _qnCase = (QnCase)components[id];
                        break;
                    default:
                        // Any type name not listed above ends up here. Only a QnEvent (or a
                        // subclass) is kept.
                        if (components[id] is QnEvent)
                        {
                            _event = (QnEvent)components[id];
                        }
                        break;
                }
            }
        }
    }

    public Color GetColor()
    {
        // Only an Image supplies a colour. Any other element reports black.
        if (_image)
        {
            return _image.color;
        }
        return Color.black;
    }

    private delegate void AnimationEvent(string eventName, int eventId);

    public IEnumerator FadeEnumerator(float time, float alpha, bool disable)
    {
        _fadeEnumActive = true;
        _fadeEnumTime = time;
        _fadeEnumAlpha = alpha;
        _fadeEnumDisable = disable;
        Color start;
        if (_image)
        {
            start = _image.color;
        }
        else if (_textMeshProUgui)
        {
            start = _textMeshProUgui.color;
        }
        else if (_textMeshPro)
        {
            start = _textMeshPro.color;
        }
        else
        {
            // With no Image or text component, _material must exist, since its colour becomes the
            // start.
            start = _material.color;
        }
        Color end = new Color(start.r, start.g, start.b, alpha);
        // t advances by deltaTime while t <= time. For a fade of 0.3 s to alpha 0 from alpha 1, a
        // frame at t = 0.15 writes alpha 0.5.
        for (float t = 0.0f; t <= time; t += Time.deltaTime)
        {
            if (_fadeEnumActive)
            {
                // A countdown kept for outside readers. It has no effect on the loop.
                _fadeEnumTime -= Time.deltaTime;
                if (_renderer)
                {
                    _material.color = Color.Lerp(start, end, t / time);
                }
                if (_image)
                {
                    _image.color = Color.Lerp(start, end, t / time);
                }
                if (_textMeshPro)
                {
                    _textMeshPro.color = Color.Lerp(start, end, t / time);
                }
                if (_textMeshProUgui)
                {
                    _textMeshProUgui.color = Color.Lerp(start, end, t / time);
                }
                yield return new WaitForEndOfFrame();
            }
            else
            {
                break;
            }
        }
        // The snap to the end colour runs only if the fade was not cancelled. A cancelled fade
        // leaves the last lerped colour in place.
        if (_fadeEnumActive)
        {
            if (_renderer)
            {
                _material.color = end;
            }
            if (_image)
            {
                _image.color = end;
            }
            if (_textMeshPro)
            {
                _textMeshPro.color = end;
            }

            if (_textMeshProUgui)
            {
                _textMeshProUgui.color = end;
            }

            // The object is deactivated only at full transparency. A fade to 0.5 with disable set
            // leaves the object active.
            if (disable && end.a == 0f)
            {
                gameObject.SetActive(false);
            }
        }
        // Clearing the flag here tells StopFade and later fades that no fade is running.
        _fadeEnumActive = false;
    }

    public void FadeColor(Color color, float time = 0.3f)
    {
        // Activates the object, then reads the current colour. SpriteRenderer, Image, TextMeshPro
        // and TextMeshProUGUI are checked in that order, and later ones override earlier ones. Any
        // running fade is stopped, and a colour coroutine starts only when the target differs from
        // the current colour.
        Activate();
        if (_image || _textMeshProUgui || _textMeshPro || _spriteRenderer)
        {
            Color fromColor = Color.white;
            if (_spriteRenderer)
            {
                fromColor = _spriteRenderer.color;
            }
            if (_image)
            {
                fromColor = _image.color;
            }
            if (_textMeshPro)
            {
                fromColor = _textMeshPro.color;
            }
            if (_textMeshProUgui)
            {
                fromColor = _textMeshProUgui.color;
            }
            StopFade();
            if (fromColor != color)
            {
                _fadeRoutine = StartCoroutine(ColorEnumerator(time, color));
            }
        }
    }

    public IEnumerator ColorEnumerator(float time, Color color)
    {
        _fadeEnumActive = true;
        Color start = Color.white;
        if (_image)
        {
            start = _image.color;
        }
        else if (_textMeshProUgui)
        {
            start = _textMeshProUgui.color;
        }
        else if (_textMeshPro)
        {
            start = _textMeshPro.color;
        }
        else if (_spriteRenderer)
        {
            start = _spriteRenderer.color;
        }
        Color end = color;
        for (float t = 0.0f; t <= time; t += Time.deltaTime)
        {
            if (_fadeEnumActive)
            {
                _fadeEnumTime -= Time.deltaTime;
                if (_spriteRenderer)
                {
                    _spriteRenderer.color = Color.Lerp(start, end, t / time);
                }
                if (_image)
                {
                    _image.color = Color.Lerp(start, end, t / time);
                }
                if (_textMeshPro)
                {
                    _textMeshPro.color = Color.Lerp(start, end, t / time);
                }
                if (_textMeshProUgui)
                {
                    _textMeshProUgui.color = Color.Lerp(start, end, t / time);
                }
                yield return new WaitForEndOfFrame();
            }
            else
            {
                break;
            }
        }
        if (_fadeEnumActive)
        {
            if (_spriteRenderer)
            {
                _spriteRenderer.color = end;
            }
            if (_image)
            {
                _image.color = end;
            }
            if (_textMeshPro)
            {
                _textMeshPro.color = end;
            }
            if (_textMeshProUgui)
            {
                _textMeshProUgui.color = end;
            }
        }
        _fadeEnumActive = false;
    }

    public IEnumerator ScaleEnumerator(float time, float scale, bool boomerang = false, System.Action callback = null)
    {
        _scaleEnumActive = true;
        _scaleEnumTime = time;
        _scaleEnumScale = scale;
        Vector3 temp = Vector3.zero;
        float zScale = transform.localScale.z;
        Vector3 originalScale = transform.localScale;
        Vector3 newScale = Vector3.one * scale;
        newScale.z = zScale;
        // The loop uses t < time, so a time of 0 skips straight to the final scale.
        for (float t = 0; t < time; t += Time.deltaTime)
        {
            _scaleEnumTime -= Time.deltaTime;
            temp = Vector3.Lerp(originalScale, newScale, t / time);
            temp.z = zScale;
            transform.localScale = temp;
            yield return new WaitForEndOfFrame();
        }
        transform.localScale = newScale;
        if (boomerang)
        {
            yield return new WaitForEndOfFrame();
            _scaleEnumTime = time;
            for (float t = 0; t < time; t += Time.deltaTime)
            {
                _scaleEnumTime -= Time.deltaTime;
                temp = Vector3.Lerp(newScale, originalScale, t / time);
                temp.z = zScale;
                transform.localScale = temp;
                yield return new WaitForEndOfFrame();
            }
            transform.localScale = originalScale;
        }
        _scaleEnumActive = false;
        yield return new WaitForEndOfFrame();
        if (callback != null)
        {
            callback();
        }
    }

    public IEnumerator ShaderValueEnumerator(float time, int propertyId, float value)
    {
        // Lerps one float shader property, identified by its property id, from its current value
        // on _material, then snaps to the target value. _material must exist.
        float originalValue = _material.GetFloat(propertyId);
        for (float t = 0; t < time; t += Time.deltaTime)
        {
            _material.SetFloat(propertyId, Mathf.Lerp(originalValue, value, t / time));
            yield return new WaitForEndOfFrame();
        }
        _material.SetFloat(propertyId, value);
    }

    public IEnumerator RotateEnumerator(float time, Quaternion rotation)
    {
        // Lerps the local rotation from its current value with Quaternion.Lerp, then snaps to the
        // target rotation.
        _rotateEnumActive = true;
        _rotateEnumTime = time;
        _rotateEnumRotation = rotation;
        Quaternion startRotation = transform.localRotation;
        for (float t = 0; t < time; t += Time.deltaTime)
        {
            _rotateEnumTime -= Time.deltaTime;
            transform.localRotation = Quaternion.Lerp(startRotation, rotation, t / time);
            yield return new WaitForEndOfFrame();
        }
        transform.localRotation = rotation;
        _rotateEnumActive = false;
    }

    public IEnumerator MoveEnumerator(float time, Vector3 pos, bool x, bool y, bool z)
    {
        _moveEnumActive = true;
        _moveEnumTime = time;
        _moveEnumPos = pos;
        _moveEnumX = x;
        _moveEnumY = y;
        _moveEnumZ = z;
        // Moves in world space. Any axis whose flag is false keeps its starting coordinate. For
        // example, moving from (1,2,5) toward (4,6,9) with x and y true and z false ends at
        // (4,6,5). This loop yields null, one step per frame, where the other tweens wait for end
        // of frame.
        Vector3 startPosition = transform.position;
        if (!x)
        {
            pos.x = transform.position.x;
        }
        if (!y)
        {
            pos.y = transform.position.y;
        }
        if (!z)
        {
            pos.z = transform.position.z;
        }
        for (float t = 0; t < time; t += Time.deltaTime)
        {
            _moveEnumTime -= Time.deltaTime;
            transform.position = Vector3.Lerp(startPosition, pos, t / time);
            yield return null;
        }
        transform.position = pos;
        _moveEnumActive = false;
    }

    public void FadeIn(float time = 0.3f, float toAlpha = 1, float from = -1)
    {
        // A from value of -1 means "use the current alpha". The first present target (material,
        // Image, TextMeshPro, then TextMeshProUGUI) supplies it, and every present target is set
        // to that alpha before the fade starts.
        Activate();
        // The renderer path counts only when its material has a _Color property, since that is
        // what Material.color reads and writes.
        if (_image || _textMeshProUgui || _textMeshPro || (_renderer && _material && _material.HasProperty("_Color")))
        {
            Color temp;
            // A TextMeshPro object also carries a MeshRenderer, which fills _renderer. This check
            // stops its material alpha from driving the value of from.
            if (_renderer && !_textMeshPro)
            {
                if (from == -1)
                {
                    from = _material.color.a;
                }
                temp = _material.color;
                temp.a = from;
                _material.color = temp;
            }
            if (_image)
            {
                if (from == -1)
                {
                    from = _image.color.a;
                }
                temp = _image.color;
                temp.a = from;
                _image.color = temp;
            }
            if (_textMeshPro)
            {
                if (from == -1)
                {
                    from = _textMeshPro.color.a;
                }
                temp = _textMeshPro.color;
                temp.a = from;
                _textMeshPro.color = temp;
            }
            if (_textMeshProUgui)
            {
                if (from == -1)
                {
                    from = _textMeshProUgui.color.a;
                }
                temp = _textMeshProUgui.color;
                temp.a = from;
                _textMeshProUgui.color = temp;
            }
            // Stopping the old fade first keeps a single coroutine writing colours through
            // _fadeRoutine.
            StopFade();
            if (from != toAlpha)
            {
                // The duration is scaled by the alpha still missing. FadeIn(0.3) from alpha 0.5
                // lasts 0.15 s, and from alpha 0 it lasts 0.3 s. Because disable is passed as
                // true, a FadeIn to alpha 0 ends by deactivating.
                _fadeRoutine = StartCoroutine(FadeEnumerator(time * (1 - from), toAlpha, true));
            }
        }
    }

    public void StopFade()
    {
        if (_fadeRoutine != null)
        {
            StopCoroutine(_fadeRoutine);
            _fadeRoutine = null;
            _fadeEnumActive = false;
        }
    }

    public void FadeOut(float time = 0.3f, float toAlpha = 0, float from = -1, bool deactivate = true)
    {
        // Activates first so the coroutine can run. Even a call that ends by deactivating briefly
        // switches the object on.
        Activate();
        // The renderer clause also requires the material alpha to differ from the target. A
        // renderer-only object already at the target therefore goes to the plain deactivate
        // branch.
        if (_image || _textMeshPro || _textMeshProUgui || (_renderer && _material && _material.HasProperty("_Color") && _material.color.a != toAlpha))
        {
            Color temp;
            if (_renderer && !_textMeshPro)
            {
                if (from == -1)
                {
                    from = _material.color.a;
                }
                temp = _material.color;
                temp.a = from;
                _material.color = temp;
            }
            if (_image)
            {
                if (from == -1)
                {
                    from = _image.color.a;
                }
                temp = _image.color;
                temp.a = from;
                _image.color = temp;
            }
            if (_textMeshPro)
            {
                if (from == -1)
                {
                    from = _textMeshPro.color.a;
                }
                temp = _textMeshPro.color;
                temp.a = from;
                _textMeshPro.color = temp;
            }
            if (_textMeshProUgui)
            {
                if (from == -1)
                {
                    from = _textMeshProUgui.color.a;
                }
                temp = _textMeshProUgui.color;
                temp.a = from;
                _textMeshProUgui.color = temp;
            }
            StopFade();
            if (from != toAlpha)
            {
                // The duration is scaled by the starting alpha. FadeOut(0.3) from alpha 1 lasts
                // 0.3 s, and from alpha 0.4 it lasts 0.12 s.
                _fadeRoutine = StartCoroutine(FadeEnumerator(time * from, toAlpha, deactivate));
            }
            else if (deactivate)
            {
                Deactivate();
            }
        }
        else if (deactivate)
        {
            // This branch is reached when there is no fadeable visual. The warning flags objects
            // that were inactive at Awake, whose later active state may differ from what a save
            // expects.
            if (!_initState)
            {
                Debug.LogWarning("Object: " + _objectName + " is deactivated. POTENTIONAL PROBLEM WITH SAVEGAME!");
            }
            Deactivate();
        }
    }

    public void Show(float alpha = 1)
    {
        Activate();
        // Only the first matching target is updated: the material, then Image, then
        // TextMeshProUGUI. The material branch always writes alpha 1. The alpha argument reaches
        // only the Image or TextMeshProUGUI.
        if (_renderer && _material && _material.HasProperty("_Color"))
        {
            _material.color = new Color(_material.color.r, _material.color.g, _material.color.b, 1);
        }
        else if (_image)
        {
            _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, alpha);
        }
        else if (_textMeshProUgui)
        {
            _textMeshProUgui.color = new Color(_textMeshProUgui.color.r, _textMeshProUgui.color.g, _textMeshProUgui.color.b, alpha);
        }
    }

    public void Hide(float alpha = 0, bool deactivate = true)
    {
        // Activates before touching colours. With deactivate false, Hide leaves an active but
        // transparent object. The material branch always writes alpha 0.
        Activate();
        if (_renderer && _material && _material.HasProperty("_Color"))
        {
            _material.color = new Color(_material.color.r, _material.color.g, _material.color.b, 0);
        }
        else if (_image)
        {
            _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, alpha);
        }
        else if (_textMeshProUgui)
        {
            _textMeshProUgui.color = new Color(_textMeshProUgui.color.r, _textMeshProUgui.color.g, _textMeshProUgui.color.b, alpha);
        }
        if (deactivate)
        {
            Deactivate();
        }
    }

    public bool IsVisible()
    {
        // Reports only the active flag, not alpha, so a transparent but active element counts as
        // visible.
        return gameObject.activeSelf;
    }

    public void Activate()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }

    public void Deactivate()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    public void SetColider2DState(bool state)
    {
        // Sets the shared _collider2D and the specific fields. _collider2D points at one of the
        // specific colliders, so the same component may be set twice.
        if (_collider2D != null)
        {
            _collider2D.enabled = state;
        }
        if (_boxCollider2D != null)
        {
            _boxCollider2D.enabled = state;
        }
        if (_polygonCollider2D != null)
        {
            _polygonCollider2D.enabled = state;
        }
        if (_circleCollider2D != null)
        {
            _circleCollider2D.enabled = state;
        }
    }

    public void GroupFadeIn(float time = 0.3f, float alpha = 1, float from = -1)
    {
        // Fades this element first, then recurses into direct children that have a QnElement. A
        // child without one stops the descent into its own subtree.
        FadeIn(time, alpha, from);
        if (gameObject.transform.childCount > 0)
        {
            foreach (Transform child in transform)
            {
                QnElement childElement = child.GetComponent<QnElement>();
                if (childElement)
                {
                    childElement.GroupFadeIn(time, alpha, from);
                }
            }
        }
    }

    public void GroupFadeOut(float time = 0.3f, float alpha = 0)
    {
        // Children are handled before this element, and from is not passed on, so each fades from
        // its own current alpha.
        if (gameObject.transform.childCount > 0)
        {
            foreach (Transform child in transform)
            {
                QnElement childElement = child.GetComponent<QnElement>();
                if (childElement)
                {
                    childElement.GroupFadeOut(time, alpha);
                }
            }
        }
        FadeOut(time, alpha);
    }

    public void GroupShow()
    {
        // Shows children before this element, recursing only through children that carry a
        // QnElement.
        if (gameObject.transform.childCount > 0)
        {
            foreach (Transform child in transform)
            {
                QnElement childElement = child.GetComponent<QnElement>();
                if (childElement)
                {
                    childElement.GroupShow();
                }
            }
        }
        Show();
    }

    public void GroupHide()
    {
        // Hides children before this element. Hide deactivates each one, so the whole subtree ends
        // inactive.
        if (gameObject.transform.childCount > 0)
        {
            foreach (Transform child in transform)
            {
                QnElement childElement = child.GetComponent<QnElement>();
                if (childElement)
                {
                    childElement.GroupHide();
                }
            }
        }
        Hide();
    }

    public void AnimateScale(float time, float scale, bool boomerang = false, System.Action callback = null)
    {
        // Stopping the old coroutine leaves _scaleEnumActive as it was and drops the old callback.
        if (_scaleRoutine != null)
        {
            StopCoroutine(_scaleRoutine);
        }
        _scaleRoutine = StartCoroutine(ScaleEnumerator(time, scale, boomerang, callback));
    }

    public void AnimateShaderValue(float time, int propertyId, float value)
    {
        // Restarts the shader tween from the property's current value, so a stopped tween's
        // partial value becomes the new start.
        if (_shaderValueRoutine != null)
        {
            StopCoroutine(_shaderValueRoutine);
        }
        _shaderValueRoutine = StartCoroutine(ShaderValueEnumerator(time, propertyId, value));
    }

    public void AnimateMove(float time, Vector3 pos, bool x = true, bool y = true, bool z = false)
    {
        // The default flags move x and y only, keeping the current z.
        if (_moveRoutine != null)
        {
            StopCoroutine(_moveRoutine);
        }
        _moveRoutine = StartCoroutine(MoveEnumerator(time, pos, x, y, z));
    }

    public void AnimateRotate(float time, Quaternion rotation)
    {
        // The new rotation starts from wherever the stopped one left the transform.
        if (_rotateRoutine != null)
        {
            StopCoroutine(_rotateRoutine);
        }
        _rotateRoutine = StartCoroutine(RotateEnumerator(time, rotation));
    }

    public AnimationClip GetAnimationClip(string name)
    {
        // Without an Animator this returns null silently. Otherwise it searches the controller's
        // clips by exact name, and on a miss it logs an error and returns null. A
        // runtimeAnimatorController must be assigned.
        if (!_animator)
        {
            return null;
        }
        foreach (AnimationClip clip in _animator.runtimeAnimatorController.animationClips)
        {
            if (clip.name == name)
            {
                return clip;
            }
        }
        Debug.LogError("ERROR! No animation clip available by name: " + name);
        return null;
    }

    // NORMAL ANIMATE

    public float Animate(int index, float speed = 1.0f, float startTime = Mathf.NegativeInfinity, float duration = 0)
    {
        // Builds "anim_" plus the index padded to at least two digits: 7 gives "anim_07", 12 gives
        // "anim_12" and 123 gives "anim_123". Input is then disabled for the returned number of
        // seconds.
        string zeroPad = index < 10 ? "0" : string.Empty;
        string animName = "anim_" + zeroPad + index;
        float retVal = AnimateFx(animName, speed, startTime, duration);
        TGlobalSingleton<QnGame>.Instance.DisableInputFor(retVal);
        return retVal;
    }

    public float Animate(string name, float speed = 1.0f, float startTime = Mathf.NegativeInfinity, float duration = 0)
    {
        // Same as the index overload, but with the clip name given directly.
        float retVal = AnimateFx(name, speed, startTime, duration);
        TGlobalSingleton<QnGame>.Instance.DisableInputFor(retVal);
        return retVal;
    }

    public float Animate(AnimationClip clip, float speed = 1.0f, float startTime = Mathf.NegativeInfinity, float duration = 0)
    {
        // Same, with the clip itself, and without the name lookup.
        float retVal = AnimateFx(clip, speed, startTime, duration);
        TGlobalSingleton<QnGame>.Instance.DisableInputFor(retVal);
        return retVal;
    }

    // FX ANIMATE

    public float AnimateFx(int index, float speed = 1.0f, float time = Mathf.NegativeInfinity, float duration = 0)
    {
        // Returns -2 when there is no Animator, which callers can tell apart from the -1
        // AnimateByClip returns for a missing clip.
        if (!_animator)
        {
            return -2.0f;
        }
        string zeroPad = index < 10 ? "0" : string.Empty;
        string animName = "anim_" + zeroPad + index;
        AnimationClip clip = GetAnimationClip(animName);
        return AnimateByClip(clip, speed, time, duration);
    }

    public float AnimateFx(string name, float speed = 1.0f, float time = Mathf.NegativeInfinity, float duration = 0)
    {
        if (!_animator)
        {
            return -2.0f;
        }
        AnimationClip clip = GetAnimationClip(name);
        return AnimateByClip(clip, speed, time, duration);
    }

    public float AnimateFx(AnimationClip clip, float speed = 1.0f, float time = Mathf.NegativeInfinity, float duration = 0)
    {
        if (!_animator)
        {
            return -2.0f;
        }
        return AnimateByClip(clip, speed, time, duration);
    }

    // ANIM BY CLIP

    private float AnimateByClip(AnimationClip clip, float speed = 1.0f, float time = Mathf.NegativeInfinity, float duration = 0)
    {
        // A null clip, as GetAnimationClip returns for a missing name, gives -1 without touching
        // the Animator.
        if (!clip)
        {
            return -1.0f;
        }
        float normalizedTime;
        float clipLength = clip.length;
        // Negative infinity means "play from the start". Otherwise the start time in seconds
        // becomes a normalised offset: a 2 s clip started at 0.5 s gives 0.25.
        if (time == Mathf.NegativeInfinity)
        {
            normalizedTime = 0;
        }
        else
        {
            normalizedTime = (1.0f / clipLength) * time;
        }
        _animator.enabled = true;
        SetAnimationSpeed(speed);
        // Play is skipped when the object is inactive in the hierarchy, but the Animator is still
        // enabled, the speed is still set and the wait is still returned.
        if (_animator.gameObject.activeInHierarchy)
        {
            _animator.Play(clip.name, -1, normalizedTime);
        }
        // A pause is scheduled only if it lands before the clip's remaining length. For a 2 s clip
        // from the start with duration 1.5, PauseAnimation runs after 1.5 s. Invoke counts
        // unscaled clip seconds here, while the return value divides by speed.
        if (duration > 0 && duration < clipLength * (1 - normalizedTime))
        {
            Invoke("PauseAnimation", duration);
        }
        // The returned value is the number of seconds to wait, scaled by speed. A 2 s clip at
        // speed 2 returns 1. With a start time, only the part of the clip after the normalized
        // offset normalizedTime remains.
        if (duration == 0)
        {
            if (time == Mathf.NegativeInfinity)
            {
                return clipLength / speed;
            }
            else
            {
                return clipLength * (1 - normalizedTime) / speed;
            }
        }
        return duration / speed;
    }

    public void PauseAnimation()
    {
        // A speed of 0 freezes the Animator on its current frame until ResumeAnimation or
        // SetAnimationSpeed sets a speed again.
        _animator.speed = 0.0f;
    }

    public float ResumeAnimation(float speed = 1.0f)
    {
        // Also blocks game input for the remaining time.
        float retVal = ResumeAnimationFx(speed);
        TGlobalSingleton<QnGame>.Instance.DisableInputFor(retVal);
        return retVal;
    }

    public float ResumeAnimationFx(float speed = 1.0f)
    {
        // The remaining time is the layer 0 state length times the unplayed fraction, divided by
        // speed. A 2 s state at normalised time 0.75 resumed at speed 1 returns 0.5.
        _animator.speed = speed;
        float currentTime = GetCurrentAnimationTime();
        return GetAnimationDuration() * (1 - currentTime) / speed;
    }

    private float GetCurrentAnimationTime()
    {
        // The modulo keeps only the current loop's fraction, so a looping state at 2.25 reports
        // 0.25.
        return _animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1;
    }

    private float GetAnimationDuration()
    {
        return _animator.GetCurrentAnimatorStateInfo(0).length;
    }

    public void SetAnimationSpeed(float speed)
    {
        if (!_animator)
        {
            return;
        }
        _animator.speed = speed;
    }

    public void RestartAnimation()
    {
        if (_animator != null)
        {
            // Replays the current layer 0 state from its first frame by its full path hash.
            int currentAnimationHash = _animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
            _animator.Play(currentAnimationHash, 0, 0f);
        }
    }

    public void AnimationTrigger(string triggerName)
    {
        if (_animator != null)
        {
            _animator.ResetTrigger(triggerName);
            _animator.SetTrigger(triggerName);
        }
    }

    public void AnimationTriggerReset(string triggerName)
    {
        if (_animator != null)
        {
            _animator.ResetTrigger(triggerName);
        }
    }

    public void AnimationBool(string boolName, bool value)
    {
        if (_animator != null)
        {
            _animator.SetBool(boolName, value);
        }
    }

    public void AnimationFloat(string floatName, float value)
    {
        if (_animator != null)
        {
            _animator.SetFloat(floatName, value);
        }
    }

    public void AnimationInteger(string intName, int value)
    {
        if (_animator != null)
        {
            _animator.SetInteger(intName, value);
        }
    }

    public void AnimationCrossFade(string animationName, float transitionDuration)
    {
        if (_animator != null)
        {
            _animator.CrossFade(animationName, transitionDuration);
        }
    }

    public void StopAnimation(string name)
    {
        if (_animator)
        {
        }
    }

    public void OnAnimationEventPlaySound(string soundName)
    {
        // Parses "name[:loop[:volume[:length]]]". For example, "door:true:0.5:2" gives loop true,
        // volume 0.5 and length 2. Missing parts keep the defaults false, 0.1 and 1. A part that
        // fails to parse becomes false or 0, since TryParse writes the default on failure. Five or
        // more parts match no case, so all defaults apply. The floats are parsed with the current
        // culture.
        string[] details = soundName.Split(':');
        string name = details[0];
        int count = details.Length;
        bool loop = false;
        float volume = 0.1f;
        float length = 1;
        switch (count)
        {
            case 2:
                if (details[1] != null)
                {
                    bool.TryParse(details[1], out loop);
                }
                break;
            case 3:
                if (details[1] != null)
                {
                    bool.TryParse(details[1], out loop);
                }
                if (details[2] != null)
                {
                    float.TryParse(details[2], out volume);
                }
                break;
            case 4:
                if (details[1] != null)
                {
                    bool.TryParse(details[1], out loop);
                }
                if (details[2] != null)
                {
                    float.TryParse(details[2], out volume);
                }
                if (details[3] != null)
                {
                    float.TryParse(details[3], out length);
                }
                break;
        }
        // length is passed for both of the last two parameters.
        TGlobalSingleton<QnAudio>.Instance.PlayEffect(name, loop, volume, length, length);
    }

    public void Serialize(int version, QnBinaryWriter writer, QnElement element)
    {
        // The element passed in, not necessarily this one, is what the save info writes.
        _elementSaveInfo.Serialize(version, writer, element);
    }

    public void Deserialize(int version, QnBinaryReader reader, QnElement element)
    {
        _elementSaveInfo.Deserialize(version, reader, element);
    }

    public void Wobble(float wobbleSpeed = 1, float wobbleStrength = 7, int wobbleAmount = 3)
    {
        // Stores the arguments in fields because the coroutine is started by name without
        // parameters. Stopping it by the same string halts an earlier wobble.
        _wobbleSpeed = wobbleSpeed;
        _wobbleStrength = wobbleStrength;
        _wobbleAmount = wobbleAmount;
        StopCoroutine("WobbleRoutine");
        StartCoroutine("WobbleRoutine");
    }

    private IEnumerator WobbleRoutine()
    {
        // Each frame, x and y change by wobbleSpeed / 100. The peak starts at the initial x plus
        // wobbleStrength / 100. The step is per frame, so the wobble runs faster at higher frame
        // rates.
        float speed = _wobbleSpeed / 100;
        Vector3 scale = transform.localScale;
        int wobbles = _wobbleAmount;
        float max = _initialScale.x + _wobbleStrength / 100;
        float min = _initialScale.x;
        // Even passes grow to max and odd passes shrink back to the initial x. With initial x 1,
        // strength 7 and amount 3, the peaks are 1.07, 1.035 and 1.0175.
        for (int i = 0; i < wobbles * 2; i++)
        {
            if (i % 2 == 0)
            {
                while (transform.localScale.x < max)
                {
                    scale.x += speed;
                    scale.y += speed;
                    transform.localScale = scale;
                    yield return null;
                }
                scale.x = max;
                scale.y = max;
            }
            else
            {
                while (transform.localScale.x > min)
                {
                    scale.x -= speed;
                    scale.y -= speed;
                    transform.localScale = scale;
                    yield return null;
                }
                scale.x = min;
                scale.y = min;
                // Halves the overshoot above the initial scale for the next grow pass.
                max = (max - _initialScale.x) / 2;
                max += _initialScale.x;
            }
            transform.localScale = scale;
            yield return null;
        }
        // Both x and y return to the initial x, leaving a uniform scale, while z stays as it was.
        scale.x = _initialScale.x;
        scale.y = _initialScale.x;
        transform.localScale = scale;
    }

    public void Flyaway(Vector3 target, float time)
    {
        // Stops any earlier fly-away, so a new target takes over from the current position.
        StopFlyaway();
        _flyawayRoutine = StartCoroutine(FlyawayEnumerator(target, time));
    }

    private IEnumerator FlyawayEnumerator(Vector3 target, float time)
    {
        // Keeps the current z, so the move happens in the XY plane. The loop uses t <= time and
        // then snaps to the target.
        target.z = transform.position.z;
        Vector3 start = transform.position;
        for (float t = 0; t <= time; t += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(start, target, t / time);
            yield return new WaitForEndOfFrame();
        }
        transform.position = target;
        yield return null;
    }

    public void StopFlyaway()
    {
        // Stops the stored fly-away coroutine but leaves the handle in place.
        if (_flyawayRoutine != null)
        {
            StopCoroutine(_flyawayRoutine);
        }
    }
}
