/*
 * Queue item that plays a named clip through an audio controller, passing the trackable's bundle
 * and common bundle names. It starts only once the controller is idle and counts as finished once
 * the controller stops playing. Any other sound on the same controller therefore delays or ends it
 * too.
 */
using System;
using UnityEngine;

namespace zenvanor.ARC.Core
{
	public class qiSound : AQueueItem
	{
		protected ATrackable _its;
		protected AAudioController _src;
		protected float _startAT;

		public qiSound(string ClipName, ATrackable its, AAudioController src = null, bool loop = false, float startAT = 0f) : base(loop)
		{
			_name = ClipName;
			_its = its;
			
			if (src == null)
				_src = its.Comp_Audio;
			else
				_src = src;
			
			_startAT = startAT;
		}
		
		public override bool canStart 
		{
			get 
			{
				if (this._src == null) return false;
				if (this._src.isPlaying() == false) return true;
				return false;
			}
		}
		
		protected override void _Start ()
		{
			//Validity Check
			if (this._src == null)
			{
				throw new System.Exception("PaintEngine: Trackable \"" + _its.scriptName + "\": AudioQueue: No AudioSource component found!");
			}
			
			this._src.Play(_name, _its.getParams().bundle_name, _its.getParams().commonBundle_name);
		}

		public override bool isFinished
		{
			get 
			{
				if (!_started) return false;
				if (this._src == null) return true;
				return this._src.isPlaying() == false;
			}
		}
	}	
}
