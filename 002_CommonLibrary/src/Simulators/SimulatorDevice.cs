namespace CommonLibrary.Simulators
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using CommonLibrary.Devices;
    using CommonLibrary.IO;
    using CommonLibrary.Protocol;

    /// <summary>
    /// Generic base implementation for communications device that accompanies a protocol and a data reader and/or writer.
    /// </summary>
    [XmlRoot("SimulatorDevice")]
    public abstract class SimulatorDevice : ControlInterfaceDevice, ISimulatorDevice
    {
        private const string className = "SimulatorDevice";
        /// <summary>
        /// DeviceDescription is the standard identifier of this device.
        /// </summary>
        private const string DEFAULT_DEVICE_DESCRIPTION = "generic listener device";

        /// <summary>
        /// Required for JSON and XML deserialization.
        /// </summary>
        public SimulatorDevice()
        {
            string routine = "::SimulatorDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);
        }
        /// <summary>
        /// Instantiate this instance as a copy of the specified instance.
        /// </summary>
        /// <param name="device">instance to copy</param>
        public SimulatorDevice(ISimulatorDevice device)
            : base(device)
        {
            string routine = "::SimulatorDevice(IControlInterfaceDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);
        }

        [XmlIgnore]
        protected IListenerPort ListenerPort
        {
            get
            {
                // This gives null when the port does not implement IListenerPort, and members
                // called through it then throw NullReferenceException.
                return InterfacePort as IListenerPort;
            }
        }

        #region Initialization

        /// <summary>
        /// Initialize the object.
        /// </summary>
        protected override void InitializeProperties()
        {
            string routine = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            // The base properties are set up first, so a description already set there or copied
            // from another device is kept and only an empty one takes the default.
            base.InitializeProperties();

            // Set the device description.
            if (string.IsNullOrEmpty(DeviceDescription))
            {
                DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            }

            // Set the XML root element.
            ReadXmlEndElementName = className;

            // Load the configuration file.
            LoadOptionSettings();
        }

        #endregion

        /// <summary>
        /// Adds the response to the transmit queue.
        /// </summary>
        /// <param name="deviceMessage">stored data to transmit of the <see cref="IDeviceMessage"/> interface</param>
        protected void AddMessageToTransmitQueue(IDeviceMessage deviceMessage)
        {
            string routine = "::AddResponseToTransmitQueue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            // A null message throws at once, before anything is logged or queued.
            if (deviceMessage == null)
            {
                throw new ArgumentNullException(className + routine);
            }

            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRC_LVL.COMMUNICATIONS,
                className + routine + ": adding message to  queue: " + deviceMessage.ToString() + ": " + deviceMessage.Message);

            // The connection is checked before the message reaches the port's queue.
            AssertConnection();

            ListenerPort.AddMessageToTransmitQueue(deviceMessage);
        }

        // Required to process messages received by the port's UnsolicitedDataReceived subscription.
        protected override int ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            string routine = "::ProcessUnsolicitedResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            /*
             * Validate the received data.
             */
            if (dataBuffer == null)
            {
                // A null buffer consumes nothing and is not logged.
                return 0;
            }

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRC_LVL.SUBROUTINE,
                className + routine + ": StartIndex=" + startIndex.ToString() +
                ", StopIndex=" + stopIndex.ToString());

            // Check to see if StartIndex == StopIndex.
            // This can occur after processing a response.
            if (startIndex == stopIndex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRC_LVL.ERROR,
                    className + routine + ": StartIndex == StopIndex");
                // An empty range consumes nothing, so the caller keeps the buffer as it is.
                return 0;
            }

            // Check to see if we've received the minimum amount of data required to retrieve this message.
            // This check will fail if the protocol is not valid or currupted on the comm port.
            // If we're not good here, nothing is lost and we simply exit as we cannot determine how much
            // of the message we've received.
            int dataLength = stopIndex - startIndex;
            // When fewer than GetMinimumMessageLength bytes have arrived, nothing is consumed and
            // the bytes stay available until more data arrives. With the default of 1 this check
            // only rejects an empty or reversed range.
            if (dataLength < GetMinimumMessageLength())
            {
                return 0;
            }

            /*
             * Find the start of the protocol message.
             */
            string text;
            // Save the start index.
            int savedStartIndex = startIndex;
            // Process messages as long as data is available.
            int bytesProcessed;
            // Each pass hands the rest of the range to ProcessReceivedData, which reports how many
            // bytes one message used.
            while (startIndex < stopIndex)
            {
                bytesProcessed = 0;

                // Check for the start of a message.
                if (IsStartOfMessage(dataBuffer[startIndex]))
                {
                    // The command stays null in this method, so this catch always logs "unknown
                    // command".
                    IDeviceCommand command = null;
                    try
                    {
                        // Process the received message.
                        bytesProcessed = ProcessReceivedData(dataBuffer,
                            startIndex,
                            stopIndex);
                    }
                    catch (Exception ex)
                    {
                        // Log the exception. Cannot rethrow this operation, as the dispose of
                        // the command port feature would cause the receipt loop to terminate.
                        string cmd = "unknown command";
                        string msg = "unknown message";
                        if (command != null)
                        {
                            cmd = command.ToString();
                            msg = command.Message;
                        }
                        text = ": An exception was thrown while processing the response to the following command: " +
                            cmd + ": " + msg;
                        text += Environment.NewLine + "Exception: " + ex.ToString();
                        text += Environment.NewLine + "Stack trace: " + ex.StackTrace;

                        Debugging.TRACE_EVENT(TraceEventType.Error,
                            Debugging.TRC_LVL.CRITICAL_ERROR,
                            className + routine + text);
                    }
                }
                // Terminate the loop if no data remains to be processed.
                if (bytesProcessed == 0)
                {
                    text = ": partial command received";
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        Debugging.TRC_LVL.COMMUNICATIONS,
                        className + routine + text);
                    break;
                }
                else
                {
                    // Increment to the next position in the received data buffer.
                    startIndex += bytesProcessed;
                    text = ": Bytes processed=" + bytesProcessed.ToString() +
                        ", StartIndex=" + startIndex.ToString() +
                        ", StopIndex=" + stopIndex.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        Debugging.TRC_LVL.COMMUNICATIONS,
                        className + routine + text);
                }
            }

            Debugging.TRACE_EVENT(TraceEventType.Information,
                Debugging.TRC_LVL.COMMUNICATIONS,
                className + routine + ": complete");

            // The result is the number of bytes consumed since the saved start index.
            return startIndex - savedStartIndex;
        }

        // Required to process messages received by the port's UnsolicitedDataReceived subscription.
        // This method is used by the base class.
        protected virtual int ProcessReceivedData(byte[] dataBuffer,
            int startIndex,
            int stopIndex
            )
        {
            string routine = "::ProcessReceivedData";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            IDeviceCommand command = null;
            try
            {
                // The command is built over the whole remaining range, and its DataLength decides
                // how many bytes count as consumed.
                command = new DeviceCommand(dataBuffer,
                    startIndex,
                    stopIndex);

                // A command that covers no bytes returns zero, which ends the caller's loop.
                if (command == null
                    || command.DataLength < 1)
                {
                    return 0;
                }
                /*
                 * All messages received by the interface port are crafted as data and/or control commands
                 * so it is necessary to notify subscribers of the command.
                 */
                OnDeviceMessageReceived(command);
                /*
                 * Process the command.
                 */
                ProcessReceivedMessage(command);
                 /*
                  * Return the data length of the command.
                  */
                return command.DataLength;
            }
            catch (Exception ex)
            {
                // Log the exception. Cannot rethrow this operation, as the dispose of
                // the data port feature would cause the receipt loop to terminate.
                string cmd = "unknown command";
                string msg = "unknown message";
                if (command != null)
                {
                    cmd = command.ToString();
                    msg = command.Message;
                }
                string text = ": An exception was thrown while processing the response to the following command: " +
                    cmd + ": " + msg;
                text += Environment.NewLine + "Exception: " + ex.ToString();
                text += Environment.NewLine + "Stack trace: " + ex.StackTrace;

                Debugging.TRACE_EVENT(TraceEventType.Error,
                    Debugging.TRC_LVL.CRITICAL_ERROR,
                    className + routine + text);
            }
            // Any exception is reported to the caller as zero bytes processed.
            return 0;
        }

        #region Command parsing

        protected virtual int GetMinimumMessageLength()
        {
            string routine = "::GetMinimumMessageLength";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            // The default lets any non-empty range through. A derived device raises this to hold
            // back short data.
            return 1;
        }

        public virtual bool IsStartOfMessage(byte data)
        {
            string routine = "::IsStartOfMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            // The default recognises no start byte, so the base device processes no received data.
            return false;
        }

        #endregion
    }
}
