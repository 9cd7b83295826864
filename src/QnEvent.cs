/*
 * Abstract base component that turns Unity EventSystem pointer and drag callbacks into a gated
 * event pipeline for the QnElement on the same object. Most handlers first ask AllowPropagation,
 * then update the glow and pressed highlights, call virtual hooks for subclasses, raise C# events
 * and actions, and forward named messages to the current scene script through SendMessage. A
 * three-state lifecycle turns the object's 3D and 2D colliders on or off, and it is written and
 * restored by Serialize and Deserialize. Callback names are built in Awake from the converted
 * object name, so Awake must run before any message is sent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;
using System.Text.RegularExpressions;




[RequireComponent(typeof (QnElement))]
public abstract class QnEvent : QnBehaviour,
IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler,
IBeginDragHandler, IEndDragHandler, IDragHandler {

	
	/// <summary>
	/// COMPLETED is terminal: Enable, Disable and Complete all refuse to leave it and only log a
	/// warning.
	/// </summary>
	public enum EventState
	{
		DISABLED,
		ENABLED,
		COMPLETED
	};
	
	[Header ("Event properties")]
	public EventState currentState = EventState.ENABLED;
	/// <summary>
	/// Maps event type keys to scene-script method names; Add throws on a duplicate key, so it must
	/// be filled exactly once.
	/// </summary>
	public Dictionary<string, string> callbackNames = new Dictionary<string, string>();
	public bool sendScriptCallbacks = true;
	public bool playSoundEffect = true;
	public string soundEffectName = string.Empty;
	
	
	
	/// <summary>
	/// Filled lazily by SetColliderState on first use, so colliders added to the object later are
	/// not switched.
	/// </summary>
	private Collider[] _colliders;
	private Collider2D[] _colliders2d;
	
	protected string _objectNameCamelCase;
	
	protected QnElement _element;
	
	
	public delegate void PointerDownDelegate(GameObject go);
	public delegate void PointerUpDelegate(GameObject go);
	public delegate void PointerEnterDelegate(GameObject go);
	public delegate void PointerEventDelegate(GameObject go, PointerEventData e);
	public event PointerDownDelegate OnPointerDownEvent;
	public event PointerUpDelegate OnPointerUpEvent;
	public event PointerEnterDelegate OnPointerEnterEvent;
	public event PointerEventDelegate OnStartDragingEvent;
	public event PointerEventDelegate OnDragingEvent;
	public event PointerEventDelegate OnEndDragingEvent;
	
	
	public UnityEvent OnClick;
	
	
	public System.Action PointerUpAction;
	public System.Action PointerDownAction;
	
	/// <summary>
	/// Glow appears on hover while no press is active; pressed appears after a release that follows
	/// a press.
	/// </summary>
	public QnElement glow;
	public QnElement pressed;
	
	
	#region Properties
	public QnElement Element { get { return _element; } }
	
	#endregion
	
	
	
	
	
	#region MonoBehaviour functions

	void Awake()
	{
		
		// Disable runs here before _element is assigned, so an OnDisable override that reads
		// Element sees null at this point.
		if (currentState == EventState.DISABLED) Disable();
		
		_objectNameCamelCase = QnUtil.ConvertUpperCase(gameObject.name);

		GenerateCallbackNames();
		
		if (glow) glow.Hide(0f, true);
		if (pressed) pressed.Hide(0f, true);
		
		_element = GetComponent<QnElement>();
		
		OnAwake();
	}

	protected virtual void OnAwake() {}
	#endregion
	
	
	
	
	
	
	#region Serialization
	
	public override void Serialize(int version, QnBinaryWriter writer)
	{
		base.Serialize(version, writer);
		
		// The state follows the base data and comes before subclass data; Deserialize reads in the
		// same order, so both sides must change together.
		writer.WriteInt((int)currentState);

		OnSerialize(version, writer);
	}
	
	public override void Deserialize(int version, QnBinaryReader reader)
	{
		base.Deserialize(version, reader);
		
		currentState = (EventState)reader.ReadInt();
		
		
		// Re-applying the restored state through Enable or Disable makes the colliders match it
		// again.
		if (currentState == EventState.DISABLED)
		{
			Disable();
		}
		else if (currentState == EventState.ENABLED)
		{
			Enable();
		}
		else if (currentState == EventState.COMPLETED)
		{
			// Disable() only runs when the state is not COMPLETED
			currentState = EventState.DISABLED;
			Disable();
			currentState = EventState.COMPLETED;
		}
		
		OnDeserialize(version, reader);
	}
	
	protected override void OnSerialize(int version, QnBinaryWriter writer) {}
	
	protected override void OnDeserialize(int version, QnBinaryReader reader) {}

	#endregion




	/// <summary>
	/// With a converted name of "Door", "PointerDown" maps to "OnDoorPointerDown", while the two
	/// global entries map to unprefixed names.
	/// </summary>
	private void GenerateCallbackNames()
	{
		string prefix = "On" + _objectNameCamelCase;

		// global callbacks
		callbackNames.Add("OnShake", "OnShake");
		callbackNames.Add("OnTilt", "OnTilt");

		// per element callbacks
		callbackNames.Add("AnimationFinished", prefix + "AnimationFinished");
		
		callbackNames.Add("PointerDown", prefix + "PointerDown");
		callbackNames.Add("PointerUp", prefix + "PointerUp");
		callbackNames.Add("PointerHold", prefix + "PointerHold");
		
		callbackNames.Add("PointerDrag", prefix + "PointerDrag");
		
		callbackNames.Add("PointerEnter", prefix + "PointerEnter");
		callbackNames.Add("PointerExit", prefix + "PointerExit");
		callbackNames.Add("PointerOver", prefix + "PointerOver");
		
		callbackNames.Add("PointerTap", prefix + "PointerTap");
		callbackNames.Add("DragEnd", prefix + "DragEnd");
		
		callbackNames.Add("TapGesture", prefix + "TapGesture");
		
		callbackNames.Add("SwipeGesture", prefix + "SwipeGesture");
		callbackNames.Add("SwipeUp", prefix + "SwipeUp");
		callbackNames.Add("SwipeDown", prefix + "SwipeDown");
		callbackNames.Add("SwipeLeft", prefix + "SwipeLeft");
		callbackNames.Add("SwipeRight", prefix + "SwipeRight");
		
		callbackNames.Add("PinchGesture", prefix + "PinchGesture");
	}
	
	
	/// <summary>
	/// Switching the colliders off takes the object out of physics-based pointer raycasts; the
	/// OnDisable hook runs afterwards.
	/// </summary>
	public virtual void Disable()
	{
		if (currentState != EventState.COMPLETED)
		{
			currentState = EventState.DISABLED;
			SetColliderState(false);
			OnDisable();
		}
		else
		{
			Debug.LogWarning("[QnEvent] " + this.name + " - trying to Disable() already completed event.");
		}
		
	}

	public virtual void Enable()
	{
		if (currentState != EventState.COMPLETED)
		{
			currentState = EventState.ENABLED;
			SetColliderState(true);
			OnEnable();

		}
		else
		{
			Debug.LogWarning("[QnEvent] " + this.name + " - trying to Enable() already completed event.");
		}
		
	}

	/// <summary>
	/// Disable has to run while the state is still not COMPLETED, because afterwards it would
	/// refuse and leave the colliders on.
	/// </summary>
	public virtual void Complete()
	{
		if (currentState != EventState.COMPLETED)
		{
			Disable();
			currentState = EventState.COMPLETED;
		}
		else
		{
			Debug.LogWarning("[QnEvent] " + this.name + " - trying to Complete() already completed event.");
		}
		
	}

	protected virtual void OnEnable() {}
	protected virtual void OnDisable() {}

	
	
	
	

	/// <summary>
	/// GetComponents gives an empty array when there are none, so the loops then do nothing.
	/// </summary>
	private void SetColliderState(bool state)
	{
		if(_colliders2d == null)
			_colliders2d = gameObject.GetComponents<Collider2D>();
		
		if(_colliders == null)
			_colliders = gameObject.GetComponents<Collider>();
		
		if(_colliders != null)
		{
			for(int i=0; i < _colliders.Length; i++)
			{
				_colliders[i].enabled = state;
			}
		}
		
			
		if(_colliders2d != null)
		{
			for(int i=0; i < _colliders2d.Length; i++)
			{
				_colliders2d[i].enabled = state;
			}
		}
	}
	
	public bool IsEnabled()
	{
		return (currentState == EventState.ENABLED);
	}

	public bool IsCompleted()
	{
		return (currentState == EventState.COMPLETED);
	}
	
	/// <summary>
	/// When QnUtil.GetObjectIndex returns non-zero, every non-letter character is removed from the
	/// name, so "OnItem_3PointerDown" becomes "OnItemPointerDown", and the index is passed as the
	/// argument. Otherwise the full name is sent with no argument. An unknown type key throws, and
	/// a missing receiver method is ignored.
	/// </summary>
	protected void SendEventToMainScript(string type)
	{
		if (sendScriptCallbacks)
		{
			int objectIndex = QnUtil.GetObjectIndex(gameObject.name);

			if (objectIndex != 0)
			{
				string callbackName = Regex.Replace(callbackNames[type], "[^a-zA-Z]", string.Empty);

				if (game != null && game.CurrentSceneScript != null)
				{
					game.CurrentSceneScript.SendMessage(callbackName, objectIndex, SendMessageOptions.DontRequireReceiver);
				}
			}
			else if (game != null && game.CurrentSceneScript != null && callbackNames != null && callbackNames[type] != null)
			{
				game.CurrentSceneScript.SendMessage(callbackNames[type], SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public bool InputEnabled()
	{
		return true;
	}

	public virtual void PointerUp(PointerEventData e) {}

	public virtual void PointerDown(PointerEventData e) {}

	public virtual void PointerEnter() {}
	
	public virtual void PointerExit() {}
	
	public virtual void PointerClick() {}
	
	public virtual void PointerDrag(PointerEventData e) {}
	
	public virtual void PointerDragBegin(PointerEventData e) {}
	
	public virtual void PointerDragEnd() {}

	public virtual void PointerHold() {}
	
	public virtual void SwipeUp() {}
	
	public virtual void SwipeDown() {}
	
	public virtual void SwipeLeft() {}
	
	public virtual void SwipeRight() {}
	
	/// <summary>
	/// Unlike SendEventToMainScript, this requires game and its current scene script to be set and
	/// does not consult AllowPropagation.
	/// </summary>
	public virtual void Tilt(Vector3 tilt)
	{
		if (sendScriptCallbacks)
		{
			game.CurrentSceneScript.SendMessage(callbackNames["OnTilt"], tilt, SendMessageOptions.DontRequireReceiver);	
		}
	}
	
	public virtual void AnimationFinished()
	{
		if (sendScriptCallbacks)
		{
			game.CurrentSceneScript.SendMessage(callbackNames["AnimationFinished"], SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Gated like the pointer handlers, so holds on disabled objects or during blocked input send
	/// nothing.
	/// </summary>
	protected virtual void OnPointerHold()
	{
		if (AllowPropagation())
		{
			SendEventToMainScript("PointerHold");
		}
	}

	protected virtual void OnShake()
	{
		if (AllowPropagation() && sendScriptCallbacks)
		{
			game.CurrentSceneScript.SendMessage("OnShake", SendMessageOptions.DontRequireReceiver);	
		}
	}
	
	/// <summary>
	/// While a tutorial event name is set, only the object with exactly that name passes, whatever
	/// its state or the game's input flag. Otherwise the object must be ENABLED with input not
	/// disabled. Without a game, nothing passes.
	/// </summary>
	private bool AllowPropagation()
	{
		if (game != null)
		{
			if(TGlobalSingleton<QnGlobals>.Instance.tutorialEvent != string.Empty)
			{
				return this.name == TGlobalSingleton<QnGlobals>.Instance.tutorialEvent;
			}
			else
			{
				return IsEnabled() && game.disabledInput == false;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Counts presses since the last release, click or exit; the highlight logic reads it to tell
	/// whether a press is in progress.
	/// </summary>
	int clickCount;
	public void OnPointerDown(PointerEventData eventData)
	{
		if (AllowPropagation())
		{
			clickCount++;
			PointerDown(eventData);

			if (OnPointerDownEvent != null) OnPointerDownEvent(gameObject);
			if (PointerDownAction != null) PointerDownAction();

			SendEventToMainScript("PointerDown");
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (AllowPropagation())
		{
			// Clears the tutorial gate on release unless a scroll tutorial is running, so the
			// normal enabled and input checks apply again.
			if(TPlainSingleton<QnHudController>.Instance.scrollTutorial == false)
				TGlobalSingleton<QnGlobals>.Instance.tutorialEvent = string.Empty;
			
			if (playSoundEffect) PlayEffect();
			
			if (glow) glow.Hide(0f, true);
			// The pressed highlight shows on a release still over the element (no exit since the
			// press) and stays visible until a click or exit hides it.
			if (pressed && clickCount > 0) pressed.FadeIn(0.1f, 1f, -1f);
			
			PointerUp(eventData);
			
			if (OnPointerUpEvent != null) OnPointerUpEvent(gameObject);
			if (PointerUpAction != null) PointerUpAction();
			
			// The reset comes after the hooks and listeners run, so PointerUp overrides still see
			// the press count.
			clickCount = 0;
			
			SendEventToMainScript("PointerUp");
		}
	}
	
	/// <summary>
	/// Hides both highlights and invokes the UnityEvent before the PointerClick hook; no
	/// scene-script message is sent for a click.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		if (AllowPropagation())
		{
			if (glow) glow.Hide(0f, true);
			if (pressed) pressed.Hide(0f, true);

			clickCount = 0;
			
			if (OnClick != null) OnClick.Invoke();
			PointerClick();
		}
	}
	

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (AllowPropagation())
		{
			if (clickCount == 0 && glow) glow.Show(1f);

			PointerEnter();
			SendEventToMainScript("PointerEnter");
		}
		// Enter listeners fire even when propagation is blocked, as the start-drag and drag
		// listeners do below.
		if (OnPointerEnterEvent != null) OnPointerEnterEvent(gameObject);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (AllowPropagation())
		{
			// Glow is hidden only when no press is active; a started press fades the pressed
			// highlight out instead, and leaving cancels it.
			if (glow && clickCount == 0) glow.Hide(0f, true);
			if (pressed && clickCount > 0) pressed.FadeOut(0.1f, 0f, -1f, true);
			clickCount = 0;
			
			PointerExit();
			SendEventToMainScript("PointerExit");
		}
	}
	
	#region IDragHandler implementation

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (AllowPropagation())
		{
			PointerDragBegin(eventData);
		}
		if (OnStartDragingEvent != null) OnStartDragingEvent(gameObject, eventData);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		// Not gated, so the drag-end hook and listeners run even if input became blocked during
		// the drag.
		PointerDragEnd();
		if (OnEndDragingEvent != null) OnEndDragingEvent(gameObject, eventData);
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (AllowPropagation())
		{
			PointerDrag(eventData);
			SendEventToMainScript("PointerDrag");
		}
		if (OnDragingEvent != null) OnDragingEvent(gameObject, eventData);
	}
	#endregion




	/// <summary>
	/// Falls back to "button_press" when no sound name is set.
	/// </summary>
	public virtual void PlayEffect()
	{
		if(soundEffectName == string.Empty)
			audioSystem.PlayEffect("button_press", false,0.1f);
		else
			audioSystem.PlayEffect(soundEffectName, false,0.1f);
		
	}

	
}
