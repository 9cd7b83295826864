using UnityEngine;

/// <summary>
/// Has no behaviour of its own beyond TSceneCode.
/// </summary>
public class SceneCastleMap : TSceneCode { }
