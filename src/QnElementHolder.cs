/*
 * Gathers every QnElement that Resources.FindObjectsOfTypeAll returns, skipping those marked
 * dontSave, and lets Get find one by name, returning the first match. CheckSaveGame rebuilds that
 * list and returns true when its scan meets a destroyed entry or a name shared by two elements.
 * Reset also removes an extra holder on the same GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class QnElementHolder : MonoBehaviour {

	public List<QnElement> _elements = new List<QnElement>();


	public void Reset()
	{
		FindAllQnElements();
		CheckDuplicates();
		if(GetComponents<QnElementHolder>().Length > 1){
			Invoke("DestroyThis",0f);
		}
	}

	void DestroyThis()
	{
		DestroyImmediate(this);
	}

	void FindAllQnElements()
	{
		_elements.Clear();
		QnElement[] list = Resources.FindObjectsOfTypeAll(typeof(QnElement)) as QnElement[];
		for(int i = 0; i < list.Length; i ++){
			if(list[i] != null && !list[i].dontSave){
				if(!_elements.Contains(list[i]))
					_elements.Add(list[i]);
				else
					Debug.LogError("Duplicate Object: " + list[i].name);
			}
		}
	}

	public bool CheckDuplicates()
	{
		for(int i = 0; i < _elements.Count; i ++)
		{
			for(int j = i + 1; j < _elements.Count; j ++){
				if(_elements[i] == null && i < _elements.Count){
					Debug.LogError("QnElementHolder for scene has not been updated. Game will Crash!");
					return true;
				}
				if(_elements[i].name == _elements[j].name){
					// FindObjectsOfTypeAll also returns objects outside loaded scenes, such as
					// prefab assets, so a name clash counts only when both objects sit in loaded
					// scenes.
					if(_elements[i].gameObject.scene.isLoaded){
						if(_elements[j].gameObject.scene.isLoaded){
							Debug.LogError("DUPLICATE OBJECT: " + _elements[i].name + " SAVE GAME WONT FUNCTION PROPERLY!");
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	public QnElement Get(string elementName)
	{
		for(int i = 0; i < _elements.Count; i ++)
		{
			if(_elements[i].name.CompareTo(elementName) == 0){
				return _elements[i];
			}
		}
		return null;
	}

	public bool CheckSaveGame()
	{
		FindAllQnElements();
		return CheckDuplicates();
	}
}
