/*
 * A tracked target's state, updated through OnTrackingStateUpdate and queried for tracking and for
 * a shown model.
 */
namespace zenvanor.ARC.Core
{
	public interface ITrackable
	{
		bool IsTracking();
		bool IsModelDisplayed();
		void OnTrackingStateUpdate(bool tracked, bool extended_tracked);
	}
}
