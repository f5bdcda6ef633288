/*
 * Measures wall-clock milliseconds between marks and sends each lap to the debug display; laps are
 * measured and the timer restarts only while that display is enabled.
 */
using System;

namespace zenvanor.ARC.Core
{
	public class TimeProfiler
	{
		private DateTime started;

		public TimeProfiler()
		{
			ResetTimer();
		}

		public void ResetTimer()
		{
			started = DateTime.Now;
		}

		public void MarkTime(string Message)
		{
			if (AScript.DebugParamsDisplay_enabled)
			{
				AScript.DebugParamsDisplay_Update(Message,
					((int) (DateTime.Now.Subtract(started)).TotalMilliseconds).ToString());
				ResetTimer();
			}
		}
	}
}
