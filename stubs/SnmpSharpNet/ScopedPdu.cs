// Stand-in for SnmpSharpNet.ScopedPdu: the PDU of an SNMPv3 message with its context (RFC 3412,
// 6.8); the context engine is the sending engine, the context name is empty.
namespace SnmpSharpNet
{
	public class ScopedPdu : Pdu
	{
		internal byte[] Encode(byte[] contextEngineId)
		{
			return Ber.Sequence(Ber.Tlv(Ber.OctetString, contextEngineId),
				Ber.Tlv(Ber.OctetString, new byte[0]), Encode());
		}
	}
}
