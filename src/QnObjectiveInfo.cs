/*
 * Holds inspector references to an objective info panel and its objective entries.
 */
using UnityEngine;
using TMPro;

public class QnObjectiveInfo : QnBehaviour {
	
	public QnElement objectiveInfo;
	
	public QnElement[] objectives;
	
	
	
	public QnObjectiveInfo() {}
		
}
