// Stand-in for SnmpSharpNet.PrivacyProtocols: the USM privacy protocols, CBC-DES (RFC 3414, 8) and
// CFB128-AES-128 (RFC 3826).
namespace SnmpSharpNet
{
	public enum PrivacyProtocols
	{
		None,
		DES,
		AES128
	}
}
