// Stand-in for SnmpSharpNet.OctetString (called members: Set(byte[]), the cast to byte[]; the
// string constructor builds values for variable bindings).
using System.Text;

namespace SnmpSharpNet
{
	public class OctetString : AsnType
	{
		protected byte[] data = new byte[0];

		public OctetString()
		{
		}

		public OctetString(string value)
		{
			data = Encoding.UTF8.GetBytes(value);
		}

		public void Set(byte[] value)
		{
			data = (byte[])value.Clone();
		}

		public static explicit operator byte[](OctetString value)
		{
			return (byte[])value.data.Clone();
		}

		internal override byte[] Encode()
		{
			return Ber.Tlv(Ber.OctetString, data);
		}
	}
}
