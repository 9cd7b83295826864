using UnityEngine;

/// <summary>
/// All hooks are empty, including OnHoFinished, so finishing the hidden-object search here triggers
/// nothing.
/// </summary>
public class SceneDoctorsRoom : TSceneCode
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
	}

	protected override void OnUpdate()
	{
	}

	protected override void OnHoFinished()
	{
	}
}
