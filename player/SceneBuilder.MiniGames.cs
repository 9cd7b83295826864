// The player's scene builder: each mini-game scene with the objects its script looks up, and the
// mini-games' bundle prefabs.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static partial class SceneBuilder
{
	// Lays out a mini-game scene once its fields are filled.
	private static void BuildMiniGame(Component code)
	{
	}

	// The pile-search types, shooting opponents and tangram photos of the mini-games' bundles.
	private static GameObject MiniGamePrefab(string path)
	{
		return null;
	}
}
