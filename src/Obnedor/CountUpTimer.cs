/*
 * Counts up from startTime and fires onComplete repeatedly, once every interval. TimerStart saves
 * the first callTime as the interval in SaveTime. Each time countUp reaches callTime, callTime
 * advances by that interval, so with callTime 10 the events come at 10, 20 and 30.
 */
using UnityEngine;


namespace Obnedor{
	public class CountUpTimer : MonoBehaviour {

		public enum TimeMode{
			DeltaTime,
			SmoothDeltaTime,
			DeltaTimeWithSuspend
		}

		public delegate void CountUpTimerEvent(CountUpTimer timer);
		public TimeMode timeMode;
		//スタートの時間
		public float startTime;
		//タイマーが呼ばれる時間
		public float callTime;
		//セーブしたコールタイム
		private float SaveTime;
		public CountUpTimerEvent onComplete;
		public CountUpTimerEvent onUpdate;

		private long oldTicks;

		public float countUp{
			get;
			private set;
		}

		public bool isTimer{
			get;
			private set;
		}

		void Start(){
			Reset();
		}

		void Update () {
			if(isTimer){
				switch(timeMode){
				case TimeMode.DeltaTime:
					countUp += Time.deltaTime;
					break;
				case TimeMode.SmoothDeltaTime:
					countUp += Time.smoothDeltaTime;
					break;
				case TimeMode.DeltaTimeWithSuspend:
					long nowTicks = System.DateTime.Now.Ticks;
					long deltaTicks = nowTicks - oldTicks;
					countUp += deltaTicks / (float) System.TimeSpan.TicksPerSecond;
					oldTicks = nowTicks;
					break;
				}
				
				if(onUpdate != null) onUpdate(this);
				// At most one event fires per frame, even if several intervals passed.
				if(countUp >= callTime){
					callTime += SaveTime;
					if(onComplete != null) onComplete(this);
				}
			}
		}

		public void Reset(){
			countUp = startTime;
			// Restores only the first threshold, and only while running.
			if(isTimer) callTime = SaveTime;
			oldTicks = System.DateTime.Now.Ticks;
		}

		public void TimerStart(){
			SaveTime = callTime;
			countUp = startTime;
			oldTicks = System.DateTime.Now.Ticks;
			isTimer = true;
		}

		public void TimerStop(bool callOnComplete = false){
			isTimer = false;
			
			if(callOnComplete && onComplete != null) onComplete(this);
		}
		
		/// <summary>
		/// Resumes without refreshing oldTicks, so in suspend mode the first update adds the whole
		/// stopped time.
		/// </summary>
		public void Replay(){
			isTimer = true;
		}

		void OnDestroy()
		{
			onUpdate = null;
			onComplete = null;
		}
	}
}
