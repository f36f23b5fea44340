// Stand-in for SnmpSharpNet.AsnType: the base of the SNMP value types, which encode themselves.
namespace SnmpSharpNet
{
	public abstract class AsnType
	{
		internal abstract byte[] Encode();
	}
}
