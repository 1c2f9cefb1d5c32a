/*
 * Checks that an action scheduled with delay 0 waits for the next frame, then runs with its
 * argument.
 */
using UnityEngine;
using Xunit;

public class EngineTests
{
	[Fact]
	public void SchedulerHelperFiresScheduledActionOnAFrame()
	{
		GameTest.Restart();
		GameTest.Make("GameSchedulerHelper", typeof(GameSchedulerHelper));
		object fired = null;
		TheGame.scheduler.schedule(0, p => fired = p, "done");

		// Scheduling alone does not call the action.
		Assert.Null(fired);
		Frames.Run(1);
		Assert.Equal("done", fired);
	}
}
