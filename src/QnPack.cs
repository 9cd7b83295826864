/*
 * Defines a pack button whose click plays animation 1 on its element.
 */
using UnityEngine;
using DG.Tweening;

public class QnPack : QnEvent
{
	public override void PointerClick()
	{
		this._element.Animate(1, 1f, float.NegativeInfinity, 0f);
	}
}
