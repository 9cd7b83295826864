/*
 * Holds data for one dialog scene: a background, left and right characters with their starting
 * expressions, and an ordered list of sentences, each giving a speaking character and an
 * expression.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(QnElement))]
public class QnDialog : QnBehaviour
{
	public Sprite background;

	public int leftCharacter;

	public QnCharacter.CharacterExpression leftCharacterStartExpression;

	public int rightCharacter;

	public QnCharacter.CharacterExpression rightCharacterStartExpression;

	public List<QnDialog.QnDialogSentence> sentences;

	[System.Serializable]
	public class QnDialogSentence
	{
		public int character;

		public QnCharacter.CharacterExpression expression;
	}
}
