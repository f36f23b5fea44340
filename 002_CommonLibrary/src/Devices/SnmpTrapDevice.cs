using System;
using System.Diagnostics;
using System.Text; // For Encoding
using System.Xml.Serialization;

using CommonLibrary.IO;
using SnmpSharpNet;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Sends an SNMP trap to the designated IP address and destination port
    /// that is accepting SNMP traps. SNMP Trap message version can be
    /// chosen explicitly as version 1, 2 or 3.
    /// </summary>
    /// <remarks>
    /// This class uses the SnmpSharpNet library.
    /// </remarks>
    [Serializable]
    [XmlRoot("SnmpTrapDevice")]
    public class SnmpTrapDevice : NetworkStreamInterfaceDevice
    {
        #region Private members.
        /// <summary>
        /// Defines the class name.
        /// </summary>
        private const string className = "SnmpTrapDevice";

        /// <summary>
        /// Default communications device description.
        /// </summary>
        private const string DEFAULT_DEVICE_DESCRIPTION = "SNMP Trap Device";

        /// <summary>
        /// Default network protocol type.
        /// </summary>
        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.UDP;
        #endregion

        #region Constructors.
        /// <summary>
        /// Initializes a new instance of the SnmpTrapDevice class.
        /// </summary>
        public SnmpTrapDevice()
            : base()
        {
            // Base InitializeProperties reads its own DEFAULT_NETWORK_PROTOCOL. The same-named
            // constant in this class hides it but is not read there, so changing it here does not
            // change the default.
            string methodName = "::SnmpTrapDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // NetworkStreamInterfaceDevice class will select the default network protocol.
        }

        /// <summary>
        /// Initializes a new instance of the SnmpTrapDevice class from another device.
        /// </summary>
        /// <param name="networkStreamInterfaceDevice">Device to copy.</param>
        public SnmpTrapDevice(INetworkStreamInterfaceDevice networkStreamInterfaceDevice)
            : base(networkStreamInterfaceDevice)
        {
            // All copying is done by the base copy constructor.
            string methodName = "::SnmpTrapDevice(INetworkStreamInterfaceDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);
        }

        /// <summary>
        /// Initializes a new instance of the SnmpTrapDevice class.
        /// </summary>
        /// <param name="ipAddress">Remote IP address.</param>
        /// <param name="port">Remote port.</param>
        /// <param name="networkProtocolType">Network protocol.</param>
        public SnmpTrapDevice(string ipAddress, int port, NetworkProtocolType networkProtocolType)
            : base (ipAddress, port, networkProtocolType)
        {
            // The base constructor applies address, port and protocol through the socket setters.
            string methodName = "::SnmpTrapDevice(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);
        }
        #endregion

        #region Public methods.

        /// <summary>
        /// Loads option settings.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DEBUG_ERROR, className + methodName);
            throw new NotImplementedException(className + methodName);
        }
        #endregion

        #region Protected methods.

        /// <summary>
        /// Sends an SNMP Version 1 Trap message.
        /// </summary>
        /// <param name="packet">Trap packet to send.</param>
        protected void SendV1Trap(SnmpV1TrapPacket packet)
        {
            // The whole packet is encoded at once and written from offset 0 to its full length. A
            // null packet throws before anything is sent.
            string methodName = "::SendV1Trap(SnmpV1TrapPacket)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Encode the SNMP v1 trap packet into an array of bytes.
            byte[] bytes = packet.encode();

            // Send the SNMP v1 trap packet.
            InterfaceSocket.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Sends an SNMP Version 1 Trap message.
        /// </summary>
        protected void SendV1Trap(string community,
                                Oid senderSysObjectID,
                                IpAddress senderIpAdress,
                                int genericTrap,
                                int specificTrap,
                                uint senderUpTime,
                                VbCollection varList)
        {
            string methodName = "::SendV1Trap(string, Oid, IpAddress, Int32, Int32, UInt32, VbCollection)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Encapsulate values in an SNMP v1 trap packet .
            SnmpV1TrapPacket packet = new SnmpV1TrapPacket(community);
            // In SNMPv1, specificTrap carries meaning when genericTrap is 6 (enterpriseSpecific).
            packet.Pdu.Generic = genericTrap;
            packet.Pdu.Specific = specificTrap;
            ((OctetString)packet.Pdu.AgentAddress).Set((byte[])(OctetString)senderIpAdress);
            // TimeStamp is in TimeTicks, hundredths of a second, so 6000 means 60 seconds of
            // sender uptime.
            packet.Pdu.TimeStamp = senderUpTime;
            packet.Pdu.VbList.Add(varList);
            // The enterprise field carries the sender's sysObjectID.
            packet.Pdu.Enterprise.Set(senderSysObjectID);

            // Send the trap packet.
            SendV1Trap(packet);
        }

        /// <summary>
        /// Sends an SNMP Version 2 Trap message.
        /// </summary>
        /// <param name="packet">Trap packet to send.</param>
        /// <remarks>
        /// Sends an SnmpV2Packet built by the caller.
        /// If you want full control over all packet values use this send method.
        /// </remarks>
        protected void SendV2Trap(SnmpV2Packet packet)
        {
            string methodName = "::SendV2Trap(SnmpV2Packet)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);
            // Anything but a V2Trap PDU is refused with SnmpInvalidPduTypeException before
            // encoding, so nothing is written.
            if (packet.Pdu.Type != PduType.V2Trap)
                throw new SnmpInvalidPduTypeException("Invalid Pdu type.");

            // Encode the SNMP v2 trap packet into an array of bytes.
            byte[] bytes = packet.encode();

            // Send the SNMP v2 trap packet.
            InterfaceSocket.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Sends an SNMP Version 2 Trap message.
        /// </summary>
        protected void SendV2Trap(string community,
                                UInt32 senderUpTime,
                                Oid trapObjectID,
                                VbCollection varList)
        {
            string methodName = "::SendV2Trap(string, UInt32, Oid, VbCollection)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Encapsulate values in an SNMP v2 trap packet .
            SnmpV2Packet packet = new SnmpV2Packet(community);
            // The type must be V2Trap here, or SendV2Trap(packet) rejects the packet.
            packet.Pdu.Type = PduType.V2Trap;
            packet.Pdu.TrapObjectID = trapObjectID;
            // In hundredths of a second, as with the v1 TimeStamp.
            packet.Pdu.TrapSysUpTime.Value = senderUpTime;
            packet.Pdu.SetVbList(varList);

            // Send the trap packet.
            SendV2Trap(packet);
        }

        /// <summary>
        /// Sends an SNMP Version 3 Trap message.
        /// </summary>
        /// <param name="packet">Trap packet to send.</param>
        protected void SendV3Trap(SnmpV3Packet packet)
        {
            string methodName = "::SendV3Trap(SnmpV3Packet)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Check the Pdu type. It must be of type V2Trap but no further checking is possible.
            if (packet.Pdu.Type != PduType.V2Trap)
                throw new SnmpInvalidPduTypeException("Invalid Pdu type.");

            // Encode the SNMP v3 packet into an array of bytes.
            byte[] bytes = packet.encode();

            // Send the SNMP v3 trap packet.
            InterfaceSocket.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Sends an SNMP Version 3 Trap message.
        /// </summary>
        protected void SendV3Trap(byte[] engineId,
                                    int senderEngineBoots,
                                    int senderEngineTime,
                                    string senderUserName,
                                    UInt32 senderUpTime,
                                    Oid trapObjectID,
                                    VbCollection varList)
        {
            string methodName = "::SendV3Trap(byte[], Int32, Int32, string, UInt32, Oid, VbCollection, VbCollection)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Encapsulate values in an SNMP v3 trap packet using noAuthNoPriv (noAuth) model.
            SnmpV3Packet packet = new SnmpV3Packet();
            // Set to V2Trap because SendV3Trap(packet) rejects any other type.
            packet.Pdu.Type = PduType.V2Trap;
            // The user name goes out as UTF-8 bytes, so an ASCII name like "trapuser" gives 8
            // bytes.
            packet.NoAuthNoPriv(Encoding.UTF8.GetBytes(senderUserName));

            // Use sender's engine id and engine boots and time values.
            packet.SetEngineId(engineId);
            // A trap sender is the authoritative engine, so its own engine ID, boots and time go
            // into the message.
            packet.SetEngineTime(senderEngineBoots, senderEngineTime);

            // Set the Pdu and MsgFlags properties.
            packet.ScopedPdu.TrapObjectID.Set(trapObjectID);
            packet.ScopedPdu.TrapSysUpTime.Value = senderUpTime;
            packet.ScopedPdu.VbList.Add(varList);
            // Traps are unconfirmed, so the receiver is told not to send a Report back.
            packet.MsgFlags.Reportable = false;

            // Send the trap packet.
            SendV3Trap(packet);
        }

        /// <summary>
        /// Sends an SNMP Version 3 Trap message using authNoPriv.
        /// </summary>
        protected void SendV3Trap(byte[] engineId,
                                    int senderEngineBoots,
                                    int senderEngineTime,
                                    string senderUserName,
                                    UInt32 senderUpTime,
                                    Oid trapObjectID,
                                    VbCollection varList,
                                    AuthenticationDigests authDigest,
                                    byte[] authSecret)
        {
            string methodName = "::SendV3Trap(byte[], Int32, Int32, string, UInt32, Oid, VbCollection, VbCollection, AuthenticationDigests, byte[])";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Encapsulate values in an SNMP v3 trap packet using authNoPriv model.
            SnmpV3Packet packet = new SnmpV3Packet();
            packet.Pdu.Type = PduType.V2Trap;
            // authSecret is passed as raw bytes, together with the digest the receiver must use
            // for this user.
            packet.authNoPriv(Encoding.UTF8.GetBytes(senderUserName), authSecret, authDigest);

            // Use sender's engine id and engine boots and time values.
            packet.SetEngineId(engineId);
            // With authentication, the receiver checks boots and time against its record for this
            // engine ID and rejects messages outside its time window.
            packet.SetEngineTime(senderEngineBoots, senderEngineTime);

            // Set the Pdu and MsgFlags properties.
            packet.ScopedPdu.TrapObjectID.Set(trapObjectID);
            packet.ScopedPdu.TrapSysUpTime.Value = senderUpTime;
            packet.ScopedPdu.VbList.Add(varList);
            // Unconfirmed trap, as in the noAuthNoPriv overload.
            packet.MsgFlags.Reportable = false;

            // Send the trap packet.
            SendV3Trap(packet);
        }

        /// <summary>
        /// Sends an SNMP Version 3 Trap message using authPriv.
        /// </summary>
        protected void SendV3Trap(byte[] engineId,
                                    int senderEngineBoots,
                                    int senderEngineTime,
                                    string senderUserName,
                                    UInt32 senderUpTime,
                                    Oid trapObjectID,
                                    VbCollection varList,
                                    AuthenticationDigests authDigest,
                                    byte[] authSecret,
                                    PrivacyProtocols privProtocol,
                                    byte[] privSecret)
        {
            string methodName = "::SendV3Trap(byte[], Int32, Int32, string, UInt32, Oid, VbCollection, AuthenticationDigests, byte[], PrivacyProtocols, byte[])";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Encapsulate values in an SNMP v3 trap packet using authPriv model.
            SnmpV3Packet packet = new SnmpV3Packet();
            packet.Pdu.Type = PduType.V2Trap;
            // authPriv needs both secrets, since in SNMPv3 privacy is only available together with
            // authentication.
            packet.authPriv(Encoding.UTF8.GetBytes(senderUserName), authSecret, authDigest, privSecret, privProtocol);

            // Use sender's engine id and engine boots and time values.
            packet.SetEngineId(engineId);
            // Boots and time are checked by the receiver as in the authNoPriv overload.
            packet.SetEngineTime(senderEngineBoots, senderEngineTime);

            // Set the Pdu and MsgFlags properties.
            packet.ScopedPdu.TrapObjectID.Set(trapObjectID);
            packet.ScopedPdu.TrapSysUpTime.Value = senderUpTime;
            packet.ScopedPdu.VbList.Add(varList);
            packet.MsgFlags.Reportable = false;

            // Send the trap packet.
            SendV3Trap(packet);
        }
        #endregion
    }
}
