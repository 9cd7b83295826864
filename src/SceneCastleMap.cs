/*
 * Scene script that adds nothing to its TSceneCode base.
 */
using UnityEngine;

public class SceneCastleMap : TSceneCode { }
