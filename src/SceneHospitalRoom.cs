/*
 * Scene code whose OnOpen can reveal a broken window from the inherited clue item. Its other
 * overrides, OnHoFinished included, are empty.
 */
using UnityEngine;

public class SceneHospitalRoom : TSceneCode
{
	protected override void OnSerialize(int version, QnBinaryWriter writer)
	{
	}

	protected override void OnDeserialize(int version, QnBinaryReader reader)
	{
	}

	protected override void OnInit()
	{
	}

	protected override void OnOpen()
	{
		// There is no else branch. For any clue value but "clue_bullet_2", OnOpen leaves the
		// window element as it is.
		if (_clueItem == "clue_bullet_2")
		{
			Element("broken_window").Show(1f);
		}
	}

	protected override void OnUpdate()
	{
	}

	protected override void OnHoFinished()
	{
	}
}
