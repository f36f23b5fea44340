// Stand-in for SnmpSharpNet.VbCollection: the variable bindings of a PDU (called member:
// Add(VbCollection); Add(Oid, AsnType) fills a collection).
using System.Collections.Generic;

namespace SnmpSharpNet
{
	public class VbCollection
	{
		private readonly List<KeyValuePair<Oid, AsnType>> bindings = new List<KeyValuePair<Oid, AsnType>>();

		public int Count
		{
			get { return bindings.Count; }
		}

		public void Add(Oid oid, AsnType value)
		{
			bindings.Add(new KeyValuePair<Oid, AsnType>(oid, value));
		}

		public void Add(VbCollection collection)
		{
			bindings.AddRange(collection.bindings);
		}

		internal void Clear()
		{
			bindings.Clear();
		}

		/// <summary>
		/// The bindings as the contents of the VarBindList sequence.
		/// </summary>
		internal byte[] Encode()
		{
			List<byte[]> parts = new List<byte[]>();
			foreach (KeyValuePair<Oid, AsnType> binding in bindings)
			{
				parts.Add(Ber.Sequence(binding.Key.Encode(), binding.Value.Encode()));
			}
			return Ber.Concat(parts.ToArray());
		}
	}
}
