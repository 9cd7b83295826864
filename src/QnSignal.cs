/*
 * Plain mutable data holder with a state, scene and signal names, string parameter and timeout.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class QnSignal {
	public int    _state      = 0;
	public string _sceneName;
	public string _signalName;
	public string _stringParam;
	public float  _timeout    = 0;
}
