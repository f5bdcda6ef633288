/*
 * Defines the lifecycle that queues drive for each item. A queue checks canStart, then calls
 * Start, calls Update while the item plays, and calls End once it finishes, or Cease followed by
 * End when the item is cut short. Reset clears the started flag so that a looping item can be
 * queued again.
 */
namespace zenvanor.ARC.Core
{
	/// <summary>
	/// Base item for event queues: can be started, updated, ended and ceased.
	/// </summary>
	public abstract class AQueueItem
	{
		protected bool _started;
		protected bool _loop;
		protected string _name;

		public SimpleHandler OnStart;
		public SimpleHandler OnEnd;
		public SimpleHandler OnCease;

		public AQueueItem(bool loop)
		{
			_name = string.Empty;
			_loop = loop;
			_started = false;
		}

		protected abstract void _Start();

		public abstract bool canStart
		{
			get;
		}

		protected virtual void _End()
		{
		}

		protected virtual void _Cease()
		{
		}

		protected virtual void _Update()
		{
		}

		public virtual bool isStarted
		{
			get { return _started; }
		}

		public virtual bool isFinished
		{
			// By default an item counts as finished as soon as it starts, so isPlaying stays false
			// unless a subclass overrides isFinished.
			get { return isStarted; }
		}

		public bool isPlaying
		{
			get { return isStarted && !isFinished; }
		}

		public virtual bool isLoop
		{
			get { return _loop; }
		}

		public virtual string Name
		{
			get { return _name; }
		}

		public virtual void Start()
		{
			// The flag is set before OnStart fires, so handlers already see isStarted as true.
			_started = true;
			if (OnStart != null) OnStart();
			_Start();
		}

		internal virtual void End()
		{
			if (OnEnd != null) OnEnd();
			_End();
		}

		internal virtual void Update()
		{
			_Update();
		}

		public virtual void Cease()
		{
			if (OnCease != null) OnCease();
			_Cease();
		}

		public virtual void Reset()
		{
			_started = false;
		}
	}
}
