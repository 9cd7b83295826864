/*
 * Keeps a list of played sound names that survives scene loads, where each entry expires after a
 * fixed delay: LogPlayedSound appends a name and schedules one removal of the oldest entry
 * _messageTime seconds later.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class QnSoundLog : MonoBehaviour {

    public static bool sound_log_exist = false;
    public static string audioPlayedDisplayText;
    public static List<string> logMessages = new List<string>();
    public static GameObject thisSoundLogObject;

    private int _numberOfDisplayedLogMessages;
    private string _displayText;
    private float _messageTime = 3f;

    void Awake () {
		thisSoundLogObject = gameObject;
		sound_log_exist = true;
        DontDestroyOnLoad ( transform.gameObject);
    }

    private void ResetMouseClick () {
        _numberOfDisplayedLogMessages-- ;
    }

    public static void LogPlayedSound (string name) {
        // Names logged before any instance's Awake are dropped, since the object reference is not
        // yet set.
        if ( sound_log_exist ) {
            logMessages.Add(name) ;
            thisSoundLogObject.GetComponent<QnSoundLog>().InvokeRemovingFirstLogMessage() ;
        }
    }

    public void InvokeRemovingFirstLogMessage () {
        Invoke ( "RemoveFirstLogMessage", _messageTime ) ;
    }

    public void RemoveFirstLogMessage () {
        // With equal delays, each removal takes the oldest entry; names logged at 0s and 1s leave
        // at 3s and 4s.
        logMessages.RemoveAt(0) ;
    }

    public static void ResetPlayedSoundLog () {
        audioPlayedDisplayText = String.Empty;
    }
}
