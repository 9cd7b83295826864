/*
 * Turns pointer drags on this object into one of three effects: moving its transform, scrubbing an
 * Animator clip frame, or setting a shader's _FillY value. PointerDown records where the pointer
 * grabbed the object, and PointerDrag derives a per-event velocity and applies it once a start
 * threshold is passed. PointerUp reports a tap or drag end to the main script and hands off to
 * Update, which keeps applying the decaying velocity as inertia or lets the object sink toward
 * minY in drop-down mode. ClampVelocity and ClampPosition enforce axis locks, speed and position
 * bounds and bouncing, and OnUpdatePos listeners get the position as percentages.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class QnAutoDrag : QnEvent
{
	//start pos offset
	public float verticalStartOffset = 0.0f;
	public float horizontalStartOffset = 0.0f;
	//limits velocity during dragging
	[Header("Velocity bounds:")]
	public bool useVelocityBounds = false;
	public float maxV;

	//dropping on release
	[Header("Descend on Release:")]
	public bool _dropDownOnRelease = false;
	
	[Header("Position bounds:")]
	//limits object within rect
	public bool bounceOfBounds = false;
	public bool usePositionBounds = false;
	public float minX;
	public float maxX;
	public float minY;
	public float maxY;

	[Header("Animation drag:")]
	public bool animationDrag;		//instead of dragging object will control animation playing using _velocity
	public QnElement animationObject;
	public bool reverseX;
	public bool reverseY;
	
	[Header("Shader drag:")]
	public bool shaderDrag;			//instead of dragging object will control the shader fill value
	public QnElement shaderObject;

	//props	
	private Animator _animator;
	private Vector3 _screenPoint; //на каком расстояти от камеры мы взяли обьект	
	private Vector3 _offset;		//дистанция от центра обьекта до точки взаимодействия
	private Vector3 _curScreenPoint; //сдвиг в скриновых коорд
	private Vector3 _curPosition; //текущая позиция в мирвоых
	
	[HideInInspector]
	public Vector3 _velocity = new Vector3();	
	private bool _underInertia = false;
	private  bool _dragging = false;

	private bool _invertInertiaX = false;
	private bool _invertInertiaY = false;
	
	private float _time = 0;
	private float _animPoint = 0;

	[HideInInspector]
	public float _verticalStartOffsetValue = 0;
	[HideInInspector]
	public float _horizontalStartOffsetValue = 0;

	/// <summary>
	/// While true and not dragging, Update lowers the object by dropDownSpeed each frame; a drag
	/// clears it, and a release sets it when _dropDownOnRelease is on.
	/// </summary>
	bool _controlDropDown = false;
	float _z;
	/// <summary>
	/// Set when a drag event arrives with more than one touch, so the next valid drag calls
	/// PointerDown first and rebases the grab.
	/// </summary>
	bool reinit = false;

	//global parameters
	[Header("Global parameters:")]
	public float smoothTime = 5f; //degree of interpolation
	public float inertiaFactor = 1f; //speed hand is dragged with
	public bool horizontalDrag = true;
	public bool verticalDrag = true;
	public float dropDownSpeed = -0.01f;
	public string animationName = string.Empty;
	public float animSpeedOffset = 25f;

	public float _shaderValue = 1f;
	private int _objectIndex = -1;
	/// <summary>
	/// Upper limit for _animPoint in PointerDown and the 100% mark for the animation percentages in
	/// SendPositionCallback.
	/// </summary>
	private float _animationEnd = 1f;

	public delegate void OnUpdatePosition (int index, Vector3 position, float percentX, float percentY);
	public event OnUpdatePosition OnUpdatePos;

	protected override void OnAwake()
	{
		_objectIndex = QnUtil.GetObjectIndex (gameObject.name);
		SetZ (transform.position.z);
		if (shaderObject == null) {
			shaderObject = gameObject.GetComponent<QnElement> ();
		}

		if (animationDrag) {
			if (animationObject != null) {
				_animator = animationObject.GetComponent<Animator> ();
				// Depth then follows the animated object, so ClampPosition pins z to its depth.
				SetZ(animationObject.transform.position.z);
			} else {
				_animator = this.GetComponent<Animator> ();
			}
		}
	}

	public void Start()
	{
		// Runs one press/release at start-up to initialize the grab fields; if enabled, the
		// release sends "PointerTap" and starts an inertia phase with zero velocity.
		PointerDown (null);
		PointerUp (null);
	}

	//serialization
	protected override void OnSerialize (int version, QnBinaryWriter writer)
	{
		// Field order must match OnDeserialize: _animPoint first, then _shaderValue.
		writer.WriteFloat (_animPoint);
		writer.WriteFloat (_shaderValue);
	}

	protected override void OnDeserialize (int version, QnBinaryReader reader)
	{
		_animPoint = reader.ReadFloat ();
		_shaderValue = reader.ReadFloat ();
	}

	public void SetBounds(float minX, float maxX, float minY, float maxY)
	{
		this.minX = minX;
		this.maxX = maxX;
		this.minY = minY;
		this.maxY = maxY;
	}

	public void SetZ(float z)
	{
		_z = z;
	}

	private Vector3 ClampVelocity(Vector3 v)
	{
		// Bounce flags, toggled by ClampPosition at a bound, flip the matching velocity component
		// so inertia heads back inward.
		if(bounceOfBounds) {
			if(_invertInertiaX) {
				v = new Vector3(-v.x, v.y, v.z);
			}
		}

		if(bounceOfBounds) {
			if(_invertInertiaY) {
				v = new Vector3(v.x, -v.y, v.z);
			}
		}
		
		// Only the length is capped: (3,4,0) with maxV 2.5 becomes (1.5,2,0), keeping its
		// direction.
		if(useVelocityBounds && (v.magnitude > maxV)) {		
			v = v.normalized * maxV;
		}
		
		if(!horizontalDrag) {
			v = new Vector3(0, v.y, v.z);
		}
		
		if(!verticalDrag) {
			v = new Vector3(v.x, 0, v.z);
		}

		return v;
		
	}
	
	public Vector3 ClampPosition(Vector3 v)
	{	
		// The flag flips on every call that finds the coordinate at or beyond a bound, not only on
		// the first crossing.
		if(bounceOfBounds) {
			if(v.x >= maxX || v.x <= minX) {
				_invertInertiaX = !_invertInertiaX;
			}
		}

		if(bounceOfBounds) {
			if(v.y >= maxY || v.y <= minY) {
				_invertInertiaY = !_invertInertiaY;
			}
		}

		if(usePositionBounds) {
			v = new Vector3(Mathf.Clamp(v.x, minX, maxX), Mathf.Clamp(v.y, minY, maxY), v.z);
		}
		
		// A locked axis keeps the transform's current coordinate rather than the incoming one.
		if(!horizontalDrag) {
			v = new Vector3(transform.position.x, v.y, v.z);
		}
		
		if(!verticalDrag) {
			v = new Vector3(v.x, transform.position.y, v.z);
		}

		// Depth is forced to _z, set at wake-up or through SetZ.
		v.z = _z;	

		return v;
	}

	
	protected virtual void Update()
	{
		//применяем инерцию
		if(_underInertia && (_time <= smoothTime) && IsEnabled()) {
			if(shaderDrag) {
				if((shaderObject != null) && (shaderObject._renderer.material.HasProperty("_FillY"))){
					shaderObject._renderer.material.SetFloat("_FillY", _shaderValue);
				}				
			}  else if(animationDrag) {
				if(verticalDrag) {
					if(reverseY) {
						_animPoint += (_velocity.y * inertiaFactor);
					} else {
						_animPoint += (-_velocity.y * inertiaFactor);
					}
				}
				
				if(horizontalDrag) {
					if(reverseX) {
						_animPoint += (-_velocity.x * inertiaFactor);
					} else {
						_animPoint += (_velocity.x * inertiaFactor);
					}
				}
				if(shaderDrag) {
					_shaderValue += _velocity.x;
				}
				
				if(animationDrag && (animationName != string.Empty) && _animator) {
					// Playing at normalized time _animPoint with speed 0 holds the clip on that
					// frame, so the drag value acts as a scrub position.
					_animator.Play(animationName, -1, _animPoint);
					_animator.speed = 0;
				}
			} else { //usual drag
				// Velocity is limited first, then the resulting position is bounded and
				// axis-locked.
				transform.position += ClampVelocity(_velocity);
				transform.position = ClampPosition(transform.position);
			}

			// Lerp clamps _time to 0..1, so decay grows each frame: at _time 0.5 the velocity
			// halves in that frame, and from _time 1 it is zero though the phase lasts until
			// smoothTime (5 by default).
			_velocity = Vector3.Lerp(_velocity, Vector3.zero, _time);
			_time += Time.smoothDeltaTime;
			SendPositionCallback();

		} else {
			// Outside inertia, bounce flags and the timer reset, so the next release decays from
			// full velocity.
			_invertInertiaX = false;
			_invertInertiaY = false;
			_underInertia = false;
			_time = 0;

			if(!_dragging && IsEnabled() && _controlDropDown) {
				// Moves by dropDownSpeed per frame (-0.01 by default, so downward) while y is
				// above minY; the callback fires every frame this mode is on, even once it stops
				// moving.
				if(transform.position.y > minY) {
					Vector3 pos = transform.position;
					pos.y = pos.y + dropDownSpeed;
					transform.position = ClampPosition(pos);
				}
			 	SendPositionCallback();
			}
		}

	}

	private void SendPositionCallback()
	{
		if(OnUpdatePos != null) {
			// InverseLerp clamps to 0..1, so results stay within 0-100: with minX 0 and maxX 2, x
			// 0.5 gives 25.
			float percentX = Mathf.InverseLerp(minX, maxX, transform.position.x) * 100;
			float percentY = Mathf.InverseLerp(minY, maxY, transform.position.y) * 100;
			
			if(animationDrag) {
				// Animation drag reports the clip position on both axes: _animPoint 0.3 with
				// _animationEnd 1 gives 30.
				percentX = Mathf.InverseLerp(0, _animationEnd, _animPoint) * 100;
				percentY = Mathf.InverseLerp(0, _animationEnd, _animPoint) * 100;
			}

			OnUpdatePos(_objectIndex, transform.position, percentX, percentY);
		}
	}

	//pointer events
	//==========================================================================
	public override void PointerDown (PointerEventData eventData)
	{		
		if(IsEnabled() == true) {
			// Needs exactly one touch, or any mouse; with a mouse present the touch count is not
			// checked.
			if(Input.touchCount == 1 || Input.mousePresent)	{
				reinit = false;

				if(_animator && !animationDrag) {			
					_animator.enabled = false;
				}

				_verticalStartOffsetValue = 0;
				_horizontalStartOffsetValue = 0;
				_screenPoint = Camera.main.WorldToScreenPoint(gameObject.transform.position);           //расстояние от камеры до обьекта по оси z
				_offset = gameObject.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, _screenPoint.z)); // находим дистанцию до центра обьекта в мировых координатах		
				_underInertia = false;
				_dragging = false;
				
				// Values that inertia pushed out of range are brought back before the new drag:
				// _animPoint to 0.._animationEnd and _shaderValue to 0..1.
				_animPoint = Mathf.Clamp(_animPoint, 0, _animationEnd);
				_shaderValue = Mathf.Clamp(_shaderValue, 0, 1);
				
				_curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _screenPoint.z);
				// Starting _curPosition at the grab point makes the first PointerDrag delta
				// measure only movement since the press.
				_curPosition = Camera.main.ScreenToWorldPoint(_curScreenPoint) + _offset;  //текущая позиция с учетом дистанции
			}
		}
	}

	public override void PointerDrag (PointerEventData e)
	{
		if(IsEnabled() == true) {
			if(Input.touchCount == 1 || Input.mousePresent)	{
				if(reinit) {
					// After a multi-touch interruption the grab is rebased, so the jump between
					// fingers does not count as movement.
					PointerDown(null);
				}

				_controlDropDown = false;

				Vector3 lastPosition = _curPosition;
				_curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _screenPoint.z);							
				_curPosition = Camera.main.ScreenToWorldPoint(_curScreenPoint) + _offset;  //текущая позиция с учетом дистанции			
				_velocity = (_curPosition - lastPosition) * inertiaFactor;	//считаем вектор скорости с учетом места захвата и speed инерции
										
				// dif is the reverse of the movement; with animSpeedOffset 25, a 0.4-unit move
				// down without reverseY adds 0.4/100*25 = 0.1 to _animPoint, and moving right adds
				// likewise, while the reverse flags swap the sign.
				Vector3 dif = (lastPosition - _curPosition);

				if(verticalDrag) {
					if(reverseY) {
						_animPoint += (-dif.y / 100 * animSpeedOffset);
					} else {
						_animPoint += (dif.y / 100 * animSpeedOffset);
					}
					
					// _shaderValue rises by dif.y, so it grows as the pointer moves down, unscaled
					// by animSpeedOffset.
					_shaderValue -= (-dif.y);
				}

				if(horizontalDrag) {
					if(reverseX) {
						_animPoint += (dif.x / 100 * animSpeedOffset);
					} else {
						_animPoint += (-dif.x / 100 * animSpeedOffset);
					}
				}
				
				//start position trigger
			
				if(!_dragging && (lastPosition != Vector3.zero)) {
					_verticalStartOffsetValue += _velocity.y;
					_horizontalStartOffsetValue += _velocity.x;
				}
				
					// A threshold of 0 is off; with verticalStartOffset 0.5, an accumulated 0.3
					// keeps the drag from starting and 0.6 starts it, and when both thresholds are
					// set both must be exceeded.
					bool triggerStart = true;

					if((verticalStartOffset > 0) && (_verticalStartOffsetValue <= verticalStartOffset) && (_verticalStartOffsetValue >= -verticalStartOffset)) {
						//we didn't reach needed value
						triggerStart = false;
					}
					
					if((horizontalStartOffset > 0) && (_horizontalStartOffsetValue <= horizontalStartOffset) && (_horizontalStartOffsetValue >= -horizontalStartOffset)) {
						//we didn't reach needed value
						triggerStart = false;
					}			
					
					// Once started, _dragging stays true until PointerUp, so later events skip the
					// threshold test.
					if(_dragging || triggerStart) {
						_dragging = true;
						if(animationDrag && (animationName != string.Empty)) {
							if(_animator) {
								_animator.Play(animationName, -1, _animPoint);
								_animator.speed = 0;
							}
						} else if(shaderDrag) {
							if((shaderObject != null) && (shaderObject._renderer.material.HasProperty("_FillY"))) {
								_shaderValue = Mathf.Clamp(_shaderValue, 0, 1);
								shaderObject._renderer.material.SetFloat("_FillY", _shaderValue);
							}	
						} else {
							transform.position = ClampPosition(_curPosition);
						}
	
						SendPositionCallback();
					}
					return;
				}
			}

		// Reached when disabled or when the touch/mouse check fails; more than one touch marks the
		// grab for rebasing.
		if(Input.touchCount > 1) {
			if(!reinit) {
				reinit = true;
			}	
		}
	}

	public override void PointerUp (PointerEventData e)
	{
		if(IsEnabled() == true) {
			if(!_dragging) {
				// A release without a started drag counts as a tap, including presses that never
				// passed the start threshold.
				SendEventToMainScript("PointerTap");
			} else {
				SendEventToMainScript("DragEnd");
			}

			_underInertia = true;
			_dragging = false;
			// Drop-down replaces inertia: the object starts sinking instead of coasting.
			if(_dropDownOnRelease) {
				_controlDropDown = true;
				_invertInertiaX = false;
				_invertInertiaY = false;
				_underInertia = false;
				_dragging = false;
				_time = 0;
			}

		}
	}
	
	//===================================================
	//end of pointer events

	public void StartDropping()
	{
		// Also sets _dropDownOnRelease, so later releases keep dropping instead of coasting.
		_controlDropDown = true;
		_dropDownOnRelease = true;
	}

	public bool IsUnderInertia()
	{
		return _underInertia;
	}

	public bool IsDragging()
	{
		return _dragging;
	}
}
