namespace zenvanor.ARC.Core
{
	/// <summary>
	/// Core-side wrapper of one engine object.
	/// </summary>
	public abstract class AEngineObject
	{
		/// <summary>
		/// False once the engine object is destroyed.
		/// </summary>
		public abstract bool isAlive();
	}
}
