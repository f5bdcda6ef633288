namespace zenvanor.ARC.Core
{
	public delegate void SimpleHandler();

	public enum pixelFormat { Unknown, Alpha8, RGB888, RGBA8888 }
	public enum Platform { Unknown, Windows, OSX, IOS, Android }
	public enum LightSourceType { Unknown, Area, Directional, Point, Spot }

	/// <summary>
	/// Stages of a paintable script's scan; ATrackableScript._PaintableState_Update walks them.
	/// </summary>
	public enum detectionState
	{
		ReadyForRestart,
		FrameObtained,
		Waiting,
		TextureExtracted,
		TexturePrepared,
		PlaneExtracted,
		AllApplied
	}
}
