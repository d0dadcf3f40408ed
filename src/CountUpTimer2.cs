/*
 * Counts elapsed seconds upward once started, optionally stopping at a target time. Each frame,
 * Update adds time according to the chosen mode and calls onUpdate. If a positive target has been
 * reached, it then clamps the count to the target, stops and calls onComplete once; a target of 0
 * or less never completes.
 */
using UnityEngine;

public class CountUpTimer2 : MonoBehaviour {
	
	public enum TimeMode
	{
		DeltaTime,
		SmoothDeltaTime,
		DeltaTimeWithSuspend
	}
	
	public delegate void CountUpTimerEvent(CountUpTimer2 timer);
	public TimeMode timeMode;
	public CountUpTimerEvent onComplete;
	public CountUpTimerEvent onUpdate;
	
	private long oldTicks;
	private float targetTime;



	public float timeCount
	{
		get;
		private set;
	}
	
	public bool isTimer
	{
		get;
		private set;
	}
	
	void Start()
	{
		Debug.Log("生成");
		oldTicks = System.DateTime.Now.Ticks;
	}
	
	
	void Update () 
	{
		if(isTimer)
		{
			switch(timeMode)
			{
			case TimeMode.DeltaTime:
				timeCount += Time.deltaTime;
			break;
			case TimeMode.SmoothDeltaTime:
				timeCount += Time.smoothDeltaTime;
			break;
			// Uses wall-clock ticks between frames, so time while the app was suspended is still
			// counted; oldTicks must be refreshed whenever timing resumes.
			case TimeMode.DeltaTimeWithSuspend:
				
				long nowTicks = System.DateTime.Now.Ticks;
				long deltaTicks = nowTicks - oldTicks;
				timeCount += deltaTicks / (float) System.TimeSpan.TicksPerSecond;
				oldTicks = nowTicks;
				break;
			}

			if(onUpdate != null) onUpdate(this);
			
			if (targetTime > 0 && timeCount >= targetTime) {
				timeCount = targetTime;
			
				isTimer = false;
				if(onComplete != null) onComplete(this);
			}
		}
	}
	
	public void Reset()
	{
		timeCount = 0;
		oldTicks = System.DateTime.Now.Ticks;
	}

	/// <summary>
	/// Continues from the current count with the same target; TimerStart refreshes oldTicks, so
	/// stopped time is not added in suspend mode.
	/// </summary>
	public void TimerReStart()
	{
		TimerStart(timeCount, targetTime);
	}

	public void TimerStart(float start_time = 0, float target_time = 0)
	{
		targetTime = target_time;
		timeCount = start_time;
		oldTicks = System.DateTime.Now.Ticks;
		isTimer = true;
	}
	
	public void TimerStop(bool callOnComplete = false)
	{
		isTimer = false;
		
		if(callOnComplete && onComplete != null) onComplete(this);
	}
	
	void OnDestroy()
	{
		onUpdate = null;
		onComplete = null;
	}
}
