/*
 * Manages the game's audio: background music, a looping ambient track, a video source and a table
 * of named sound effects, each an AudioSource component on this object's gameObject. Init must run
 * first as a coroutine, loading two asset bundles and creating the fixed sources. LoadGlobalSounds
 * then adds the sounds kept across levels, and OnLevelLoaded swaps in the new scene's sounds from
 * its QnAudioContainer. Volume changes run as per-frame coroutines, with one tracked handle for
 * music, one for ambient and one per effect name, and each new fade stops the last one on its
 * channel. Serialize and Deserialize save and restore what is playing.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds all audio state in one instance. Every AudioSource it manages, including one per effect,
/// is a component on this object's gameObject, so destroying an entry removes only that component.
/// </summary>
public class QnAudio : TGlobalSingleton<QnAudio>, QnSerializable
{
    AssetBundle _musicBundle;   // _musicBundle is used by background music and ambiants
    AssetBundle _soundsBundle;  // _soundsBundle is used by  sound effects
    AudioSource _music;
    AudioSource _ambient;
    /// <summary>
    /// Exposed through VideoSource so other code can play video sound; no method here fades or
    /// saves it.
    /// </summary>
    AudioSource _video;
    /// <summary>
    /// Handle of the last ambient coroutine started, kept so the next ambient fade, pause or rewind
    /// can stop it first.
    /// </summary>
    Coroutine _ambientCoroutine = null;
    /// <summary>
    /// Handle of the last music coroutine started, kept so the next music fade, pause, change or
    /// rewind can stop it first.
    /// </summary>
    Coroutine _musicCoroutine = null;
    /// <summary>
    /// Keyed by clip name. After UnloadAllSounds a key can map to null, so most readers check the
    /// value as well as the key.
    /// </summary>
    SortedDictionary<string, AudioSource> _effects = new SortedDictionary<string, AudioSource>();
    /// <summary>
    /// Holds one fade per effect name, using the same keys as _effects. An entry is replaced by
    /// stopping and removing the old coroutine before adding the new one, since Add throws on a
    /// duplicate key.
    /// </summary>
    SortedDictionary<string, Coroutine> _effectCoroutines = new SortedDictionary<string, Coroutine>();
    /// <summary>
    /// Cache of music clips by asset name, filled by PreloadMusic and LoadMusic so that each clip
    /// is taken from the bundle once.
    /// </summary>
    SortedDictionary<string, AudioClip> _loadedMusic = new SortedDictionary<string, AudioClip>();

    /// <summary>
    /// Remembered music level from 0 to 1. It is the target of fade-ins in PlayMusic, the scale in
    /// MusicPauseEnumerator and the gate in SetMusicVolume.
    /// </summary>
    float _musicVolume = 1;
    /// <summary>
    /// Volume each effect gets when PlayEffect starts it; SetSFXVolume changes it.
    /// </summary>
    float _effectsVolume = 1;

    /// <summary>
    /// Names of the effects loaded by LoadGlobalSounds, which OnLevelLoaded and UnloadAllSounds
    /// leave in place.
    /// </summary>
    List<string> _globalSounds = new List<string>();
    /// <summary>
    /// Container of the current scene's sounds, set by OnLevelLoaded and read by UnloadAllSounds.
    /// </summary>
    QnAudioContainer audioFiles;
    /// <summary>
    /// Scratch list of keys to remove, cleared and reused by each OnLevelLoaded call.
    /// </summary>
    List<string> _temp = new List<string>();

    public AudioSource VideoSource
    {
        get
        {
            return this._video;
        }
    }
    /// <summary>
    /// Must be started with StartCoroutine. Each step is skipped when it is already done, so
    /// running it again only adds what is missing. The two bundles load one after the other, and
    /// the scene's loading bar is told after each one.
    /// </summary>
    public IEnumerator Init()
    {
        // Waits one frame at a time until Unity's asset cache is ready, before any bundle is
        // requested.
        while (!Caching.ready)
        {
            yield return null;
        }

        if (_soundsBundle == null)
        {
            // The manager hands the bundle back through the callback. Yielding on its coroutine
            // makes the next step wait until the load has finished.
            yield return StartCoroutine(TGlobalSingleton<QnGame>.Instance.assetBundleManager.GetAssetBundle("audio_global_sounds", (bundle) => _soundsBundle = bundle, 3));
        }
        TGlobalSingleton<QnGame>.Instance.CurrentSceneScript.SendMessage("UpdateAssetLoadingBar");

        if (_musicBundle == null)
        {
             yield return StartCoroutine(TGlobalSingleton<QnGame>.Instance.assetBundleManager.GetAssetBundle("audio_global_music", (bundle) => _musicBundle = bundle, 3));
        }
        TGlobalSingleton<QnGame>.Instance.CurrentSceneScript.SendMessage("UpdateAssetLoadingBar");

        if (_music == null)
        {
            _music = this.gameObject.AddComponent<AudioSource>();
        }

        if (_ambient == null)
        {
            _ambient = this.gameObject.AddComponent<AudioSource>();
        }

        if (_video == null)
        {
            _video = this.gameObject.AddComponent<AudioSource>();
        }

        // The ambient source always loops; PlayMusic sets music looping for each track.
        _ambient.loop = true;
    }

    /// <summary>
    /// Writes the playing state in the order Deserialize reads it: a music flag with clip name and
    /// loop, an ambient flag with clip name, then an effects flag, a count and one record per
    /// effect. The version argument is not used.
    /// </summary>
    public void Serialize(int version, QnBinaryWriter writer)
    {
        // Music
        if (_music.isPlaying)
        {
            writer.WriteBool(true);
            writer.WriteString(_music.clip.name);
            writer.WriteBool(_music.loop);
        }
        else
        {
            writer.WriteBool(false);
        }

        // Only the clip name is saved for ambient, since its source always loops.
        if (_ambient.isPlaying)
        {
            writer.WriteBool(true);
            writer.WriteString(_ambient.clip.name);
        }
        else
        {
            writer.WriteBool(false);
        }

        // SFX
        if (_effects.Values != null)
        {
            writer.WriteBool(true);
            if (_effects.Values.Count > 0)
            {
                // Null entries, left by UnloadAllSounds, get no record, so they are not counted.
                writer.WriteInt(_effects.Values.Count(effect => effect != null));

                // Every record has the same four fields (playing flag, name, loop and pitch)
                // whether or not the effect is playing, so the reader can read them without
                // branching.
                foreach (var effect in _effects.Values)
                {
                    if (effect != null)
                    {
                        if (effect.isPlaying)
                        {
                            writer.WriteBool(true);
                            writer.WriteString(effect.clip.name);
                            // Keys are set from clip names when entries are added, so this lookup
                            // finds the entry being written.
                            writer.WriteBool(_effects[effect.clip.name].loop);
                            writer.WriteFloat(_effects[effect.clip.name].pitch);
                        }
                        else
                        {
                            writer.WriteBool(false);
                            writer.WriteString(effect.clip.name);
                            writer.WriteBool(_effects[effect.clip.name].loop);
                            writer.WriteFloat(_effects[effect.clip.name].pitch);
                        }
                    }
                }
            }
            else
            {
                writer.WriteInt(0);
            }
        }
        else
        {
            writer.WriteBool(false);
        }
    }

    /// <summary>
    /// Reads the layout Serialize writes. Restored music fades in over half a second. Effects
    /// restart with no fade at their saved pitch, and pitchRange 1 keeps that pitch from being
    /// randomized. Records saved as not playing are still read in full, which keeps the reader in
    /// step with the stream.
    /// </summary>
    public void Deserialize(int version, QnBinaryReader reader)
    {
        bool isPlayingMusic = reader.ReadBool();
        if (isPlayingMusic)
        {
            string clipname = reader.ReadString();
            bool loop = reader.ReadBool();

            PlayMusic(clipname, loop, .5f);
        }

        bool isPlayingAmbient = reader.ReadBool();
        if (isPlayingAmbient)
        {
            string clipname = reader.ReadString();

            PlayAmbient(clipname);
        }

        bool haveEffects = reader.ReadBool();
        if (haveEffects)
        {
            int effectsCount = reader.ReadInt();

            if (effectsCount > 0)
            {
                for (int i = 0; i < effectsCount; i++)
                {
                    bool effectExists = reader.ReadBool();
                    string name = reader.ReadString();
                    bool isLooped = reader.ReadBool();
                    float pitch = reader.ReadFloat();

                    if (effectExists)
                    {
                        PlayEffect(name, isLooped, 0, pitch, 1f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates one AudioSource per clip in the sounds bundle and registers it under the clip's name
    /// as a global sound.
    /// </summary>
    public void LoadGlobalSounds()
    {
        AudioClip[] globalSounds = _soundsBundle.LoadAllAssets<AudioClip>();
        if (globalSounds != null)
        {
            for (int i = 0; i < globalSounds.Length; i++)
            {
                AudioSource source = this.gameObject.AddComponent<AudioSource>();
                if (source != null)
                {
                    source.clip = globalSounds[i];
                    source.playOnAwake = false;

                    // Add throws on a name already in the table, so a second call throws at the
                    // first clip. Init must have loaded _soundsBundle first. OnLevelLoaded skips
                    // these names.
                    _effects.Add(globalSounds[i].name, source);
                    _globalSounds.Add(globalSounds[i].name);
                }
            }
        }
    }

    /// <summary>
    /// Clears the level's sounds and loads those of the new scene. Keys are gathered into _temp and
    /// removed after the loop, because removing from a SortedDictionary while enumerating it
    /// throws. Clips not set to preload have their audio data unloaded before their sources are
    /// destroyed.
    /// </summary>
    public void OnLevelLoaded(string sceneName)
    {
        // unload everything except global sounds
        _temp.Clear();
        foreach (var audio in _effects)
        {
            // The global sounds' entries are skipped. Every other entry is destroyed and removed.
            if (_globalSounds.Contains(audio.Key))
            {
                continue;
            }
            if (audio.Value != null)
            {
                if(audio.Value.clip.preloadAudioData == false)
                    audio.Value.clip.UnloadAudioData();
                Destroy(audio.Value);
            }
            _temp.Add(audio.Key);
        }
        // Every effect fade is stopped, including fades on global sounds, and the whole handle
        // table is emptied.
        foreach (var coroutine in _effectCoroutines)
        {
            if (coroutine.Value != null)
            {
                StopCoroutine(coroutine.Value);
            }
        }
        _effectCoroutines.Clear();
        for (int i = 0; i < _temp.Count; i++)
        {
            _effects.Remove(_temp[i]);
        }

        // FindObjectsOfTypeAll also returns inactive objects. The scene name check keeps only the
        // new scene's container, and when there are several the last one found wins. audioFiles is
        // not reset, so with no match the earlier value stays, and Unity's bool test treats a
        // destroyed container as false.
        QnAudioContainer[] objs = Resources.FindObjectsOfTypeAll<QnAudioContainer>();
        for (int i = 0; i < objs.Length; i++)
        {
            if (objs[i].gameObject.scene.name == sceneName)
            {
                audioFiles = objs[i];
            }
        }

        if (audioFiles)
        {
            for (int i = 0; i < audioFiles._AudioInfo.Count; i++)
            {
                if (audioFiles._AudioInfo[i] != null && audioFiles._AudioInfo[i]._clip != null)
                {
                    AudioSource audioSource = gameObject.AddComponent<AudioSource>();
                    audioSource.clip = audioFiles._AudioInfo[i]._clip;
                    audioSource.playOnAwake = false;

                    // When clip names are duplicated, the first source stays in the table and the
                    // new one is destroyed.
                    if (!_effects.ContainsKey(audioFiles._AudioInfo[i]._clip.name))
                        _effects.Add(audioFiles._AudioInfo[i]._clip.name, audioSource);
                    else
                        Destroy(audioSource);
                }
            }
        }
        else
        {
            Debug.LogWarning("[QnAudio] No 'sounds' object found on scene!");
        }
    }

    /// <summary>
    /// Fades ambient from its current volume to the target, replacing any running ambient
    /// coroutine.
    /// </summary>
    public void SetAmbientVolume(float targetVolume, float fadeTime = 0.1f)
    {
        if (_ambientCoroutine != null)
        {
            StopCoroutine(_ambientCoroutine);
        }

        _ambientCoroutine = StartCoroutine(AmbientFadeEnumerator(_ambient.volume, targetVolume, fadeTime));
    }

    /// <summary>
    /// Ambient clips come from the music bundle. Without the bundle, the current clip is kept.
    /// </summary>
    void LoadAmbient(string ambientName)
    {
        if (_musicBundle != null)
        {
            _ambient.clip = _musicBundle.LoadAsset<AudioClip>(ambientName);
            if (_ambient.clip == null)
            {
                Debug.LogWarning("[QnAudio] Music '" + ambientName + "' not found!");
            }
        }
    }

    public void PlayAmbient(string ambientName)
    {
        LoadAmbient(ambientName);
        // Raises the volume again after a StopAmbient, whose fade left it at 0.
        SetAmbientVolume(1);
        _ambient.Play();
    }

    /// <summary>
    /// Starts one async loader for each listed name not yet cached. The loaders run side by side
    /// and need _musicBundle to be loaded.
    /// </summary>
    public void PreloadMusic()
    {
        string[] preloadedMusic =
        {
            "dialogue",
            "ho",
            "music",
            "mg_gun_game",
            "DH2_Track002_HiddenObject_Take001",
            "SOD_Soundtrack_009_dawn"
        };

        for (int i = 0; i < preloadedMusic.Length; i++)
        {
            if (!_loadedMusic.ContainsKey(preloadedMusic[i]))
            {
                StartCoroutine(AsyncMusicLoader(preloadedMusic[i]));
            }
        }
    }

    /// <summary>
    /// Polls the request every 0.01 seconds. The key is checked again at the end because LoadMusic
    /// may have cached the same name during the load, and Add would throw on the duplicate.
    /// </summary>
    IEnumerator AsyncMusicLoader(string musicName)
    {
        AssetBundleRequest abr = _musicBundle.LoadAssetAsync<AudioClip>(musicName);
        while(!abr.isDone)
        {
            yield return new WaitForSeconds(0.01f);
        }
        if (!_loadedMusic.ContainsKey(musicName))
        {
            _loadedMusic.Add(musicName, abr.asset as AudioClip);
        }
    }

    /// <summary>
    /// Takes the clip from the cache when it is there, or else loads it from the bundle at once. A
    /// name missing from the bundle is cached as null, so later calls reuse that null without
    /// asking the bundle again.
    /// </summary>
    void LoadMusic(string musicName)
    {
        if (_musicBundle != null)
        {
            if (_loadedMusic.ContainsKey(musicName))
            {
                _music.clip = _loadedMusic[musicName];
            }
            else
            {
                _music.clip = _musicBundle.LoadAsset<AudioClip>(musicName);
            }

            // Never preloaded before, load it here
            if (!_loadedMusic.ContainsKey(musicName))
            {
                _loadedMusic.Add(musicName, _music.clip);
            }

            if (_music.clip == null)
            {
                Debug.LogWarning("[QnAudio] Music '" + musicName + "' not found!");
            }
        }
    }

    /// <summary>
    /// Called by the public PlayMusic overload; C# picks this one-argument overload over the one
    /// whose optional parameters would be left out.
    /// </summary>
    void PlayMusic(string musicName)
    {
        LoadMusic(musicName);
        
        _music.Play();
    }

    /// <summary>
    /// Returns null when the sounds bundle is not loaded or has no clip of that name.
    /// </summary>
    AudioClip LoadSound(string soundName)
    {
        if (_soundsBundle != null)
        {
            return _soundsBundle.LoadAsset<AudioClip>(soundName);
        }
        return null;
    }

    /// <summary>
    /// Fades ambient from 1 to 0 and then pauses it at its current position, whereas StopAmbient
    /// stops it.
    /// </summary>
    public void PauseAmbient(float fadeoutTime = 0.5f)
    {
        if (_ambientCoroutine != null)
        {
            StopCoroutine(_ambientCoroutine);
        }

        _ambientCoroutine = StartCoroutine(AmbientPauseEnumerator(1, 0, fadeoutTime));
    }

    /// <summary>
    /// Fades from 0 to 1 and only then unpauses.
    /// </summary>
    public void ResumeAmbient(float fadeinTime = 0.5f)
    {
        if (_ambientCoroutine != null)
        {
            StopCoroutine(_ambientCoroutine);
        }

        _ambientCoroutine = StartCoroutine(AmbientPauseEnumerator(0, 1, fadeinTime));
    }

    /// <summary>
    /// Returns the clip's name even after the track has stopped, and an empty string when there is
    /// no source or clip.
    /// </summary>
    public string GetCurrentAmbientPlayingName()
    {
        string name = string.Empty;

        if (this._ambient)
        {
            if (this._ambient.clip != null)
            {
                name = this._ambient.clip.name;
            }
        }

        return name;
    }

    /// <summary>
    /// Once the fade reaches 0, AmbientFadeEnumerator stops the source and frees clip data that was
    /// not preloaded.
    /// </summary>
    public void StopAmbient(float fadeoutTime = 0.5f)
    {
        if (_ambientCoroutine != null)
        {
            StopCoroutine(_ambientCoroutine);
        }

        _ambientCoroutine = StartCoroutine(AmbientFadeEnumerator(1, 0, fadeoutTime));
    }

    /// <summary>
    /// Cancels any ambient coroutine and mutes ambient at the given time without starting playback.
    /// PlayAmbient or SetAmbientVolume brings the volume back.
    /// </summary>
    public void RewindAmbient(float time = 0)
    {
        if (_ambientCoroutine != null)
        {
            StopCoroutine(_ambientCoroutine);
        }

        _ambient.volume = 0;
        _ambient.time = time;
    }

    /// <summary>
    /// Sets the remembered level at once and fades the source to it. While _musicVolume is 0 the
    /// call does nothing unless force is true: SetMusicVolume(0.8f) is then ignored, while
    /// SetMusicVolume(0.8f, force: true) fades to 0.8. When stop is true, the source is stopped
    /// once the fade ends.
    /// </summary>
    public void SetMusicVolume(float targetVolume, float fadeTime = 0.1f, bool force = false, bool stop = false)
    {
        if ((_musicVolume == 0 && force) || _musicVolume > 0)
        {
            if (_musicCoroutine != null)
            {
                StopCoroutine(_musicCoroutine);
            }

            _musicVolume = targetVolume;
            _musicCoroutine = StartCoroutine(MusicFadeEnumerator(_music.volume, targetVolume, fadeTime, stop));
        }
    }

    /// <summary>
    /// Sets every effect source at once. Running effect fades are stopped first so they cannot
    /// overwrite the new volume. Their entries stay in _effectCoroutines until the next fade on
    /// that name replaces them.
    /// </summary>
    public void SetSFXVolume(float targetVolume)
    {
        foreach (var coroutine in _effectCoroutines)
        {
            if (coroutine.Value != null)
            {
                StopCoroutine(coroutine.Value);
            }
        }

        foreach (var effect in _effects)
        {
            if (effect.Value != null)
                effect.Value.volume = targetVolume;
        }

        _effectsVolume = targetVolume;
    }

    /// <summary>
    /// Plays a track with a fade-in from 0 to _musicVolume. When the same clip is already playing,
    /// only the loop flag changes. When another clip is playing, the fade-out that StopMusic starts
    /// is cancelled straight away by the fade-in that replaces it, so the new clip starts at 0 and
    /// rises.
    /// </summary>
    public void PlayMusic(string soundName, bool loop = true, float fadeTime = .5f)
    {
        _music.loop = loop;

        if (_music.isPlaying)
        {
            if (_music.clip.name != soundName)
            {
                StopMusic(.5f);

                if (_musicCoroutine != null)
                {
                    StopCoroutine(_musicCoroutine);
                }

                // The fade sets volume 0 on its first step, inside StartCoroutine, so the new clip
                // starts silent.
                _musicCoroutine = StartCoroutine(MusicFadeEnumerator(0, _musicVolume, fadeTime));
                PlayMusic(soundName);
            }
        }
        else
        {
            if (_musicCoroutine != null)
            {
                StopCoroutine(_musicCoroutine);
            }

            _musicCoroutine = StartCoroutine(MusicFadeEnumerator(0, _musicVolume, fadeTime));
            PlayMusic(soundName);
        }
    }

    /// <summary>
    /// Fades to silence and pauses, and ResumeMusic continues from the same position.
    /// </summary>
    public void PauseMusic(float fadeoutTime = .5f)
    {
        if (_musicCoroutine != null)
        {
            StopCoroutine(_musicCoroutine);
        }

        _musicCoroutine = StartCoroutine(MusicPauseEnumerator(1, 0, fadeoutTime));
    }

    public void ResumeMusic(float fadeinTime = .5f)
    {
        if (_musicCoroutine != null)
        {
            StopCoroutine(_musicCoroutine);
        }

        _musicCoroutine = StartCoroutine(MusicPauseEnumerator(0, 1, fadeinTime));
    }

    /// <summary>
    /// Fades the current track out over 0.5 seconds, swaps to the named clip, and fades it back up
    /// toward _musicVolume.
    /// </summary>
    public void ChangeMusic(string name)
    {
        if (_musicCoroutine != null)
        {
            StopCoroutine(_musicCoroutine);
        }

        _musicCoroutine = StartCoroutine(MusicChangeEnumerator(_musicVolume, 0, 0.5f, name));
    }

    /// <summary>
    /// Returns the last clip's name even when stopped, and an empty string when there is no source
    /// or clip.
    /// </summary>
    public string GetCurrentMusicPlayingName()
    {
        string name = string.Empty;

        if (this._music)
        { 
            if (this._music.clip != null)
            {
                name = this._music.clip.name;
            }
        }

        return name;
    }

    /// <summary>
    /// Returns false when paused as well as when stopped, since Unity reports a paused source as
    /// not playing.
    /// </summary>
    public bool IsCurrentMusicPlaying()
    {
        bool isPlaying = false;

        if (this._music != null)
        {
            isPlaying = this._music.isPlaying;
        }

        return isPlaying;
    }

    public void StopMusic(float fadeoutTime = .5f)
    {
        if (_musicCoroutine != null)
        {
            StopCoroutine(_musicCoroutine);
        }

        // The fade always starts from 1, whatever the current volume. The source is stopped at 0,
        // so a later PlayMusic starts it again.
        _musicCoroutine = StartCoroutine(MusicFadeEnumerator(1, 0, fadeoutTime, true));
    }

    /// <summary>
    /// Cancels any music fade, which leaves the volume where that fade left it, and moves the
    /// playhead.
    /// </summary>
    public void RewindMusic(float time = 0)
    {
        if (_musicCoroutine != null)
        {
            StopCoroutine(_musicCoroutine);
        }

        _music.time = time;
    }

    /// <summary>
    /// Sets one effect's volume at once and cancels its fade. _effectsVolume is untouched, so the
    /// next PlayEffect restores the shared level.
    /// </summary>
    public void SetEffectVolume(string name, float targetVolume, float fadeTime = 0.1f)
    {
        if (_effects.ContainsKey(name) && _effects[name] != null)
        {
            if (_effectCoroutines.ContainsKey(name))
            {
                StopCoroutine(_effectCoroutines[name]);
                _effectCoroutines.Remove(name);
            }

            _effects[name].volume = targetVolume;
        }
        else
        {
            Debug.LogWarning("[QnAudio] Audio effect not found '" + name + "'.");
        }
    }

    /// <summary>
    /// Restarts a named effect with a fade-in from 0 to the shared effects volume. A pitchRange of
    /// 1 keeps the given pitch; any other value picks a random pitch between pitch and pitchRange,
    /// so pitch 0.9 with pitchRange 1.1 gives a value from 0.9 to 1.1. A null entry left by
    /// UnloadAllSounds is skipped with no warning.
    /// </summary>
    public void PlayEffect(string name, bool loop = false, float fadeTime = 0.1f, float pitch = 1f, float pitchRange = 1f)
    {
        if (!_effects.ContainsKey(name))
        {
            Debug.LogWarning("[QnAudio] Sound '" + name + "' not found.");
            return;
        }

        if (_effectCoroutines.ContainsKey(name))
        {
            StopCoroutine(_effectCoroutines[name]);
            _effectCoroutines.Remove(name);
        }

        if (pitchRange != 1)
        {
            pitch = UnityEngine.Random.Range(pitch, pitchRange);
        }

        if (_effects[name] != null && _effects[name].clip != null)
        {
            _effects[name].loop = loop;
            _effects[name].pitch = pitch;
            _effects[name].volume = _effectsVolume;

            // The fade starts before Play, so with a fadeTime above 0 the first frame of sound is
            // at volume 0. With a fadeTime of 0, the volume goes straight to the target.
            _effectCoroutines.Add(name, StartCoroutine(EffectFadeEnumerator(_effects[name], 0, _effects[name].volume, fadeTime)));

            _effects[name].Play();
        }
    }

    public void ChangePitch(string name, float pitch)
    {
        if (_effects.ContainsKey(name) && _effects[name] != null)
            _effects[name].pitch = pitch;
    }

    /// <summary>
    /// Returns 0 when the name is missing or its source was unloaded.
    /// </summary>
    public float GetEffectDuration(string soundName)
    {
        float duration = 0f;
        if (_effects.ContainsKey(soundName) && _effects[soundName] != null)
        {
            duration = _effects[soundName].clip.length;
        }

        return duration;
    }
    
    /// <summary>
    /// Returns the playback position in seconds, or 0 for a missing or unloaded effect.
    /// </summary>
    public float GetEffectCurrentTime(string soundName)
    {
        float currentTime = 0f;
        if (_effects.ContainsKey(soundName) && _effects[soundName] != null)
        {
            currentTime = _effects[soundName].time;
        }

        return currentTime;
    }

    /// <summary>
    /// The fade always starts from 1, and on reaching 0 it stops the source and frees its clip
    /// data. A name mapped to null still gets a fade, which EffectFadeEnumerator ends without
    /// touching any source.
    /// </summary>
    public void StopEffect(string name, float fadeoutTime = 0.1f)
    {
        if (_effects.ContainsKey(name))
        {
            if (_effectCoroutines.ContainsKey(name))
            {
                StopCoroutine(_effectCoroutines[name]);
                _effectCoroutines.Remove(name);
            }

            _effectCoroutines.Add(name, StartCoroutine(EffectFadeEnumerator(_effects[name], 1, 0, fadeoutTime)));
        }
    }

    /// <summary>
    /// This method and SetPitch act on any source given, including ones not in the effects table.
    /// </summary>
    public void SetTime(AudioSource src, float time)
    {
        src.time = time;
    }

    public void SetPitch(AudioSource src, float pitch)
    {
        src.pitch = pitch;
    }

    /// <summary>
    /// Shared fade pattern: t grows by each frame's deltaTime, and the volume is Lerp(start,
    /// target, t / time). With start 1, target 0 and time 0.5, a t of 0.25 gives 0.5. After the
    /// loop the volume is set to the target, and a time of 0 or less jumps straight there. Reaching
    /// 0 stops ambient and frees clip data that was not preloaded.
    /// </summary>
    IEnumerator AmbientFadeEnumerator(float startVolume, float targetVolume, float time)
    {
        float start = startVolume;
        float t = 0.0f;
        while (t < time)
        {
            _ambient.volume = Mathf.Lerp(start, targetVolume, t / time);
            yield return null;
            t += Time.deltaTime;
        }
        _ambient.volume = targetVolume;

        if (targetVolume == 0)
        {
            _ambient.Stop();
            if(_ambient.clip != null && _ambient.clip.preloadAudioData == false)
                _ambient.clip.UnloadAudioData();
        }

        _ambientCoroutine = null;

        yield break;
    }

    /// <summary>
    /// Unlike the fade, this leaves the volume at the last step's value and does not clear
    /// _ambientCoroutine.
    /// </summary>
    IEnumerator AmbientPauseEnumerator(float startVolume, float targetVolume, float time)
    {
        float start = startVolume;
        float t = 0.0f;
        while (t < time)
        {
            _ambient.volume = Mathf.Lerp(start, targetVolume, t / time);
            yield return null;
            t += Time.deltaTime;
        }

        if (targetVolume == 0)
        {
            _ambient.Pause();
        }

        if(targetVolume == 1)
        {
            _ambient.UnPause();
        }

        yield break;
    }

    /// <summary>
    /// Uses the same Lerp as the ambient fade. It clears _musicCoroutine at the end, so a finished
    /// fade leaves no handle behind.
    /// </summary>
    IEnumerator MusicFadeEnumerator(float startVolume, float targetVolume, float time, bool stop = false)
    {
        float start = startVolume;
        float t = 0.0f;
        while (t < time)
        {
            _music.volume = Mathf.Lerp(start, targetVolume, t / time);
            yield return null;
            t += Time.deltaTime;
        }
        _music.volume = targetVolume;

        if (stop)
        {
            this._music.Stop();

            if (this._music.clip != null && this._music.clip.preloadAudioData == false)
                this._music.clip.UnloadAudioData();
        }

        _musicCoroutine = null;

        yield break;
    }

    /// <summary>
    /// Runs two fades of the same length: first from start to target, then, after the clip swap,
    /// from target back to start. The second loop ends at its last step rather than setting the
    /// start volume exactly.
    /// </summary>
    IEnumerator MusicChangeEnumerator(float startVolume, float targetVolume, float time, string clip)
    {
        float start = startVolume;
        float t = 0.0f;
        while (t < time)
        {
            _music.volume = Mathf.Lerp(start, targetVolume, t / time);
            yield return null;
            t += Time.deltaTime;
        }
        _music.volume = targetVolume;
        
        _music.Stop();

        LoadMusic(clip);
        
        _music.Play();
        
        start = targetVolume;
        t = 0.0f;
        while (t < time)
        {
            _music.volume = Mathf.Lerp(start, startVolume, t / time);
            yield return null;
            t += Time.deltaTime;
        }

        _musicCoroutine = null;

        yield break;
    }

    /// <summary>
    /// Pause runs at target 0 and UnPause at target 1; any other target only changes the volume.
    /// The volumes are shares of the music volume. Volume is not set to the target after the loop.
    /// </summary>
    IEnumerator MusicPauseEnumerator(float startVolume, float targetVolume, float time)
    {
        float start = startVolume;
        float t = 0.0f;
        while (t < time)
        {
            // Example: with _musicVolume 0.6, halfway through a pause from 1 to 0 the volume is
            // 0.5 × 0.6 = 0.3.
            _music.volume = Mathf.Lerp(start, targetVolume, t / time) * _musicVolume;
            yield return null;
            t += Time.deltaTime;
        }

        if (targetVolume == 0)
        {
            _music.Pause();
        }

        if (targetVolume == 1)
        {
            _music.UnPause();
        }
    }

    /// <summary>
    /// Fades one effect source. The source is checked every frame because OnLevelLoaded or
    /// UnloadAllSounds can destroy it during the fade.
    /// </summary>
    IEnumerator EffectFadeEnumerator(AudioSource source, float startVolume, float targetVolume, float time)
    {
        if(source == null)
        {
            yield return null;
        }

        float start = startVolume;
        float t = 0.0f;
        while (t < time)
        {
            if (source != null)
            {
                source.volume = Mathf.Lerp(start, targetVolume, t / time);
            }
            yield return null;
            t += Time.deltaTime;
        }

        // NOTE: The source gameObject might have been destroyed by now
        if (source != null)
        {
            source.volume = targetVolume;

            if (targetVolume == 0)
            {
                source.Stop();

                if (source.clip.preloadAudioData == false)
                    source.clip.UnloadAudioData();
            }

            // Once the fade completes, it removes its own handle, found by the clip name used as
            // the key.
            _effectCoroutines.Remove(source.clip.name);
        }
    }

    /// <summary>
    /// Plays a caller-owned source, loading its clip from the sounds bundle only when it has none.
    /// </summary>
    void PlaySound(AudioSource source, string soundName)
    {
        if (source.clip == null)
        {
            source.clip = LoadSound(soundName);
        }

        if (source.clip)
        {
            source.Play();
        }
        else
        {
            Debug.LogWarning("[QnAudio] Sound '" + soundName + "' not found!");
        }
    }
    public void PlayGlobalEffect(AudioSource source, string soundName)
    {
        PlaySound(source, soundName);
    }

    /// <summary>
    /// Unloads the current scene's sounds, as listed by audioFiles, while keeping their keys in the
    /// table.
    /// </summary>
    public void UnloadAllSounds()
    {
        for(int i = 0; i < audioFiles._AudioInfo.Count; i++)
        {
            string e = audioFiles._AudioInfo[i]._clip.name;
            // A name listed twice is already unloaded, and a global sound of the same name stays.
            if (_effects[e] == null || _globalSounds.Contains(e))
                continue;
            _effects[e].Stop();
            if (_effects[e].clip.preloadAudioData == false)
                _effects[e].clip.UnloadAudioData();

            // The source is destroyed. Keys stay in the table with null values, and PlayEffect then
            // skips them. This needs audioFiles to have been set by OnLevelLoaded.
            Destroy(_effects[e]);
            _effects[e] = null;
        }
    }
}

/// <summary>
/// Component placed in a scene. OnLevelLoaded finds it by scene name and builds one effect source
/// for each listed clip.
/// </summary>
public class QnAudioContainer : MonoBehaviour
{
    public List<QnAudioInfo> _AudioInfo = new List<QnAudioInfo>();
}

/// <summary>
/// Serializable so that Unity stores the list entries with the container; QnAudio reads only _clip.
/// </summary>
[Serializable]
public class QnAudioInfo
{
    public AudioClip    _clip;
    public bool         _isLooped;
    public float        _volume = 1;
    public float        _fadeIn = .2f;
    public float        _fadeOut = .2f;

    public QnAudioInfo()
    {
    }

    public QnAudioInfo(AudioClip clip, bool IsLooped, float Volume)
    {
        _clip = clip;
        _isLooped = IsLooped;
        _volume = Volume;
    }

    public void SetVolume(float Volume)
    {
        _volume = Volume;
    }

    public void SetIsLooped(bool IsLooped)
    {
        _isLooped = IsLooped;
    }
}
