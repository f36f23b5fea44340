/*
 * Drives a Telnet session over the TcpClient opened in the constructor, reading the server's text
 * while answering its option negotiation, and sending shell commands to it. Read drains every
 * available byte through ParseTelnet, sleeps TimeOutMs, and repeats while more bytes have arrived,
 * so a reply ends at the first quiet pause of that length. Login expects a login prompt, then a
 * password prompt, then a shell prompt, and swaps in a caller-given wait while it reads them.
 * Reboot, Rename and KillProcess write commands and then call Read until it returns an empty
 * result, tracing each chunk.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Text;

using CommonLibrary;

namespace CommonLibrary
{
    // Wrapper class for Telnet connections

    public class TelnetConnection
    {
        private const string className = "TelnetConnection";

        /// <summary>
        /// TcpClient(host, port) connects synchronously and throws SocketException when the host
        /// cannot be reached. Every method reads and writes this one stream.
        /// </summary>
        TcpClient tcpSocket;
        /// <summary>
        /// Milliseconds Read sleeps after each drain. A larger value waits longer for slow replies,
        /// but every Read also takes at least this long.
        /// </summary>
        int TimeOutMs = 100;

        /// <summary>
        /// Construct telnet
        /// </summary>
        /// <param name="Hostname"></param>
        /// <param name="Port"></param>
        public TelnetConnection(string Hostname, int Port)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), "TelnetConnection::TelnetConnection");
            tcpSocket = new TcpClient(Hostname, Port);
        }

        /// <summary>
        /// Login
        /// </summary>
        /// <param name="Username"></param>
        /// <param name="Password"></param>
        /// <param name="LoginTimeOutMs"></param>
        /// <returns></returns>
        public string Login(string Username, string Password, int LoginTimeOutMs)
        {
            const string methodName = "::Login";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), className + methodName);
            // Kept so the shorter per-read wait can be put back after the login exchange.
            int oldTimeOutMs = TimeOutMs;
            TimeOutMs = LoginTimeOutMs;
            string s = Read();
            // Trimming first lets a prompt such as "login: " with a trailing space pass the colon
            // check.
            if (!s.TrimEnd().EndsWith(":"))
                throw new Exception("Failed to connect : no login prompt");
            WriteLine(Username);

            // Output accumulates in s, so this check looks at the end of everything received so
            // far: the password prompt must be the last text before the pause.
            s += Read();
            if (!s.TrimEnd().EndsWith(":"))
                throw new Exception("Failed to connect : no password prompt");
            WriteLine(Password);

            s += Read();
            // Reached only when both prompts were seen. If either exception above is thrown,
            // TimeOutMs keeps LoginTimeOutMs.
            TimeOutMs = oldTimeOutMs;

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), s);

            String endOfStr = s.TrimEnd();
            // Takes the last non-whitespace character. For "user@host:~$ \r\n", the trimmed length
            // points at "$", which passes the prompt check below.
            endOfStr = s.Substring(endOfStr.Length - 1, 1);
            if (endOfStr != "$" &&
                endOfStr != ">" &&
                endOfStr != "#")
                throw new Exception("Connection failed");
            return s;
        }

        /// <summary>
        /// Writeline
        /// </summary>
        /// <param name="cmd"></param>
        public void WriteLine(string cmd)
        {
            const string methodName = "::WriteLine";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), className + methodName);
            // Terminates the command with a bare line feed.
            Write(cmd + "\n");
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="cmd"></param>
        public void Write(string cmd)
        {
            const string methodName = "::Write";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), className + methodName);
            // On a closed socket the write is skipped without an error.
            if (!tcpSocket.Connected) return;
            // Encoding.ASCII turns any non-ASCII character into a question mark, so commands must
            // be plain ASCII.
            byte[] buf = System.Text.ASCIIEncoding.ASCII.GetBytes(cmd.Replace("\0xFF", "\0xFF\0xFF"));
            tcpSocket.GetStream().Write(buf, 0, buf.Length);
        }

        public string Read()
        {
            const string methodName = "::Read";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), className + methodName);
            // Returns null on a closed socket, which the draining loops treat as the end.
            if (!tcpSocket.Connected) return null;
            StringBuilder sb = new StringBuilder();
            do
            {
                // ParseTelnet empties what is buffered now, and the sleep gives the server time to
                // send more. The loop ends only after a sleep with nothing new, so one call can
                // join several bursts.
                ParseTelnet(sb);
                System.Threading.Thread.Sleep(TimeOutMs);
            } while (tcpSocket.Available > 0);
            return sb.ToString();
        }

        public bool IsConnected { get { return tcpSocket.Connected; } }

        public void Close()
        {
            tcpSocket.Close();
        }

        /// <summary>
        /// Reboot
        /// </summary>
        public void Reboot()
        {
            const string methodName = "::KillProcess";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), className + methodName);

            // Output is drained until a Read finds nothing within TimeOutMs, so the method returns
            // once the server goes quiet or the socket is reported closed.
            WriteLine("reboot");

            string s = "";

            do
            {
                s = Read();
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), s);
            } while (!string.IsNullOrEmpty(s));
        }

        public void Rename(string path, string oldProcessName, string newProcessName)
        {
            const string methodName = "::KillProcess";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), className + methodName);

            // The process with the old name is killed before its file is moved.
            KillProcess(oldProcessName);

            // path is joined to the names as-is, so it needs its trailing separator, e.g.
            // "/opt/bin/" with "app" gives '/opt/bin/app'. Both full paths are quoted as single
            // arguments.
            WriteLine("mv " + QuoteArgument(path + oldProcessName) + " " + QuoteArgument(path + newProcessName));

            string s = "";

            do
            {
                s = Read();
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), s);
            } while (!string.IsNullOrEmpty(s));
        }

        public void KillProcess(string processName)
        {
            const string methodName = "::KillProcess";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), className + methodName);

            // The echoed command and the grep process itself also show up in this output, which
            // the filter below skips.
            WriteLine("ps | grep " + QuoteArgument(processName));

            // Save processID
            string processID = "";

            // Telnet response
            string s = "";

            // The loop ends on the first matching line, because s is cleared there, or when a Read
            // returns an empty string.
            do
            {
                s = Read();
                string[] tokens = s.Split('\n');
                for (int i = 0; i < tokens.Length; i++)
                {
                    // Make sure that we do not shoot ourself in the foot...
                    if (!tokens[i].Contains("grep") && tokens[i] != "" && tokens[i].IndexOf("root") > 1)
                    {
                        // ps has output layout such as:
                        //
                        // 31160 root      3088 S    {BACI2} /bin/sh /usr/calmetix/bin/280/bacii-2
                        //
                        // Find out where the root and PID are located
                        // Get processID
                        processID = tokens[i].Substring(1, tokens[i].IndexOf("root") - 2);

                        s = "";
                        break;
                    }
                }
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), s);
            } while (s != "");

            // If no line matched, processID is still empty, and the bare command "kill " is sent.
            WriteLine("kill " + processID);
            do
            {
                s = Read();
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), s);
            } while (!string.IsNullOrEmpty(s));
        }

        /// <summary>
        /// Wraps a value in single quotes so the remote shell treats it as one literal argument.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // Each embedded quote closes the quoted run, adds an escaped quote and reopens it,
            // e.g. it's becomes 'it'\''s'. A null value becomes ''.
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }

        private void ParseTelnet(StringBuilder sb)
        {
            const string methodName = "::ParseTelnet";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), className + methodName);
            while (tcpSocket.Available > 0)
            {
                // Bytes are read one at a time. A -1 (end of stream) only leaves the switch, and
                // the loop continues while Available reports data.
                int input = tcpSocket.GetStream().ReadByte();
                switch (input)
                {
                    case -1:
                        break;
                    // An IAC byte starts a Telnet command. Its bytes are consumed here and are not
                    // added to the text.
                    case Verbs.IAC:
                        // Interpret as command
                        int inputverb = tcpSocket.GetStream().ReadByte();
                        if (inputverb == -1) break;
                        switch (inputverb)
                        {
                            // A doubled IAC stands for one literal byte 255, which is appended as
                            // text.
                            case Verbs.IAC:
                                //literal IAC = 255 escaped, so append char 255 to string
                                sb.Append((char)inputverb);
                                break;
                            case Verbs.DO:
                            case Verbs.DONT:
                            case Verbs.WILL:
                            case Verbs.WONT:
                                // Every DO, DONT, WILL or WONT is answered with IAC, a reply verb
                                // and the same option byte. For LOGIN, DO gets WILL and the other
                                // verbs get DO. For any other option, DO gets WONT and the rest
                                // get DONT.
                                int inputoption = tcpSocket.GetStream().ReadByte();
                                if (inputoption == -1) break;
                                tcpSocket.GetStream().WriteByte(Verbs.IAC);

                                // Agree to the LogIn option, refuse all others
                                if (inputoption == Options.LOGIN)
                                    tcpSocket.GetStream().WriteByte(inputverb == Verbs.DO ? Verbs.WILL : Verbs.DO);
                                else
                                    tcpSocket.GetStream().WriteByte(inputverb == Verbs.DO ? Verbs.WONT : Verbs.DONT);

                                tcpSocket.GetStream().WriteByte((byte)inputoption);

                                break;
                            // Any other command verb is dropped, and its byte is not appended.
                            default:
                                break;
                        }
                        break;
                    // Ordinary bytes are cast straight to char, so byte value n becomes code point
                    // n.
                    default:
                        // Append the response from Telnet
                        sb.Append((char)input);
                        break;
                }
            }
        }
    }
}
