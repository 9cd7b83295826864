using UnityEngine;

/// <summary>
/// A component that already exists somewhere, inactive ones included. It is never created, so
/// Instance is null until one is there.
/// </summary>
public class TPlainSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				foreach (T found in Resources.FindObjectsOfTypeAll<T>())
				{
					// Prefab assets have no valid scene; only live objects count.
					if (found.gameObject.scene.IsValid())
					{
						_instance = found;
						break;
					}
				}
			}
			return _instance;
		}
	}
}
