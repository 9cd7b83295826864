using UnityEngine;

/// <summary>
/// Adds nothing to QnHoItem; the click and drag handling is inherited unchanged.
/// </summary>
public class QnHoCollectionItem : QnHoItem
{
    // Use this for initialization
    void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
