using System;
using UnityEngine;
using System.Linq;
namespace zenvanor.ARC.Core
{
	/// <summary>
	/// Launches after specified timespan from Start().
	/// </summary>
	public class qiDelayedEvent : ATimedEvent
	{
		/// <summary>
		/// Starts after specified timespan from Start().
		/// </summary>
		protected TimeSpan real_playspan;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public qiDelayedEvent(TimeSpan PlaySpan, bool __doAnyway = false) : base(DateTime.MaxValue, __doAnyway)
		{
			real_playspan = PlaySpan;			
			_name = "qiDelayedEvent";
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public qiDelayedEvent(TimeSpan PlaySpan, SimpleHandler Handler, bool __doAnyway = false) : base(DateTime.MaxValue, __doAnyway)
		{
			real_playspan = PlaySpan;	
			OnStart += Handler;
			_name = "qiDelayedEvent";
		}
		/// <summary>
		/// Override this if the event mentality is not one shuttle thing.
		/// </summary>
		public override bool canStart
		{
			get 
			{		
				// playtime stays at DateTime.MaxValue until canStart is first read, so the delay
				// counts from that read, not from construction.
				if (playtime == DateTime.MaxValue) playtime = DateTime.Now.Add(real_playspan);
				
				return DateTime.Now >= playtime;
			}
		}
		
		/// <summary>
		/// Does nothing itself; the work is done by the OnStart handlers.
		/// </summary>
		protected override void _Start ()
		{
			
		}
	}
}
