/// <summary>
/// One keyed save slot: QnSaveManager writes the target under the key and reads it back.
/// Keys are "GAMEGLOBALS", "APPGLOBALS" and the scene names.
/// </summary>
public class QnSaveState
{
	public string key;
	public QnSerializable target;

	public QnSaveState(string key, QnSerializable target)
	{
		this.key = key;
		this.target = target;
	}
}
