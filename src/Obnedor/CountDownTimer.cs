/*
 * Counts down in seconds from startTime to zero. Update subtracts elapsed time according to the
 * chosen mode and calls onUpdate. When the count reaches zero, it clamps the count to 0, stops and
 * calls onComplete once. SetCount changes the value without starting or stopping the timer.
 */
using UnityEngine;

namespace Obnedor{
	public class CountDownTimer : MonoBehaviour {

		public enum TimeMode{
			DeltaTime,
			SmoothDeltaTime,
			DeltaTimeWithSuspend
		}

		public delegate void CountDownTimerEvent(CountDownTimer timer);
		public TimeMode timeMode;
		public float startTime;
		public CountDownTimerEvent onComplete;
		public CountDownTimerEvent onUpdate;

		private long oldTicks;

		public float countDown{
			get;
			private set;
		}

		public bool isTimer{
			get;
			private set;
		}

		/// <summary>
		/// Reset reloads startTime but keeps isTimer, so a TimerStart made earlier in the same
		/// frame still runs from startTime.
		/// </summary>
		void Start(){
			Reset();
		}

		void Update () {
			if(isTimer){
				switch(timeMode){
				case TimeMode.DeltaTime:
					countDown -= Time.deltaTime;
					break;
				case TimeMode.SmoothDeltaTime:
					countDown -= Time.smoothDeltaTime;
					break;
				case TimeMode.DeltaTimeWithSuspend:
					// DateTime ticks are 100 ns units; e.g. 5,000,000 ticks over
					// TicksPerSecond is 0.5 s. A clock change alters the result.
					long nowTicks = System.DateTime.Now.Ticks;
					long deltaTicks = nowTicks - oldTicks;
					countDown -= deltaTicks / (float) System.TimeSpan.TicksPerSecond;
					oldTicks = nowTicks;
					break;
				}
				
				OnUpdate();
				if(countDown <= 0f){
					countDown = 0f;
					isTimer = false;
					if(onComplete != null) onComplete(this);
				}
			}
		}

		public void OnUpdate(){
			if(onUpdate != null) onUpdate(this);
		}

		public void SetCount(float count, bool onupdate = true){
			this.countDown = count;
			if(onupdate){
				OnUpdate();
			}
		}

		/// <summary>
		/// Unlike TimerStart, this does not start the timer.
		/// </summary>
		public void Reset(){
			countDown = startTime;
			oldTicks = System.DateTime.Now.Ticks;
		}

		public void TimerStart(){
			countDown = startTime;
			oldTicks = System.DateTime.Now.Ticks;
			isTimer = true;
		}

		public void TimerStop(bool callOnComplete = false){
			isTimer = false;
			// Keeps the count from reading below 0, for example after SetCount with a negative
			// value.
			if(countDown <= 0f){
				countDown = 0f;
			}
			
			if(callOnComplete && onComplete != null) onComplete(this);
		}

		void OnDestroy()
		{
			onUpdate = null;
			onComplete = null;
		}
	}
}
