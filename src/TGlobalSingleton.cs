using UnityEngine;

/// <summary>
/// A game-wide component. Instance returns the live one, inactive ones included, or creates a
/// GameObject carrying it that survives scene loads.
/// </summary>
public class TGlobalSingleton<T> : MonoBehaviour where T : MonoBehaviour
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
			if (_instance == null)
			{
				GameObject holder = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(holder);
				_instance = holder.AddComponent<T>();
			}
			return _instance;
		}
	}
}
