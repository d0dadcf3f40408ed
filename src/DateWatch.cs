/*
 * Simulates a running clock: SetDate fixes a start date, and while ticking, Update adds elapsed
 * milliseconds to deltaTime so Now returns the start date plus that total. The day helpers
 * truncate Now to midnight. For example, a Now of 14:30 gives today at 00:00, GetTodayForHour(9)
 * gives 09:00 of that day, and GetYesterday gives the previous midnight.
 */
using UnityEngine;

public class DateWatch : MonoBehaviour {
	
	private const string DateFormat = "yyyy-MM-dd HH:mm:ss";
	
	public enum TimeMode
	{
		DeltaTime,
		SmoothDeltaTime,
		DeltaTimeWithSuspend
	}
	
	protected long oldTicks;
	protected double deltaTime;
	
	public TimeMode timeMode = TimeMode.DeltaTimeWithSuspend;
	protected System.DateTime _startDate = System.DateTime.Now;
	public System.DateTime Now
	{
		get{
			return _startDate.AddMilliseconds(deltaTime);
		}
	}

	public bool isTicks{
		get;
		private set;
	}

	public void SetDate(System.DateTime startDate, bool autoStart = true)
	{
		// Copies only the ticks, so the stored date's Kind is Unspecified.
		_startDate = new System.DateTime(startDate.Ticks);
		// The baseline is the current DateUtil.Now ticks, so suspend-mode updates add only the
		// time elapsed since this call.
		oldTicks = Obnedor.DateUtil.Now.Ticks;
		deltaTime = 0;
		if(autoStart){
			OnStart();
		}
	}
	
	/// <summary>
	/// In suspend mode SetDate should run first, since it sets the tick baseline that Update
	/// measures from.
	/// </summary>
	public void OnStart(){
		isTicks = true;
	}
	
	public void OnStop(){
		isTicks = false;
	}
	
	void Update ()
	{
		if(!isTicks) return;

		switch(timeMode)
		{
		case TimeMode.DeltaTime:
			// Converts seconds to milliseconds before adding to the millisecond total.
			deltaTime += Time.deltaTime * 1000.0;
		break;
		case TimeMode.SmoothDeltaTime:
			deltaTime += Time.smoothDeltaTime * 1000.0;
		break;
		case TimeMode.DeltaTimeWithSuspend:
			
			long nowTicks = Obnedor.DateUtil.Now.Ticks;
			deltaTime += (nowTicks - oldTicks) / (double) System.TimeSpan.TicksPerMillisecond;
			oldTicks = nowTicks;
			break;
		}
	}
	
	
	public System.DateTime GetToday(){
		return ConvertToday(Now);
	}
	
	public System.DateTime GetTodayForHour(int hour){
		return GetToday().AddHours(hour);
	}
	
	public System.DateTime GetYesterday(){
		return GetToday().AddDays(-1);
	}
	
	/// <summary>
	/// Static, and AdManager uses it to compare days regardless of time of day.
	/// </summary>
	public static System.DateTime ConvertToday(System.DateTime date)
	{
		return new System.DateTime( 
		                           date.Year,
		                           date.Month,
		                           date.Day
		                           ,0
		                           ,0
		                           ,0
		                           );
	}
}
