using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using System.ComponentModel;
namespace Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class IOUnitCollection : EnumerableTCollectionBase<IOUnit>
	{
		public IOUnitCollection()
		{
		}

		public IOUnit this[int index]
		{
			get
			{
				return (IOUnit)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		public int Add(IOUnit value)
		{
			return List.Add(value);
		}

		public IOUnit Find(string name)
		{
			// This is a linear search with a case-sensitive name match, and the first match wins
			// when names repeat.
			for (int count = 0; count < List.Count; count++)
			{
				IOUnit unit = (IOUnit)List[count];
				if (unit.Name == name)
					return unit;
			}

			return null;
		}

		public int IndexOf(IOUnit value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, IOUnit value)
		{
			List.Insert(index, value);
		}

		public void Remove(IOUnit value)
		{
			List.Remove(value);
		}

		public bool Contains(IOUnit value)
		{
			return List.Contains(value);
		}
	}
}
