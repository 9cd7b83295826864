using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// How the game's own classes are joined through the engine: input blocking, and the pressed
// highlight of a press that slides off.
public class EngineJoinTests
{
	[Fact]
	public void DisabledInputComesBackOnlyAfterTheLastRequestRunsOut()
	{
		GameRun.Fresh();
		QnGame game = QnGame.Instance;

		game.DisableInputFor(1f);
		game.DisableInputFor(2f);
		EngineHost.RunSeconds(1.5f);
		Assert.True(game.disabledInput);

		EngineHost.RunSeconds(1f);
		Assert.False(game.disabledInput);
	}

	[Fact]
	public void APressThatSlidesOffAPinLeavesItUnlit()
	{
		GameRun.Play(GameRun.NewSaveFolder());
		GameRun.SkipOpening();
		GameObject pin = GameObject.Find("01_01_front_of_the_house_pin");
		EngineHost.Press(pin);
		// The pointer leaves the pin, then lifts over another one: no click follows.
		ExecuteEvents.Execute(pin, new PointerEventData(), ExecuteEvents.pointerExitHandler);
		EngineHost.Release(GameObject.Find("01_04_basement_pin"));
		EngineHost.RunSeconds(1f);
		Assert.False(pin.GetComponent<QnLocation>().pressed.gameObject.activeSelf);
	}
}
