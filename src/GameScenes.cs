/*
 * Stores a list of scene strings as an asset, created from the editor's "Data/Game Scenes" create
 * menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "GameScenes", menuName = "Data/Game Scenes", order = 1)]
public class GameScenes : ScriptableObject
{
    public List<string> scenes;
}
