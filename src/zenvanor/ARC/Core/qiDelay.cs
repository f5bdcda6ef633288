using System;
using UnityEngine;

namespace zenvanor.ARC.Core
{
	/// <summary>
	/// Stays for the specified period - it's like GoTo DelayInterval - for EventQueues.
	/// </summary>
	public class qiDelay : AQueueItem
	{
		DateTime _start;
		int _duration;
		
		public qiDelay(int msec) : base(false)
		{
			_name = "delay";
			_duration = msec;
		}
		
		protected override void _Start ()
		{
			_start = DateTime.Now;
		}

		public override bool canStart 
		{
			get 
			{
				// Starts at once, whatever else is playing.
				return true;
			}
		}

		public override bool isFinished
		{
			get 
			{
				if (!_started) return false;

				// Finished once more than msec milliseconds have passed since Start; 0 or less
				// finishes on the next check.
				return DateTime.Now > _start.AddMilliseconds(_duration);
			}
		}
	}
}
