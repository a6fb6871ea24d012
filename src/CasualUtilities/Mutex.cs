using System.Collections.Generic;

namespace CasualUtilities
{
	/// <summary>
	/// Lock shared by several owners; it reads true while any owner holds it.
	/// </summary>
	public class Mutex
	{
		private Dictionary<object, int> m_owners = new Dictionary<object, int>();

		/// <summary>
		/// Without allowMultiple an owner holds the lock once however often it asks, so one release
		/// frees it. With allowMultiple each call counts and needs its own release.
		/// </summary>
		public void RequireLock(object owner, bool allowMultiple)
		{
			int count;
			m_owners.TryGetValue(owner, out count);
			if (allowMultiple || count == 0)
				m_owners[owner] = count + 1;
		}

		public void ReleaseLock(object owner)
		{
			int count;
			if (!m_owners.TryGetValue(owner, out count))
				return;

			if (count > 1)
				m_owners[owner] = count - 1;
			else
				m_owners.Remove(owner);
		}

		/// <summary>
		/// Drops every owner at once.
		/// </summary>
		public void Free()
		{
			m_owners.Clear();
		}

		public static implicit operator bool(Mutex mutex)
		{
			return mutex.m_owners.Count > 0;
		}
	}
}
