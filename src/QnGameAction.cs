/*
 * Describes one serializable step of a chapter script: its kind, id, name and free-form string
 * parameters.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class QnGameAction
{
	public enum QnGameActionType
	{
		OBJECTIVE,
		DIALOG,
		MINIGAME,
		LOCATION_UNLOCK,
		CHAPTER_END,
		CUSTOM,
		NONE
	}

	public string id;

	public QnGameActionType type;

	public string name;

	/// <summary>
	/// Initialized here, so a newly built action never has a null list.
	/// </summary>
	public List<string> parameters = new List<string>();

	public QnGameAction()
	{
	}

	public QnGameAction(QnGameActionType type, string name)
	{
		this.type = type;
		this.name = name;
	}
}
