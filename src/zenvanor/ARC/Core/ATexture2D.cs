namespace zenvanor.ARC.Core
{
	/// <summary>
	/// Counts the pools and lists holding it, so the last holder to let go can destroy it.
	/// </summary>
	public abstract class ATexture2D : AEngineObject
	{
		private int _refs;

		public abstract pixelFormat getFormat();
		public abstract int getWidth();
		public abstract int getHeight();
		public abstract byte[] getRawTextureData();
		public abstract void setPixels32(UnityEngine.Color32[] arg);
		public abstract void Apply();
		public abstract void Destroy();

		public void addRef() { _refs++; }
		public void remRef() { _refs--; }
		public bool isReferenced() { return _refs > 0; }
	}
}
