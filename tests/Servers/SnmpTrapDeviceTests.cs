/*
 * Sends SNMP traps of each version and v3 security level through SnmpTrapDevice's protected send
 * methods and checks that a local snmptrapd logs them. TrapReceiver starts snmptrapd on a free UDP
 * port with v3 users bound to EngineId, and TrapSender connects to that port and stamps the same
 * engine id on its v3 traps. Each test polls the receiver's log until its own value appears, then
 * asserts on the rest of the logged trap.
 */
using System;
using System.IO;
using System.Text;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using SnmpSharpNet;
using Tests.Ports;
using Xunit;

namespace Tests.Servers
{
	/// <summary>
	/// SnmpTrapDevice's traps received by Debian's snmptrapd on 127.0.0.1.
	/// </summary>
	public class SnmpTrapDeviceTests
	{
		/// <summary>
		/// The receiver's createUser lines and the sender's engine() both use this value, so the
		/// users plain, signer and hider exist for the engine the v3 traps carry.
		/// </summary>
		const string EngineId = "8000000001020304";

		/// <summary>
		/// The device's send methods are for its subclasses; this one hands them out.
		/// </summary>
		class TrapSender : SnmpTrapDevice
		{
			public TrapSender(int port)
				: base(Tests.Ports.Loopback.Address, port, NetworkProtocolType.UDP)
			{
				// Mono never completes the asynchronous connect of a datagram socket, so the
				// socket is taken as connected after this wait.
				SocketTimeOut = 200;
				Connect();
			}

			public void V1(string community, Oid enterprise, VbCollection values)
			{
				// The uptime of 4200 counts hundredths of a second, logged as 0:00:42.00; 6 and 17
				// are logged as Enterprise Specific Trap (17).
				SendV1Trap(community, enterprise, new IpAddress("127.0.0.1"), 6, 17, 4200, values);
			}

			public void V2(SnmpV2Packet packet)
			{
				SendV2Trap(packet);
			}

			public void V2(string community, Oid trap, VbCollection values)
			{
				SendV2Trap(community, 4200, trap, values);
			}

			public void V3(string user, Oid trap, VbCollection values)
			{
				SendV3Trap(engine(), 1, 100, user, 4200, trap, values);
			}

			public void V3(string user, Oid trap, VbCollection values, AuthenticationDigests digest, string secret)
			{
				SendV3Trap(engine(), 1, 100, user, 4200, trap, values, digest, Encoding.ASCII.GetBytes(secret));
			}

			public void V3(string user, Oid trap, VbCollection values, AuthenticationDigests digest, string secret,
				PrivacyProtocols privacy, string privacySecret)
			{
				SendV3Trap(engine(), 1, 100, user, 4200, trap, values, digest, Encoding.ASCII.GetBytes(secret),
					privacy, Encoding.ASCII.GetBytes(privacySecret));
			}

			static byte[] engine()
			{
				// Parses two hex digits per byte: 16 characters give 8 bytes, and the first pair,
				// 80, gives 0x80.
				byte[] id = new byte[EngineId.Length / 2];
				for (int i = 0; i < id.Length; i++)
				{
					id[i] = Convert.ToByte(EngineId.Substring(2 * i, 2), 16);
				}
				return id;
			}
		}

		/// <summary>
		/// snmptrapd logging every trap it accepts to a file; it knows the v3 users of the tests.
		/// </summary>
		sealed class TrapReceiver : IDisposable
		{
			private readonly PeerProcess process;
			private readonly string folder = Peers.NewFolder();

			public TrapReceiver()
			{
				Port = Peers.FreeUdpPort();
				// With authorization disabled, every trap that passes its user's checks is logged.
				// The three users match the three v3 levels: none, MD5 signing, and SHA signing
				// with AES privacy, each with the secrets the sender uses.
				File.WriteAllText(Path.Combine(folder, "snmptrapd.conf"),
					"disableAuthorization yes\n" +
					"createUser -e 0x" + EngineId + " plain\n" +
					"createUser -e 0x" + EngineId + " signer MD5 signer-secret\n" +
					"createUser -e 0x" + EngineId + " hider SHA hider-secret AES hider-privacy\n");
				// No MIBs: object identifiers are logged as numbers.
				process = new PeerProcess("snmptrapd", "-f -C -c " + Path.Combine(folder, "snmptrapd.conf") +
					" -m \"\" -On -Lf " + LogFile + " udp:" + Loopback.Address + ":" + Port, "SNMP_PERSISTENT_DIR", folder);
				// The process runs in the foreground (-f), skips the default config files (-C) and
				// logs to LogFile (-Lf), with its persistent state kept in the scratch folder. The
				// wait ends on the startup banner in the log or on an early exit.
				Loopback.WaitUntil(() => process.HasExited || Log.Contains("NET-SNMP version"), "snmptrapd", 10000);
				Assert.False(process.HasExited, "snmptrapd did not start (Debian package snmptrapd)");
			}

			public int Port { get; private set; }

			public string LogFile
			{
				get { return Path.Combine(folder, "traps.log"); }
			}

			public string Log
			{
				get
				{
					// Until snmptrapd creates the log, the log reads as empty.
					if (!File.Exists(LogFile))
					{
						return string.Empty;
					}
					// FileShare.ReadWrite lets the log be read while snmptrapd still holds it open
					// for writing.
					using (FileStream stream = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					using (StreamReader reader = new StreamReader(stream))
					{
						return reader.ReadToEnd();
					}
				}
			}

			public void Dispose()
			{
				process.Dispose();
				Directory.Delete(folder, true);
			}
		}

		[Theory]
		[InlineData("v1")]
		[InlineData("v2c")]
		[InlineData("v3 noAuthNoPriv")]
		[InlineData("v3 authNoPriv")]
		[InlineData("v3 authPriv")]
		public void TrapsReachSnmptrapd(string kind)
		{
			using (TrapReceiver receiver = new TrapReceiver())
			using (TrapSender sender = new TrapSender(receiver.Port))
			{
				Oid trap = new Oid("1.3.6.1.4.1.8072.2.3.0.1");
				VbCollection values = new VbCollection();
				// The value carries the kind, so the wait below matches only this case's trap.
				values.Add(new Oid("1.3.6.1.4.1.8072.2.3.2.1"), new OctetString("level " + kind));
				switch (kind)
				{
					case "v1":
						sender.V1("public", new Oid("1.3.6.1.4.1.8072.2.3"), values);
						break;
					case "v2c":
						sender.V2("public", trap, values);
						break;
					case "v3 noAuthNoPriv":
						sender.V3("plain", trap, values);
						break;
					case "v3 authNoPriv":
						sender.V3("signer", trap, values, AuthenticationDigests.MD5, "signer-secret");
						break;
					default:
						sender.V3("hider", trap, values, AuthenticationDigests.SHA1, "hider-secret",
							PrivacyProtocols.AES128, "hider-privacy");
						break;
				}
				Loopback.WaitUntil(() => receiver.Log.Contains(".1.3.6.1.4.1.8072.2.3.2.1 = STRING: \"level " + kind + "\""),
					"the trap in the log of snmptrapd");
				// A v1 trap holds community, enterprise and uptime in its header; v2c and v3 traps
				// carry sysUpTime.0 and snmpTrapOID.0 as variable bindings.
				if (kind == "v1")
				{
					Assert.Contains("TRAP, SNMP v1, community public", receiver.Log);
					Assert.Contains(".1.3.6.1.4.1.8072.2.3 Enterprise Specific Trap (17) Uptime: 0:00:42.00", receiver.Log);
				}
				else
				{
					Assert.Contains(".1.3.6.1.2.1.1.3.0 = Timeticks: (4200)", receiver.Log);
					Assert.Contains(".1.3.6.1.6.3.1.1.4.1.0 = OID: .1.3.6.1.4.1.8072.2.3.0.1", receiver.Log);
				}
			}
		}

		[Fact]
		public void PacketWithAPduOtherThanV2TrapIsRefusedUnsent()
		{
			using (TrapReceiver receiver = new TrapReceiver())
			using (TrapSender sender = new TrapSender(receiver.Port))
			{
				SnmpV2Packet request = new SnmpV2Packet("public");
				request.Pdu.VbList.Add(new Oid("1.3.6.1.4.1.8072.2.3.2.1"), new OctetString("refused"));
				// The packet's PDU is not a v2 trap, so SendV2Trap throws before anything is sent.
				Assert.Throws<SnmpInvalidPduTypeException>(() => sender.V2(request));

				VbCollection values = new VbCollection();
				values.Add(new Oid("1.3.6.1.4.1.8072.2.3.2.1"), new OctetString("accepted"));
				sender.V2("public", new Oid("1.3.6.1.4.1.8072.2.3.0.1"), values);
				Loopback.WaitUntil(() => receiver.Log.Contains("accepted"), "the trap in the log of snmptrapd");
				// The refused packet would have gone out before the accepted trap, so its absence
				// once "accepted" is logged shows it was never sent.
				Assert.DoesNotContain("refused", receiver.Log);
			}
		}
	}
}
