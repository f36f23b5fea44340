// Stand-in for SnmpSharpNet.SnmpV3Packet: an SNMPv3 message with the user-based security model
// (RFC 3412, 3414, 3826), as sent by an authoritative engine such as a trap sender. Called
// members: NoAuthNoPriv, authNoPriv, authPriv, SetEngineId, SetEngineTime, Pdu, ScopedPdu,
// MsgFlags, encode(). The secrets are pass phrases, localized to the engine ID (RFC 3414, A.2).
using System;
using System.Security.Cryptography;

namespace SnmpSharpNet
{
	public class SnmpV3Packet
	{
		private const int securityModelUsm = 3;
		private const int maxMessageSize = 65507;
		private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

		private byte[] userName = new byte[0];
		private byte[] authSecret;
		private byte[] privSecret;
		private AuthenticationDigests authDigest = AuthenticationDigests.None;
		private PrivacyProtocols privProtocol = PrivacyProtocols.None;
		private byte[] engineId = new byte[0];
		private int engineBoots;
		private int engineTime;

		public SnmpV3Packet()
		{
			ScopedPdu = new ScopedPdu();
			MsgFlags = new MsgFlags();
		}

		public ScopedPdu ScopedPdu { get; private set; }

		public Pdu Pdu
		{
			get { return ScopedPdu; }
		}

		public MsgFlags MsgFlags { get; private set; }

		public void NoAuthNoPriv(byte[] userName)
		{
			setSecurity(userName, AuthenticationDigests.None, null, PrivacyProtocols.None, null);
		}

		public void authNoPriv(byte[] userName, byte[] authSecret, AuthenticationDigests authDigest)
		{
			setSecurity(userName, authDigest, authSecret, PrivacyProtocols.None, null);
		}

		public void authPriv(byte[] userName, byte[] authSecret, AuthenticationDigests authDigest,
			byte[] privSecret, PrivacyProtocols privProtocol)
		{
			setSecurity(userName, authDigest, authSecret, privProtocol, privSecret);
		}

		public void SetEngineId(byte[] engineId)
		{
			this.engineId = (byte[])engineId.Clone();
		}

		public void SetEngineTime(int engineBoots, int engineTime)
		{
			this.engineBoots = engineBoots;
			this.engineTime = engineTime;
		}

		public byte[] encode()
		{
			byte[] globalData = Ber.Sequence(Ber.Int(randomInt()), Ber.Int(maxMessageSize),
				Ber.Tlv(Ber.OctetString, new[] { MsgFlags.Value }), Ber.Int(securityModelUsm));
			byte[] scopedPdu = ScopedPdu.Encode(engineId);
			byte[] privParameters = new byte[0];
			if (privProtocol != PrivacyProtocols.None)
			{
				scopedPdu = Ber.Tlv(Ber.OctetString, encrypt(scopedPdu, out privParameters));
			}
			byte[] privField = Ber.Tlv(Ber.OctetString, privParameters);
			byte[] authParameters = new byte[authDigest == AuthenticationDigests.None ? 0 : 12];
			byte[] securityParameters = Ber.Sequence(Ber.Tlv(Ber.OctetString, engineId), Ber.Int(engineBoots),
				Ber.Int(engineTime), Ber.Tlv(Ber.OctetString, userName), Ber.Tlv(Ber.OctetString, authParameters),
				privField);
			byte[] message = Ber.Sequence(Ber.Int(3), globalData, Ber.Tlv(Ber.OctetString, securityParameters),
				scopedPdu);
			if (authDigest != AuthenticationDigests.None)
			{
				// The digest is taken over the message with the 12 zero bytes in place, then
				// written over them (RFC 3414, 6.3.1 and 7.3.1).
				using (HMAC hmac = authDigest == AuthenticationDigests.MD5
					? (HMAC)new HMACMD5(localizedKey(authSecret)) : new HMACSHA1(localizedKey(authSecret)))
				{
					byte[] digest = hmac.ComputeHash(message);
					Array.Copy(digest, 0, message, message.Length - scopedPdu.Length - privField.Length - 12, 12);
				}
			}
			return message;
		}

		private void setSecurity(byte[] userName, AuthenticationDigests authDigest, byte[] authSecret,
			PrivacyProtocols privProtocol, byte[] privSecret)
		{
			this.userName = (byte[])userName.Clone();
			this.authDigest = authDigest;
			this.authSecret = authSecret;
			this.privProtocol = privProtocol;
			this.privSecret = privSecret;
			MsgFlags.Authentication = authDigest != AuthenticationDigests.None;
			MsgFlags.Privacy = privProtocol != PrivacyProtocols.None;
			if (MsgFlags.Privacy && !MsgFlags.Authentication)
			{
				throw new ArgumentException("Privacy needs authentication.");
			}
		}

		/// <summary>
		/// Pass phrase to key: the hash of the phrase repeated to 1 MiB, localized as
		/// H(key + engineID + key) (RFC 3414, A.2).
		/// </summary>
		private byte[] localizedKey(byte[] secret)
		{
			using (HashAlgorithm hash = authDigest == AuthenticationDigests.MD5 ? (HashAlgorithm)MD5.Create() : SHA1.Create())
			{
				byte[] expanded = new byte[1048576];
				for (int i = 0; i < expanded.Length; i++)
				{
					expanded[i] = secret[i % secret.Length];
				}
				byte[] key = hash.ComputeHash(expanded);
				return hash.ComputeHash(Ber.Concat(key, engineId, key));
			}
		}

		private byte[] encrypt(byte[] scopedPdu, out byte[] salt)
		{
			byte[] key = localizedKey(privSecret);
			salt = new byte[8];
			random.GetBytes(salt);
			// Only DES is told apart here. Every other protocol takes the AES-128 path below with
			// a 16-byte key, while SnmpSharpNet has its own AES-192, AES-256 and Triple-DES
			// ciphers with their own key sizes.
			if (privProtocol == PrivacyProtocols.DES)
			{
				// Salt = engine boots and a local integer; IV = pre-IV (key bytes 8-15) XOR salt.
				Array.Copy(bigEndian(engineBoots), salt, 4);
				byte[] iv = new byte[8];
				for (int i = 0; i < 8; i++)
				{
					iv[i] = (byte)(key[8 + i] ^ salt[i]);
				}
				byte[] padded = new byte[(scopedPdu.Length + 7) / 8 * 8];
				Array.Copy(scopedPdu, padded, scopedPdu.Length);
				using (DES des = DES.Create())
				{
					des.Mode = CipherMode.CBC;
					des.Padding = PaddingMode.None;
					using (ICryptoTransform encryptor = des.CreateEncryptor(subArray(key, 0, 8), iv))
					{
						return encryptor.TransformFinalBlock(padded, 0, padded.Length);
					}
				}
			}
			// AES: IV = engine boots, engine time and the 64-bit salt; CFB with 128-bit feedback.
			byte[] block = Ber.Concat(bigEndian(engineBoots), bigEndian(engineTime), salt);
			byte[] encrypted = new byte[scopedPdu.Length];
			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.ECB;
				aes.Padding = PaddingMode.None;
				using (ICryptoTransform encryptor = aes.CreateEncryptor(subArray(key, 0, 16), null))
				{
					for (int offset = 0; offset < scopedPdu.Length; offset += 16)
					{
						byte[] stream = encryptor.TransformFinalBlock(block, 0, 16);
						for (int i = 0; i < 16 && offset + i < scopedPdu.Length; i++)
						{
							encrypted[offset + i] = (byte)(scopedPdu[offset + i] ^ stream[i]);
							block[i] = encrypted[offset + i];
						}
					}
				}
			}
			return encrypted;
		}

		private static byte[] bigEndian(int value)
		{
			return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}

		private static byte[] subArray(byte[] value, int start, int length)
		{
			byte[] part = new byte[length];
			Array.Copy(value, start, part, 0, length);
			return part;
		}

		private static int randomInt()
		{
			byte[] bytes = new byte[4];
			random.GetBytes(bytes);
			return BitConverter.ToInt32(bytes, 0) & Int32.MaxValue;
		}
	}
}
