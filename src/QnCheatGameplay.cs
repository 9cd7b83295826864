/*
 * Cheat button handlers. One forwards its id to the current scene as a gameplay action. The other
 * treats the id as a chapter number, makes it current, raises the last reached chapter if needed
 * and loads that chapter's case map.
 */
using UnityEngine;
using UnityEngine.UI;

public class QnCheatGameplay : QnBehaviour
{
    public string id;

    public void GoToGameplayAction()
    {
        game.CurrentSceneScript.SendMessage("GoToGameplayAction", id, SendMessageOptions.DontRequireReceiver);
        hud.HideCheats();
    }

    public void GoToChapter()
    {
        hud.HideCheats();
        TGlobalSingleton<QnGlobals>.Instance.ClearObjectives();

        // The id must be numeric or int.Parse throws; QnCheats assigns two-digit ids such as "03".
        int chapter = int.Parse(id);
        TGlobalSingleton<QnGlobals>.Instance.CurrentChapter = chapter;

        // The last reached chapter is only ever raised here, never lowered.
        if (chapter > TGlobalSingleton<QnGlobals>.Instance.LastChapter)
            TGlobalSingleton<QnGlobals>.Instance.LastChapter = chapter;

        game.SwitchScene(TGlobalSingleton<QnGlobals>.Instance.GetCaseMapLevel(id));
    }
}
