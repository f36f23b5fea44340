// Stand-in for SnmpSharpNet.AuthenticationDigests: the USM authentication protocols, HMAC-MD5-96
// and HMAC-SHA-96 (RFC 3414, 6 and 7).
namespace SnmpSharpNet
{
	public enum AuthenticationDigests
	{
		None,
		MD5,
		SHA1
	}
}
