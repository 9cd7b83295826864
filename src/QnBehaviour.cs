using UnityEngine;

public class QnBehaviour : MonoBehaviour, QnSerializable
{
	[HideInInspector]
	public bool _serialized;
	
	/// <summary>
	/// The audio system is a singleton that provides basic functionality.
	/// </summary>
	/// <value>The audio system.</value>
	protected QnAudio audioSystem
	{
		// Each access fetches the singleton again; nothing is cached in this object.
		get { return TGlobalSingleton<QnAudio>.Instance; }
	}
	
	/// <summary>
	/// The hud is a singleton that provides basic functionality.
	/// </summary>
	/// <value>The hud.</value>
	protected QnHudController hud
	{
		get { return TPlainSingleton<QnHudController>.Instance; }
	}
	
	/// <summary>
	/// The game is a singleton that provides basic functionality.
	/// </summary>
	/// <value>The game.</value>
	protected QnGame game
	{
		get { return TGlobalSingleton<QnGame>.Instance; }
	}
	
	public virtual void Serialize(int version, QnBinaryWriter writer)
	{
		// Subclasses override OnSerialize and OnDeserialize rather than these, so the wrapper call
		// stays in place.
		OnSerialize(version, writer);
	}
	
	public virtual void Deserialize(int version, QnBinaryReader reader)
	{
		OnDeserialize(version, reader);
	}
	
	/// <summary>
	/// Writes nothing by default, so a subclass without overrides saves no data.
	/// </summary>
	protected virtual void OnSerialize(int version, QnBinaryWriter writer)
	{

	}
	
	protected virtual void OnDeserialize(int version, QnBinaryReader reader)
	{

	}
}
