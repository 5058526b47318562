// Stand-in for UnityEngine.Networking.SyncList<T> and SyncListStruct<T>: a list that tells its
// Callback of each change and writes and reads its items through the subclass's SerializeItem and
// DeserializeItem (host mode shares the server's list with the local client, so nothing is sent).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public abstract class SyncList<T> : IList<T>
	{
		public enum Operation
		{
			OP_ADD = 0,
			OP_CLEAR = 1,
			OP_INSERT = 2,
			OP_REMOVE = 3,
			OP_REMOVEAT = 4,
			OP_SET = 5,
			OP_DIRTY = 6
		}

		public delegate void SyncListChanged(Operation op, int itemIndex);

		readonly List<T> m_Objects = new List<T>();

		public SyncListChanged Callback { get; set; }

		public int Count { get { return m_Objects.Count; } }
		public bool IsReadOnly { get { return false; } }

		public abstract void SerializeItem(NetworkWriter writer, T item);
		public abstract T DeserializeItem(NetworkReader reader);

		void Changed(Operation op, int index)
		{
			if (Callback != null) Callback(op, index);
		}

		public void AddInternal(T item) { m_Objects.Add(item); }

		public void Add(T item)
		{
			m_Objects.Add(item);
			Changed(Operation.OP_ADD, m_Objects.Count - 1);
		}

		public void Clear()
		{
			m_Objects.Clear();
			Changed(Operation.OP_CLEAR, 0);
		}

		public bool Contains(T item) { return m_Objects.Contains(item); }
		public void CopyTo(T[] array, int index) { m_Objects.CopyTo(array, index); }
		public int IndexOf(T item) { return m_Objects.IndexOf(item); }

		public void Insert(int index, T item)
		{
			m_Objects.Insert(index, item);
			Changed(Operation.OP_INSERT, index);
		}

		public bool Remove(T item)
		{
			int index = m_Objects.IndexOf(item);
			if (index < 0) return false;
			m_Objects.RemoveAt(index);
			Changed(Operation.OP_REMOVE, index);
			return true;
		}

		public void RemoveAt(int index)
		{
			m_Objects.RemoveAt(index);
			Changed(Operation.OP_REMOVEAT, index);
		}

		public void Dirty(int index) { Changed(Operation.OP_DIRTY, index); }

		public T this[int i]
		{
			get { return m_Objects[i]; }
			set
			{
				m_Objects[i] = value;
				Changed(Operation.OP_SET, i);
			}
		}

		public IEnumerator<T> GetEnumerator() { return m_Objects.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public abstract class SyncListStruct<T> : SyncList<T> where T : struct
	{
		public new void AddInternal(T item) { base.AddInternal(item); }

		public T GetItem(int i) { return this[i]; }

		public new ushort Count { get { return (ushort)base.Count; } }
	}
}
