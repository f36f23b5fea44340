// Stand-in for SnmpSharpNet.Pdu: an SNMPv2 PDU (called members: Type, TrapObjectID,
// TrapSysUpTime, VbList, SetVbList). A V2Trap PDU is encoded with sysUpTime.0 and snmpTrapOID.0
// as its first two variable bindings (RFC 3416, 4.2.6).
using System;

namespace SnmpSharpNet
{
	public class Pdu
	{
		private static readonly Random random = new Random();
		private static readonly Oid sysUpTime = new Oid("1.3.6.1.2.1.1.3.0");
		private static readonly Oid snmpTrapOid = new Oid("1.3.6.1.6.3.1.1.4.1.0");

		private readonly int requestId;

		public Pdu()
		{
			Type = PduType.Get;
			TrapObjectID = new Oid();
			TrapSysUpTime = new TimeTicks();
			VbList = new VbCollection();
			lock (random)
			{
				requestId = random.Next(1, Int32.MaxValue);
			}
		}

		public PduType Type { get; set; }

		public Oid TrapObjectID { get; set; }

		public TimeTicks TrapSysUpTime { get; private set; }

		public VbCollection VbList { get; private set; }

		public void SetVbList(VbCollection value)
		{
			VbList.Clear();
			VbList.Add(value);
		}

		internal byte[] Encode()
		{
			byte[] bindings = VbList.Encode();
			if (Type == PduType.V2Trap)
			{
				bindings = Ber.Concat(Ber.Sequence(sysUpTime.Encode(), TrapSysUpTime.Encode()),
					Ber.Sequence(snmpTrapOid.Encode(), TrapObjectID.Encode()), bindings);
			}
			return Ber.Tlv((byte)Type, Ber.Concat(Ber.Int(requestId), Ber.Int(0), Ber.Int(0),
				Ber.Tlv(Ber.SequenceTag, bindings)));
		}
	}
}
