using UnityEngine;

/// <summary>
/// A scene-level component. It registers in Awake, so it stays reachable after its object
/// deactivates itself; one that never woke up is found among the inactive objects.
/// </summary>
public abstract class TSingleton<T> : QnEvent where T : QnEvent
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = TPlainSingleton<T>.Instance;
			}
			return _instance;
		}
	}

	protected override void OnAwake()
	{
		_instance = this as T;
	}
}
