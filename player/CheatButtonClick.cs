using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The click a cheat button's prefab wires to its QnCheatGameplay: a chapter button jumps to its
/// chapter, a gameplay button to its action. Unity copies such a wiring to each copy of the prefab;
/// the engine stand-in copies no listeners, so each copy adds its own.
/// </summary>
public class CheatButtonClick : MonoBehaviour
{
	public bool chapter;

	private void Awake()
	{
		QnCheatGameplay button = GetComponent<QnCheatGameplay>();
		GetComponent<QnEvent>().OnClick.AddListener(chapter ? (UnityAction)button.GoToChapter : button.GoToGameplayAction);
	}
}
