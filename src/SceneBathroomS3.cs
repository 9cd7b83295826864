/*
 * Scene code whose only behaviour is in OnOpen, which picks how the "siluete" element appears from
 * the inherited clue item.
 */
using UnityEngine;

public class SceneBathroomS3 : TSceneCode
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
		// On a match with the journalist clue, the silhouette is shown and then given the
		// "anim_shadow" effect. On any other clue value it is hidden.
		if (_clueItem == "clue_item_journalist")
		{
			Element("siluete").Show(1f);
			Element("siluete").AnimateFx("anim_shadow",1f);
		}
		else
		{
			Element("siluete").Hide(0f, true);
		}
	}

	protected override void OnUpdate()
	{
	}
}
