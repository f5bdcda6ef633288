/*
 * Event queue that plays named sounds for one trackable through a single audio controller, falling
 * back to the trackable's Comp_Audio when none is given.
 */
using zenvanor.ARC.Core;
namespace zenvanor.ARC.Core
{
	
	public class AudioQueue : EventQueue
	{
		protected ATrackable _its;
		protected AAudioController _src;

		public AudioQueue(ATrackable its, AAudioController src = null)
		{
			_its = its;
			if (src == null)
				_src = its.Comp_Audio;
			else
				_src = src;
		}
		
		public void Queue_Loop(string name)
		{
			Queue_Item(new qiSound(name,_its,_src,true));
		}
		
		public void Queue(string name)
		{
			Queue_Item(new qiSound(name,_its,_src,false));
		}
	}
}
