/*
 * Steps a one-second CountDownTimer through fixed 0.1 s frames and checks that it stops at zero
 * and fires onComplete once.
 */
using Obnedor;
using UnityEngine;
using Xunit;

namespace Shanghai.Tests
{
	public class CountDownTimerTests
	{
		[Fact]
		public void TimerReachesZeroOverFramesAndFiresOnce()
		{
			Player.Reset();
			var timer = new GameObject("Timer").AddComponent<CountDownTimer>();
			timer.startTime = 1f;
			int completed = 0;
			timer.onComplete = t => completed++;
			timer.TimerStart();
			// Nine frames total 0.9 s, short of the 1 s start.
			for (int i = 0; i < 9; i++) Player.RunFrame(0.1f);
			Assert.Equal(0, completed);
			Assert.True(timer.countDown > 0f);
			// Five more frames pass 1 s; frames after zero must not fire onComplete again.
			for (int i = 0; i < 5; i++) Player.RunFrame(0.1f);
			Assert.Equal(1, completed);
			Assert.Equal(0f, timer.countDown);
			Assert.False(timer.isTimer);
		}
	}
}
