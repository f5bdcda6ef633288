using System;

namespace zenvanor.ARC.Core
{
	/// <summary>
	/// Queue item that may start once the specified play time has come. Sorted by play time.
	/// </summary>
	public abstract class ATimedEvent : AQueueItem, IComparable<ATimedEvent>
	{
		protected DateTime playtime;
		protected bool _doAnyway;

		public ATimedEvent(DateTime PlayTime, bool __doAnyway) : base(false)
		{
			playtime = PlayTime;
			_name = "ATimedEvent";
			_doAnyway = __doAnyway;
		}

		public bool isToDoAnyway()
		{
			return _doAnyway;
		}

		public override bool canStart
		{
			get
			{
				// Uses local wall-clock time; the event waits until playtime has been reached.
				return DateTime.Now >= playtime;
			}
		}

		/// <summary>
		/// Orders by playtime only, so List.Sort puts the earliest event first.
		/// </summary>
		public int CompareTo(ATimedEvent obj)
		{
			if (playtime > obj.playtime) return 1;
			if (playtime == obj.playtime) return 0;
			return -1;
		}
	}
}
