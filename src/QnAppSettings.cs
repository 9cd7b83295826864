/*
 * Holds the app-wide sound, music, cellular-data and language preferences and stores them through
 * a QnSaveState under the key "APPGLOBALS". Deserialize reads the fields in the same order
 * Serialize writes them (language, sound, music, data), so both must change together. After
 * reading, it pushes each flag to its HUD toggle and the audio volumes, then applies the language.
 */
using UnityEngine;

public class QnAppSettings : QnSerializable
{
	public QnSaveState _saveState;
	
	public bool soundEnabled = true;
	public bool musicEnabled = true;
	public bool dataEnabled = true;
	public string language = string.Empty;
	
	public QnAppSettings()
	{
	}
			
	public void Init()
	{
		Debug.Log("AppSettings initialized");
			
		// _saveState stays null until Init runs, so Init must come before any save or load.
		_saveState = new QnSaveState("APPGLOBALS", this);
	}
	
	public void Deserialize(int version, QnBinaryReader reader)
	{
		language = reader.ReadString();
		soundEnabled = reader.ReadBool();
		musicEnabled = reader.ReadBool();
		dataEnabled = reader.ReadBool();

		// Only a false flag touches audio, setting that volume to 0; a true flag turns the toggle
		// on but leaves the current volume as it is.
		if(soundEnabled)
		{
			TPlainSingleton<QnHudController>.Instance._sfxToggle.Activate();
		}
		else
		{
			TPlainSingleton<QnHudController>.Instance._sfxToggle.Deactivate();
			TGlobalSingleton<QnAudio>.Instance.SetSFXVolume(0.0f);
		}

		if(musicEnabled)
		{
			TPlainSingleton<QnHudController>.Instance._musicToggle.Activate();
		}
		else
		{
			TPlainSingleton<QnHudController>.Instance._musicToggle.Deactivate();
			TGlobalSingleton<QnAudio>.Instance.SetMusicVolume(0.0f, 0.0f, true, false);
		}

		if(dataEnabled)
		{
			TPlainSingleton<QnHudController>.Instance._cellularDataToggle.Activate();
		}
		else
		{
			TPlainSingleton<QnHudController>.Instance._cellularDataToggle.Deactivate();
		}
		
		TGlobalSingleton<QnGame>.Instance.ChangeLanguage(language);
	}
	
	public void Serialize(int version, QnBinaryWriter writer)
	{
		writer.WriteString(language);
		writer.WriteBool(soundEnabled);
		writer.WriteBool(musicEnabled);
		writer.WriteBool(dataEnabled);
	}
}
