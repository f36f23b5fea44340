// Stand-in for SnmpSharpNet.MsgFlags: the msgFlags octet of an SNMPv3 message (RFC 3412, 6.4;
// called member: Reportable).
namespace SnmpSharpNet
{
	public class MsgFlags
	{
		public bool Authentication { get; set; }

		public bool Privacy { get; set; }

		public bool Reportable { get; set; }

		internal byte Value
		{
			get { return (byte)((Authentication ? 1 : 0) | (Privacy ? 2 : 0) | (Reportable ? 4 : 0)); }
		}
	}
}
