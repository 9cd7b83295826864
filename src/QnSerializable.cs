/// <summary>
/// Contract for objects that write themselves to a binary writer and read themselves back from a
/// binary reader, with a version number passed to both.
/// </summary>
public interface QnSerializable
{
	void Serialize (int version, QnBinaryWriter writer);
	void Deserialize (int version, QnBinaryReader reader);
}
