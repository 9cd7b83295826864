using UnityEngine;
using Xunit;

// How the game's own classes are joined through the engine: input blocking.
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
}
