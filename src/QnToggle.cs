/*
 * Two-state switch that shows either its on or its off element; Start applies the inspector's
 * activated value, and each click flips it.
 */
using UnityEngine;

public class QnToggle : QnEvent {
	
	public QnElement on;
	public QnElement off;
	
	public bool activated;
	
	public QnToggle() {}
	
	void Start()
	{
		if(activated)
		{
			Activate();
		}
		else
		{
			Deactivate();
		}
	}
	
	public override void PointerClick()
	{
		Toggle();
	}
	
	public void Toggle()
	{
		if (activated)
		{
			Deactivate();
		}
		else
		{
			Activate();
		}
	}
	
	public void Activate()
	{
		on.Show();
		off.Hide(0f, true);
		activated = true;
	}
	
	public void Deactivate()
	{
		on.Hide(0f, true);
		off.Show();
		activated = false;
	}
	 
}
