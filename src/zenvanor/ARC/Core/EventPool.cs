using zenvanor.ARC.Core;
using System;
using System.Collections.Generic;


namespace zenvanor.ARC.Core
{
	/// <summary>
	/// A list for all timed events - it should be one per unity scene.
	/// </summary>
	public class EventPool
	{
		List<ATimedEvent> events;
		
		public EventPool()
		{
			events = new List<ATimedEvent>();
		}
		/// <summary>
		/// Starts timed events when time has come and thow them away, when they are finished.
		/// </summary>
		public void Update ()
		{
			if (events.Count == 0) return;
			
			for (int c = 0; c < events.Count; c ++) 
			{
				ATimedEvent it = events[c];
				if (!it.isStarted) 
				{					
					// A newly started event is not updated in the same pass; its Update begins on
					// the next call.
					if (it.canStart) it.Start();
				}
				else if (it.isFinished)
				{
					// Removal comes one pass after the item reports finished; stepping c back
					// keeps the next item from being skipped.
					events.RemoveAt(c);
					c--;
				}
				else
				{
					it.Update();
				}
			}
		}
		/// <summary>
		/// Adds the specified event.
		/// </summary>
		public void Add(ATimedEvent arg)
		{
			events.Add(arg);
			// The list is re-sorted by playtime after each add; List.Sort is not stable, so events
			// with equal playtime may swap.
			events.Sort();
		}
		/// <summary>
		/// Clears the Event queue by calling Start() on every event, that haven't been started yet, but are "do anyway".
		/// This allows some kinds of 'impact' effects to occur even if the queue is cancelled.
		/// </summary>
		public void Clear()
		{
			foreach (ATimedEvent each in events)
			{
				if (each.isStarted) continue;
				if (!each.isToDoAnyway()) continue;
				each.Start();
			}
			events.Clear();
		}
	}
}
