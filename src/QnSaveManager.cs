using System.IO;

/// <summary>
/// Writes each save slot to its own file in the folder QnGame gives it, named after the profile
/// and the slot's key. A scene's file holds only that scene's buffer, starting at offset 0,
/// because QnScene stores absolute offsets and searches the whole buffer for its offset table.
/// </summary>
public class QnSaveManager
{
	// QnGlobals reads its newest fields only from version 13 on.
	private const int VERSION = 13;

	public bool persistentSaveGame = false;
	public string profileName = "profile";

	private string _folder;

	public QnSaveManager(string folder)
	{
		_folder = folder;
	}

	public bool SaveGameExists()
	{
		return File.Exists(GetPath("GAMEGLOBALS"));
	}

	public void SaveGameGlobals()
	{
		Save(TGlobalSingleton<QnGlobals>.Instance.saveState);
	}

	public void LoadGameGlobals()
	{
		Load(TGlobalSingleton<QnGlobals>.Instance.saveState);
	}

	public void SaveAppGlobals()
	{
		Save(TGlobalSingleton<QnGlobals>.Instance.appSettings._saveState);
	}

	public void LoadAppGlobals()
	{
		Load(TGlobalSingleton<QnGlobals>.Instance.appSettings._saveState);
	}

	/// <summary>
	/// Saves the scene being left: QnGlobals.CurrentScene changes only once the next scene has
	/// loaded.
	/// </summary>
	public void SaveCurrentScene()
	{
		Save(TGlobalSingleton<QnGame>.Instance.RegisterScene(QnGlobals.CurrentScene).saveState);
	}

	/// <summary>
	/// Restores the scene that has just loaded, if it was saved before.
	/// </summary>
	public void LoadGame()
	{
		Load(TGlobalSingleton<QnGame>.Instance.RegisterScene(QnGlobals.CurrentScene).saveState);
	}

	/// <summary>
	/// Deletes every file of the profile, resets the game's globals in memory and stops the
	/// automatic saves until a game starts again.
	/// </summary>
	public void ResetProfile()
	{
		persistentSaveGame = false;
		TGlobalSingleton<QnGlobals>.Instance.ResetPropeties();
		if (Directory.Exists(_folder))
		{
			foreach (string file in Directory.GetFiles(_folder, profileName + "_*.sav"))
			{
				File.Delete(file);
			}
		}
	}

	private string GetPath(string key)
	{
		return Path.Combine(_folder, profileName + "_" + key + ".sav");
	}

	private void Save(QnSaveState state)
	{
		MemoryStream stream = new MemoryStream();
		state.target.Serialize(VERSION, new QnBinaryWriter(stream, state.key));
		Directory.CreateDirectory(_folder);
		File.WriteAllBytes(GetPath(state.key), stream.ToArray());
	}

	private void Load(QnSaveState state)
	{
		string path = GetPath(state.key);
		if (!File.Exists(path))
		{
			return;
		}
		byte[] bytes = File.ReadAllBytes(path);
		state.target.Deserialize(VERSION, new QnBinaryReader(new MemoryStream(bytes), bytes));
	}
}
