/*
 * Editor-created asset holding a chapter number, default 1, and a list of objectives.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "ObjectivesData", menuName = "Data/Objectives", order = 1)]
public class ObjectivesData : ScriptableObject
{	
	public int chapter = 1;

	public List<Objective> objectives = new List<Objective>(); 
}
