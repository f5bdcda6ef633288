/*
 * Base of a progress tree: each node keeps the ProgressIndicator that owns it and the weight its
 * progress carries when that parent averages its children.
 */
using UnityEngine;

namespace zenvanor.ARC.Core
{
	public abstract class AProgressNode
	{
		protected ProgressIndicator _parent;
		protected float _share_in_parent;
		public abstract float getProgress();
		public abstract void Clear();

		public AProgressNode(ProgressIndicator parent, float share_in_parent)
		{
			_parent = parent;
			_share_in_parent = share_in_parent;
		}

		public float getShareInParent()
		{
			return _share_in_parent;
		}
	}
}
