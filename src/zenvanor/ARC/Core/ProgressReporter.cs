using UnityEngine;

namespace zenvanor.ARC.Core

// использование: если изображение 1024х512 занимает 75% работы по созданию текстуры, то alphaTex.CreateReporter(0.75f)
// после работы с картинкой следует выполнить .Report(1f)
{
	public class ProgressReporter : AProgressNode
	{
		protected float _own_progress;

		internal ProgressReporter(ProgressIndicator parent, float share_in_parent)
			: base(parent, share_in_parent)
		{
			_own_progress = 0f;
		}

		public override float getProgress()
		{
			return _own_progress;
		}

		/// <summary>
		/// Expects a fraction; nothing clamps it to 0..1.
		/// </summary>
		public virtual void Report(float prog)
		{
			_own_progress = prog;
		}

		/// <summary>
		/// Takes a percentage: 75 is stored as 0.75.
		/// </summary>
		public virtual void Report_perc(float prog)
		{
			_own_progress = prog/100f;
		}

		public override void Clear()
		{
			_own_progress = 0f;
		}
	}
}
