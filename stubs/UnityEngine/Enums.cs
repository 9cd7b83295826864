// Stand-in for the Unity engine: the enums the game compares against, with Unity's values.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		WSAPlayerX86 = 18,
		WSAPlayerARM = 20
	}

	public enum KeyCode
	{
		None = 0,
		RightShift = 303,
		RightAlt = 307
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0
	}
}
