/*
 * Runs a step-by-step sequence over this object's children whose names start with "ct_", enabling
 * one at a time, then enables the "item_" child. StartCT begins it, each Next fades and completes
 * the current step and enables the next, and after the last step FinishCT notifies the current
 * scene script through SendMessage.
 */
using UnityEngine;
using System.Collections.Generic;

public class QnClickThrough : MonoBehaviour {

	private List<QnElement> _cts;
	private QnElement _item;
	private int _currentIndex;
	private bool _finished;

	public QnElement ActiveObject {
		get {
			if(_finished) {
				return _item;
			}

			return _cts[_currentIndex];
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		// Setup runs once; StartCT calls Start itself when the sequence begins before Unity has
		// called it.
		if(_cts == null) {
			_cts = new List<QnElement>();
			for(int i = 0; i < transform.childCount; i++) {
				if(transform.GetChild(i).name.StartsWith("ct_")) {
					_cts.Add(transform.GetChild(i).GetComponent<QnElement>());
					_cts[_cts.Count - 1]._event.Disable();
				}

				if(transform.GetChild(i).name.StartsWith("item_")) {
					_item = transform.GetChild(i).GetComponent<QnElement>();
					if(_item == null) {
						Debug.LogError("QnCT: pickable item is missing QnElement");
					} else {
						_item._event.Disable();
					}
				}
				_finished = false;
			}
		}
	}

	//start CT sequence
	public void StartCT()
	{
		if(_cts == null) {
			Start();
		}

		_currentIndex = 0;
		SetCT();
	}
	
	public void SetCT()
	{
		//deactivate previous
		if(_currentIndex > 0) {
			_cts[_currentIndex-1]._event.Complete();
		}

		if(_currentIndex < _cts.Count) {
			_cts[_currentIndex].Activate();
			_cts[_currentIndex]._event.Enable();
		}
	}

	public void Next()
	{ 
		_cts[_currentIndex].FadeOut(0.3f, 0);
		_cts[_currentIndex]._event.Complete();
		_currentIndex++;
		SetCT();
		
		if(_currentIndex == _cts.Count) {
			FinishCT();
		}
	}

	public void FinishCT()
	{
		if(_item) {
			_item._event.Enable();
		}
		_finished = true;
		// The message name is built from this object's name through QnUtil.ConvertUpperCase;
		// DontRequireReceiver means a missing handler is not an error.
		TGlobalSingleton<QnGame>.Instance.CurrentSceneScript.SendMessage ("On" + QnUtil.ConvertUpperCase(gameObject.name) + "Finished", SendMessageOptions.DontRequireReceiver);
	}	
}
