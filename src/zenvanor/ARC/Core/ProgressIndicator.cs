/*
 * Averages the progress of its child reporters, weighted by their shares. With shares 0.75 and
 * 0.25 and progress 1 and 0, it reports 0.75. CreateReporter adds a child and recomputes the share
 * sum used as the divisor. getProgress recomputes that average at most once per update interval
 * and returns the cached value in between.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace zenvanor.ARC.Core

// использование: если изображение 1024х512 занимает 75% работы по созданию текстуры, то alphaTex.CreateReporter(0.75f)
// после работы с картинкой следует выполнить .Report(1f)
{
	public class ProgressIndicator : AProgressNode
	{
		protected float _kids_total_progress;
		private List<AProgressNode> _kids;
		private float _kids_TotalShare;
		private float _updInterval_msec;
		private DateTime _nextUpd;

		/// <summary>
		/// Root constructor. The cache first refreshes only after one full interval, so calls
		/// before that return 0.
		/// </summary>
		public ProgressIndicator(float updInterval_msec) : this(null, 1f)
		{
			_nextUpd = DateTime.Now.AddMilliseconds(updInterval_msec);
			_updInterval_msec = updInterval_msec;
		}

		/// <summary>
		/// Used directly, this leaves the interval at 0 and _nextUpd at DateTime's default, so
		/// every getProgress call recomputes.
		/// </summary>
		public ProgressIndicator(ProgressIndicator parent, float share_in_parent)
			: base(parent, share_in_parent)
		{
			_kids = new List<AProgressNode>();
			_kids_TotalShare = 0f;
			_kids_total_progress = 0f;
		}

		public ProgressReporter CreateReporter(float share)
		{
			var _pn = new ProgressReporter(this, share);
			_kids.Add(_pn);
			CalcTotalShare();
			return _pn;
		}

		private void CalcTotalShare()
		{
			_kids_TotalShare = 0f;
			foreach (ProgressReporter _r in _kids)
			{
				_kids_TotalShare += _r.getShareInParent();
			}
		}

		public float TotalShareOfKids()
		{
			return _kids_TotalShare;
		}

		public override float getProgress()
		{
			var _tmp = DateTime.Now;
			if (_tmp > _nextUpd)
			{
				_kids_total_progress = 0f;
				foreach (ProgressReporter _r in _kids)
				{
					_kids_total_progress += _r.getProgress()*_r.getShareInParent();
				}
				// Dividing by the share sum normalises the result even when the shares do not add
				// up to 1; shares 0.5 and 0.5 still give 0..1.
				_kids_total_progress /= _kids_TotalShare;
				_nextUpd = _tmp.AddMilliseconds(_updInterval_msec);
			}

			return _kids_total_progress;
		}

		public override void Clear()
		{
			// Resets every reporter, but _kids_total_progress keeps its old value until the next
			// timed refresh.
			foreach (ProgressReporter _r in _kids)
			{
				_r.Clear();
			}
		}
	}
}
