// Stand-in for SnmpSharpNet.PduType: the BER tags of the SNMP PDUs (called member: V2Trap).
namespace SnmpSharpNet
{
	public enum PduType : byte
	{
		Get = 0xA0,
		V2Trap = 0xA7
	}
}
