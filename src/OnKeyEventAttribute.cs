using UnityEngine;

/// <summary>
/// This attribute defines a key code that may invoke the attached method.
/// </summary>
[System.AttributeUsage (System.AttributeTargets.Method, AllowMultiple = true)]
public class OnKeyEventAttribute : System.Attribute
{
	/// <summary>
	/// Stored once per attribute instance; AllowMultiple lets one method answer several keys.
	/// </summary>
	KeyCode _keyCode;
	public OnKeyEventAttribute(KeyCode keyCode)
	{
		_keyCode = keyCode;
	}
	public KeyCode GetKeyCode()
	{
		return _keyCode;
	}
}
