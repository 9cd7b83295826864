/*
 * Supplies the names of the walk, idle and turn animations for the current path state. Each getter
 * indexes its list with _currentState.
 */
using UnityEngine;
using System.Collections.Generic;

public class QnAreaInfo : TSingleton<QnAreaInfo>
{
	public List<string> ForwardAnimations = new List<string>(1){"ed_walk"},
						BackwardAnimations = new List<string>(1){"ed_walk"},
						IdleAnimations = new List<string>(1){"ed_idle"},
						TurnAnimations = new List<string>(1){"ed_turn"};
	public string GotoAnimation = string.Empty;

	int _currentState = 0;
	public float animSpeed = 1.0f;

	public int GetPathState()
	{
		return _currentState;
	}

	public string GetForwardAnimation()
	{
		return ForwardAnimations[_currentState];
	}

	public string GetBackwardAnimation()
	{
		return BackwardAnimations[_currentState];
	}

	public string GetIdleAnimation()
	{
		return IdleAnimations[_currentState];
	}

	public string GetTurnAnimation()
	{
		string animName = null;
		// Unlike the other getters, this one checks the list length and returns null when
		// TurnAnimations has no entry for the current state, instead of throwing.
		if(TurnAnimations.Count > _currentState)
		{
			animName = TurnAnimations[_currentState];
		}

		return animName;
	}
}
