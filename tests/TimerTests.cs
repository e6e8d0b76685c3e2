using UnityEngine;
using Xunit;

public class TimerTests
{
	static Timer StartTimer(float seconds, System.Action onOver)
	{
		Timer timer = null;
		Engine.RegisterScene(90, () => { timer = new GameObject("Timer").AddComponent<Timer>(); });
		Engine.Start(90);
		timer.Initialize(seconds, true, () => onOver());
		return timer;
	}

	[Fact]
	public void Timer_CountsDownOverFramesAndCallsBackOnceAtZero()
	{
		int calls = 0;
		Timer timer = StartTimer(2.5f, () => calls++);
		Assert.Equal("0:03", timer.ToString());
		Engine.Run(1f);
		Assert.Equal("0:02", timer.ToString());
		Engine.Run(1.6f);
		Assert.Equal(1, calls);
		Assert.False(timer.IsTicking);
		Assert.Equal("0:00", timer.ToString());
	}

	[Fact]
	public void Timer_RoundsSecondsUpAndCarriesSixtyIntoMinutes()
	{
		Timer timer = StartTimer(119.5f, () => { });
		Assert.Equal("2:00", timer.ToString());
		Engine.Run(0.6f);
		Assert.Equal("1:59", timer.ToString());
		timer.Reset(true, () => { });
		Assert.Equal("2:00", timer.ToString());
		Assert.False(timer.IsTicking);
	}
}
