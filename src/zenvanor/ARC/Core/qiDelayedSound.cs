using System;
using UnityEngine;

namespace zenvanor.ARC.Core
{
	/// <summary>
	/// Starts playing Play sound after specified timespan from Start().
	/// </summary>
	public class qiDelayedSound : qiDelayedEvent
	{
		ATrackable parent;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public qiDelayedSound(string Name, TimeSpan PlaySpan, ATrackable Parent) : base(PlaySpan)
		{
			_name = Name;
			parent = Parent;
		}
		
		protected override void _Start ()
		{
			// Plays through the trackable when the delay has passed; the item then counts as
			// finished, since isFinished is not overridden.
			parent.PlaySound(_name);
		}
	}
}
