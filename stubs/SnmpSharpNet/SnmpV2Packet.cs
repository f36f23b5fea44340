// Stand-in for SnmpSharpNet.SnmpV2Packet: a community-based SNMPv2c message (RFC 1901; called
// members: the community constructor, Pdu, encode()).
namespace SnmpSharpNet
{
	public class SnmpV2Packet
	{
		private readonly string community;

		public SnmpV2Packet(string community)
		{
			this.community = community;
			Pdu = new Pdu();
		}

		public Pdu Pdu { get; private set; }

		public byte[] encode()
		{
			return Ber.Sequence(Ber.Int(1), new OctetString(community).Encode(), Pdu.Encode());
		}
	}
}
