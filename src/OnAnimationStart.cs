using UnityEngine;

/// <summary>
/// This attribute declared with class methods notifies a TAnimationManager object
/// to call the specified method when an animation starts.
/// </summary>
[System.AttributeUsage (System.AttributeTargets.Method, AllowMultiple = true)]
public class OnAnimationStart : System.Attribute
{
	/// <summary>
	/// Takes no data: the marker alone selects the method, and repeats are allowed.
	/// </summary>
	public OnAnimationStart()
	{
	}
}
