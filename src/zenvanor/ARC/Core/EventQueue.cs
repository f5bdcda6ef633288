using System.Collections.Generic;
using UnityEngine;

namespace zenvanor.ARC.Core
{
	/// <summary>
	/// Budila that can store items and launch them in the specified order. Mostly used for animation and sound.
	/// </summary>
	public class EventQueue 
	{
		/// <summary>
		/// OnEmpty receives the name of the last played item, or an empty string if nothing has
		/// played.
		/// </summary>
		public delegate void OnEmptyEventDeleg(string PrevName);
		public OnEmptyEventDeleg OnEmpty;
		
		/// <summary>
		/// Holds the latest loop item so Update can reset and requeue it when the list empties;
		/// queuing any non-loop item clears it.
		/// </summary>
		AQueueItem _lastLoopAnim;
		AQueueItem _lastAdded;
		AQueueItem _lastPlayed;
		/// <summary>
		/// Name of the last ceased item; while the head item has this name, Queue_Item drops new
		/// items.
		/// </summary>
		string _lastCeased;
		List<AQueueItem> items;

		public bool Enabled;
		
		public EventQueue()
		{
			items = new List<AQueueItem>();
			_lastLoopAnim = null;
			_lastAdded = null;
			Enabled = true;
			_lastCeased = string.Empty;
		}
		
		/// <summary>
		///  Indicates whether nothing is playing right now and there are no queued items
		/// </summary>
		public bool IsEmpty()
		{
			return items.Count == 0;
		}

		/// <summary>
		/// Indicates wether anything is playing right now and is not loop, or there is any queued items left.
		/// </summary>
		/// <returns></returns>
		public bool IsFree()
		{
			if (IsEmpty()) return true;

			// A single loop item at the head still counts as free.
			if (items[0].isLoop && items.Count == 1) return true;
			
			return false;
		}

		/// <summary>
		/// Returns the number of items in queue.
		/// </summary>
		public int Count()
		{
			return items.Count;
		}

		/// <summary>
		/// Last played item, think of animation items, when there is always something going on.
		/// </summary>
		/// <returns></returns>
		public AQueueItem LastPlayed()
		{
			return _lastPlayed;
		}

		/// <summary>
		/// For debug purposes.
		/// </summary>
		public AQueueItem LastAdded()
		{
			return _lastAdded;
		}

		void TryPlay()
		{
			if (IsEmpty()) return;
			if (!Enabled) return;
			if (items[0].isStarted) return;
			
			// After a frozen item, the next one starts without waiting for canStart, because the
			// frozen clip plays at speed 0 and keeps the controller reporting playing.
			bool irregularStart = false; //don't awake frozen items
			if (_lastPlayed != null)
			{
				if (_lastPlayed is qiAnimFrozen) irregularStart = true;
			}
			
			if (items[0].canStart || irregularStart)
			{
				items[0].Start();
				_lastPlayed = items[0];
			}
		}

		/// <summary>
		/// Returns the name of playing items. Null - if nothing is playing right now.
		/// </summary>
		public string PlayingName()
		{
			if (items.Count == 0) return null;
			if (items[0].isPlaying) return items[0].Name;
			
			return null; 
		}
		
		public void Update()
		{
			if (IsEmpty())
			{
				//Restart loop animation if we have one
				if (_lastLoopAnim == null)
				{
					//Empty action
					
					string name = string.Empty;
					if (LastPlayed() != null) name = LastPlayed().Name;
					
					if (OnEmpty != null) OnEmpty(name);
					
					return;
				}
				// Reset clears the started flag so TryPlay can start the loop item again.
				_lastLoopAnim.Reset();
				Queue_Item(_lastLoopAnim);
			}
			
			//Update the first element reproducing now
			items[0].Update();
			
			//Stop Last element if play has finished and show the new element
			if (items[0].isFinished)
			{
				// End runs before removal; clearing _lastCeased lets items with the ceased name be
				// queued again.
				items[0].End();
				items.RemoveAt(0);
				_lastCeased = string.Empty;
			}
			
			// The next head item can start in the same Update that removed the previous one.
			TryPlay();
		}
	
		
		/// <summary>
		/// Add the specified animation item to the end (to the very queue) and start playing if passing.
		/// </summary>
		public void Queue_Item(AQueueItem arg)
		{
			//Skip items being ceased, but waiting for its delayed execution (think of repeating sound clicking..)
			if (items.Count > 0)
				if (items[0].Name != string.Empty)
					if (items[0].Name == _lastCeased) return;
			
			
			//Keep Loop animation in safe place in case it finished while nobody was looking..
			if (arg.isLoop) _lastLoopAnim = arg; else _lastLoopAnim = null;
			
			items.Add(arg);
			_lastAdded = arg;
			TryPlay();
			
		}
		/// <summary>
		/// Ceases the current animation - i.e. it's just
		/// automatically Ended and neatly removed from the queue, though calls Cease() and End() methods, if overriden.
		/// </summary>
		public virtual void Cease()
		{
			if (items.Count==0)  return;

			//item data
			AQueueItem it = items[0];

			//this scheme might happen if cease is called twice times in a row
			if (it.Name != string.Empty && _lastCeased == it.Name) return; //this happens with unity scripts from time to time

			//We got the valid item, so store it's name in order to cut it next time it's queued 
			_lastCeased = it.Name;
			

			// Order is Cease, then End, then removal; the name is recorded before this, so a
			// second Cease on the same item does nothing.
			it.Cease();  //item.onCease is called here
			it.End();  //item.onStop is called here
			items.RemoveAt(0);
		}

		/// <summary>
		/// Queues the delay, after the delay is over, queued goes the next item. Useful for splittig long videos into peaces for example.
		/// </summary>
		public void Queue_Delay(int msec)
		{
			Queue_Item(new qiDelay(msec));
		}

		public void Clear()
		{
			// Dropped items get neither Cease nor End, and _lastPlayed and _lastCeased keep their
			// values.
			items.Clear();
			_lastLoopAnim = null;
			_lastAdded = null;
		}
	}		
}
