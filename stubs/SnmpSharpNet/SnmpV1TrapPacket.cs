// Stand-in for SnmpSharpNet.SnmpV1TrapPacket: a community-based SNMPv1 trap message (called
// members: the community constructor, Pdu, encode()).
namespace SnmpSharpNet
{
	public class SnmpV1TrapPacket
	{
		private readonly string community;

		public SnmpV1TrapPacket(string community)
		{
			this.community = community;
			Pdu = new TrapPdu();
		}

		public TrapPdu Pdu { get; private set; }

		public byte[] encode()
		{
			return Ber.Sequence(Ber.Int(0), new OctetString(community).Encode(), Pdu.Encode());
		}
	}
}
