/*
 * Checks Utility.AddTimer's one-shot, looping, counted and throwing timers by stepping the booted
 * client in 0.1 s frames and counting handler runs.
 */
using System;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TimerTests
{
	// Timers tick in the running client's frames: Global.OnUpdate takes Clock.deltaTimeSec from the
	// frame time, then counts every timer down by it.
	static void Frames(int n)
	{
		Host.RunFrames(n, 0.1f);
	}

	[Fact]
	public void OnceRunsWhenItsTimeIsUp()
	{
		TestEnv.Boot();
		int runs = 0;
		Utility.AddTimer(0.25f, () => runs++);
		Frames(2);
		Assert.Equal(0.1f, Clock.instance.deltaTimeSec);
		// After two frames only 0.2 s has passed, short of 0.25 s, so nothing has run.
		Assert.Equal(0, runs);
		Frames(4);
		Assert.Equal(1, runs);
	}

	[Fact]
	public void LoopRestartsAfterEachRun()
	{
		TestEnv.Boot();
		int runs = 0;
		Utility.AddTimer(0.25f, () => runs++, true);
		Frames(9);
		// Nine frames make 0.9 s, which holds three 0.25 s periods.
		Assert.Equal(3, runs);
	}

	[Fact]
	public void LoopWithCountStopsAfterCount()
	{
		TestEnv.Boot();
		int runs = 0;
		Utility.AddTimer(0.05f, () => runs++, true, 2);
		Frames(5);
		// The 0.05 s period is shorter than a frame, but the count of 2 stops the timer after two
		// runs.
		Assert.Equal(2, runs);
	}

	[Fact]
	public void ZeroTimeRunsAtOnce()
	{
		TestEnv.Boot();
		int runs = 0;
		Utility.AddTimer(0, () => runs++);
		// A zero time runs the handler inside AddTimer, before any frame.
		Assert.Equal(1, runs);
	}

	[Fact]
	public void ThrowingHandlerIsLoggedAndDropped()
	{
		TestEnv.Boot();
		int runs = 0;
		Utility.AddTimer(0.05f, () => { runs++; throw new InvalidOperationException("timer boom"); }, true);
		Frames(3);
		// The exception is logged and the looping timer is dropped, so the handler runs only once.
		Assert.Equal(1, runs);
		Assert.Contains("----- Timer execute error, msg = timer boom", TestEnv.Log);
	}
}
