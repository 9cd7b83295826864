/*
 * Tags a scene as SCENE or HO and records its parent scene's name.
 */
using UnityEngine;

public class QnSceneInfo : QnBehaviour
{
    public enum SceneType { SCENE, HO }
    public SceneType sceneType;
    public string parentScene = string.Empty;

	// Use this for initialization
	void Start () 
	{
		
	}
}
