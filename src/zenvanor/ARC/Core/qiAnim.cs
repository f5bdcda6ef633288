using System;
using UnityEngine;

namespace zenvanor.ARC.Core
{
	/// <summary>
	/// Base for items that play one named clip on an animation controller; the clip name is also
	/// the item name.
	/// </summary>
	public abstract class AAnim : AQueueItem
	{
		protected AAnimationController _animation;
		protected float _startAT;

		public AAnim(string ClipName, AAnimationController Anim) : base(false)
		{
			_name = ClipName;
			_animation = Anim;
		}
		protected override void _Cease ()
		{
			// Ceasing moves the clip to its end before stopping the controller.
			this._animation.setClipProgress(_name, 1f);
			this._animation.Stop();
		}
		
		public override bool canStart
		{
			get 
			{
				// Waits until the controller plays nothing at all, not just until this clip stops.
				if (_animation.isPlaying() == false) return true;
				return false;
			}
		}
	}
	/// <summary>
	/// Plays the specified animation, until finished, when isFinished gets true.
	/// </summary>
	public class qiAnim : AAnim
	{
		float _speed;

		public qiAnim(string ClipName, AAnimationController Anim, bool loop, float speed, float startAT) : base(ClipName,Anim)
		{
			_loop = loop;
			_speed = speed;
			_startAT = startAT;
		}
		public qiAnim(string ClipName, AAnimationController Anim, bool loop = false, float speed = 1f) : base(ClipName,Anim)
		{
			_loop = loop;
			_speed = speed;
			// A speed of 0 or below starts at progress 1, so a reversed clip runs from its end.
			_startAT = (_speed>0f)? 0f : 1f;
		}
		
		protected override void _Start ()
		{
			//Validity Check
			if (_animation == null) throw new System.Exception("PaintEngine: AnimQueue: " + _name + ": No Animation component found!");
			
			this._animation.setClipProgress(_name, _startAT);
			this._animation.setClipSpeed(_name, _speed);
			this._animation.Play(_name);
		}

		public override bool isFinished
		{
			get 
			{
				if (!_started) return false;
				if (_animation == null) return true;
							
				// Finished once the controller no longer plays this clip; a missing controller
				// counts as finished.
				return _animation.isPlaying(_name)==false;
			}
		}
	}	
	
	/// <summary>
	/// Plays the specified animation clip frozen, that is - not smoothly, but jumping from frame to frame.
	/// that is not isFinished once started, but frozen at the specified clip param during the specified period.
	/// </summary>
	public class qiAnimFrozen : AAnim
	{
		DateTime _start;
		int _duration;
		
		public qiAnimFrozen(string ClipName, AAnimationController Anim, int duration_msec, float startAT) : base(ClipName,Anim)
		{
			_duration = duration_msec;
			_startAT = startAT;
		}

		protected override void _Start ()
		{
			//Validity Check
			if (_animation == null) throw new System.Exception("PaintEngine: AnimQueue: " + _name + ": No Animation component found!");
			
			_start = DateTime.Now;
			_animation.setClipProgress(_name, _startAT);
			// Speed 0 holds the clip at _startAT, so only _duration decides when the item ends.
			_animation.setClipSpeed(_name, 0); //the main feature
			_animation.Play(_name);
		}

		protected override void _Cease ()
		{
			_animation.Stop(); //It also seems to plays i a frozen mode, so we'd better stop it straight out
		}

		public override bool isFinished
		{
			get 
			{
				if (!_started) return false;							
				
				// For example, a duration of 500 ends the item once more than 500 ms have passed
				// since _Start.
				return DateTime.Now > _start.AddMilliseconds(_duration);
			}
		}
	}
}
