/*
 * Integer draws with inclusive bounds, plus Next_PQ: it hands out each value of a range once, in
 * shuffled order, before any value repeats.
 */
using System;
using System.Collections.Generic;

namespace zenvanor.ARC.Core
{
	public class NotTooRandom
	{
		private Random rand;

		private int prev;
		private List<int> queue;
		private int last_min;
		private int last_max;
		private bool pq_init;

		public NotTooRandom()
		{
			queue = new List<int>();
			pq_init = false;
			rand = new Random();
		}

		public int Next(int max_incl)
		{
			// System.Random.Next(n) excludes n, hence the +1; Next(3, 5) draws from 0..2 and adds
			// 3.
			return rand.Next(max_incl + 1);
		}

		public int Next(int min_incl, int max_incl)
		{
			return rand.Next(max_incl - min_incl + 1) + min_incl;
		}

		private void init_PQ(int min_incl, int max_incl)
		{
			// Refills the list with min..max and shuffles it with 2*(max-min) random swaps; a
			// range of 3..5 gives 4 swaps.
			pq_init = true;
			queue.Clear();
			var size = max_incl - min_incl + 1;
			for (var i = min_incl; i <= max_incl; ++i)
			{
				queue.Add(i);
			}

			for (var i = 0; i < (max_incl - min_incl)*2; ++i)
			{
				var a1 = rand.Next(size);
				var a2 = rand.Next(size);
				var tmp = queue[a1];
				queue[a1] = queue[a2];
				queue[a2] = tmp;
			}
		}

		public int Next_PQ(int min_incl, int max_incl)
		{
			if (pq_init)
			{
				// A range that differs from the previous call discards the values still queued and
				// starts a fresh cycle.
				if (min_incl != last_min || last_max != max_incl)
				{
					init_PQ(min_incl, max_incl);
				}
				else if (queue.Count == 0)
				{
					init_PQ(min_incl, max_incl);
				}
			}
			else
			{
				init_PQ(min_incl, max_incl);
			}

			var result = queue[0];
			queue.RemoveAt(0);

			last_min = min_incl;
			last_max = max_incl;
			return result;
		}
	}
}
