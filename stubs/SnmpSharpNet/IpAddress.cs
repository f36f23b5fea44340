// Stand-in for SnmpSharpNet.IpAddress: an IPv4 address, held as its four bytes (SMI IpAddress).
namespace SnmpSharpNet
{
	public class IpAddress : OctetString
	{
		public IpAddress()
		{
			data = new byte[4];
		}

		public IpAddress(string address)
		{
			data = System.Net.IPAddress.Parse(address).GetAddressBytes();
		}

		internal override byte[] Encode()
		{
			return Ber.Tlv(Ber.IpAddress, data);
		}
	}
}
