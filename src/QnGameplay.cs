/*
 * Stores one chapter's data as a ScriptableObject asset made from the Data/Gameplay menu: chapter
 * number, next-chapter time and cost, objectives, and the ordered action list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "GameplayData", menuName = "Data/Gameplay", order = 5)]
[Serializable]
public class QnGameplay : ScriptableObject
{
	public int chapter = 1;

	public int nextChapterTime;

	public int nextChapterCost;

	public ObjectivesData objectives;

	public List<QnGameAction> actions = new List<QnGameAction>();
}
