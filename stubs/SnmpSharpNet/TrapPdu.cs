// Stand-in for SnmpSharpNet.TrapPdu: the SNMPv1 Trap-PDU (RFC 1157, 4.1.6; called members:
// Generic, Specific, AgentAddress, TimeStamp, VbList, Enterprise).
namespace SnmpSharpNet
{
	public class TrapPdu
	{
		public TrapPdu()
		{
			Enterprise = new Oid();
			AgentAddress = new IpAddress();
			VbList = new VbCollection();
		}

		public Oid Enterprise { get; private set; }

		public IpAddress AgentAddress { get; private set; }

		public int Generic { get; set; }

		public int Specific { get; set; }

		public uint TimeStamp { get; set; }

		public VbCollection VbList { get; private set; }

		internal byte[] Encode()
		{
			return Ber.Tlv(Ber.V1Trap, Ber.Concat(Enterprise.Encode(), AgentAddress.Encode(),
				Ber.Int(Generic), Ber.Int(Specific), Ber.Unsigned(Ber.TimeTicks, TimeStamp),
				Ber.Tlv(Ber.SequenceTag, VbList.Encode())));
		}
	}
}
