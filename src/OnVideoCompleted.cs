using UnityEngine;

/// <summary>
/// This attribute declared with class methods marks the method to call
/// when the named video is done.
/// </summary>
[System.AttributeUsage (System.AttributeTargets.Method, AllowMultiple = true)]
public class OnVideoCompleted : System.Attribute
{
	public string _videoObjectName;
	/// <summary>
	/// Names the video object whose completion triggers the marked method; AllowMultiple permits
	/// several videos.
	/// </summary>
	public OnVideoCompleted(string videoObjectName)
	{
		_videoObjectName = videoObjectName;
	}
	public string GetVideoObjectName()
	{
		return _videoObjectName;
	}
}
