/*
 * Keeps values under string keys. Every change goes through virtual members so subclasses can hook
 * it. Add and Clear both route through Remove, so an override of Remove sees every replaced or
 * cleared entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace zenvanor.ARC.Core
{
	public class ADictionary<T> {
		protected Dictionary<string,T> _contents;
		public ADictionary()
		{
			_contents = new Dictionary<string, T>();
		}
		/// <summary>
		/// Throws KeyNotFoundException when name is absent, so callers check Stores first.
		/// </summary>
		public virtual T Find(string name)
		{
			return _contents[name];
		}
		public virtual bool Stores(string name)
		{
			return (_contents.Keys.Contains(name));
		}
		public virtual bool Stores(List<string> arg)
		{
			foreach (string name in arg)
			{
				if (!Stores(name)) return false;
			}
			return true;
		}
		public virtual void Add(string name, T tex)
		{
			if (Stores(name))
			{
				Remove(name);
			}
			_contents.Add(name, tex);
		}
		public virtual void Remove(string name)
		{
			_contents.Remove(name);
		}
		public virtual void Clear()
		{
			while (_contents.Keys.Count > 0) Remove(_contents.Keys.First());
		}
		public int Count()
		{
			return _contents.Keys.Count();
		}
	}
}
