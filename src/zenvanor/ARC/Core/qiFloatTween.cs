using System;
using UnityEngine;

namespace zenvanor.ARC.Core
{
	/// <summary>
	/// Deals the segment 0 - 1 by the specified time inteval from the game start.
	/// Useful for complex timelined processes.
	/// Example: 
	/// --count from 0 to 10 for 3 seconds
	/// EventPool.Add(new qiFloatTween(0, 3000, delegate(float arg)
	///     {
	///         int val = (int)(10 * arg);
	///         Debug.Log(val.ToString());
	///     }));
	/// </summary>
	public class qiFloatTween : qiDelayedEvent
	{
		/// <summary>
		/// Method to be called from time to time.
		/// </summary>
		public delegate void FloatHandler(float arg);
		protected DateTime endTime;
		double totalMS;
		protected TimeSpan playSpan;

		/// <summary>
		/// The moment before which the handler is not called again.
		/// </summary>
		protected DateTime nxtChk;
		/// <summary>
		/// If zero, calls the _handSome at each Update 
		/// Otherwise - will not call method more often than 
		/// the specified number of times per second.
		/// </summary>
		int maxCallsPSec;
		protected FloatHandler _handSome;
		
		/// <summary>
		/// for the sake of compatibility - use the below one.
		/// </summary>
		public qiFloatTween(int StartSpan, int PlaySpan, FloatHandler Handler, int MaxCallsPSec = 0) : 
			this(new TimeSpan(0,0,0,0,StartSpan), new TimeSpan(0,0,0,0,PlaySpan), Handler, MaxCallsPSec)
		{

		}
		/// <summary>
		/// Constructor.
		/// </summary>
		public qiFloatTween(TimeSpan StartSpan, TimeSpan PlaySpan, FloatHandler Handler, int MaxCallsPSec = 0) : base(StartSpan, false)
		{
			playSpan = PlaySpan;
			_handSome = Handler;
			totalMS = PlaySpan.TotalMilliseconds;
			this.maxCallsPSec = MaxCallsPSec;
		}

		public override bool isFinished
		{
			get 
			{
				if (!isStarted) return false;
				return (DateTime.Now>endTime);
			}
		}
		
		double getTimeProgress()
		{
			// Progress counts from playtime, which is fixed the first time canStart is read, not
			// from _Start.
			return (DateTime.Now - playtime).TotalMilliseconds;
		}
		
		protected override void _Start ()
		{
			// endTime counts playSpan from the moment the pool starts the item.
			endTime = DateTime.Now + playSpan;
			nxtChk = DateTime.Now;
		}
		
		protected override void _Update ()
		{
			if (maxCallsPSec > 0)
			{
				if (nxtChk > DateTime.Now) return;
				
				// For example, MaxCallsPSec 20 leaves a gap of 1000 / 20 = 50 ms between handler
				// calls.
				double mcp = 1000d / maxCallsPSec;
				nxtChk = DateTime.Now.AddMilliseconds(mcp);
			}
			
			float arg = (float)(getTimeProgress() / totalMS);
			// Negative progress skips the call; values above 1 are clamped, so the handler never
			// gets more than 1.
			if (arg<0) return;
			if (arg>1) arg = 1;
			
			_handSome(arg);
		}
	}
}
