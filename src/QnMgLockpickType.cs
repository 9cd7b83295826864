/*
 * Holds one lock variant's pins, pick holder, and green and red glows indexed like the pins.
 */
using UnityEngine;

public class QnMgLockpickType : QnElement {
	[Header("QnMgLockpickType Properties")]
	public QnElement[] pins;

	public QnElement pick_holder;

	public QnElement[] ADD_glow_green;

	public QnElement[] ADD_glow_red;
}
