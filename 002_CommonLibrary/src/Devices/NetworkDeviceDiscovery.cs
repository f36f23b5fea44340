/*
 * Finds devices on the local network by UDP on a BackgroundWorker and leaves the wire format to
 * subclasses. Each run snapshots the current responses and gets ports from
 * InitializeDiscoveryPortList and AddDiscoveryPort. It binds one socket per local IPv4 address and
 * port, sends through SendDiscoveryCommand, and polls every socket until DiscoveryResponseWaitTime
 * passes. Datagrams that IsEcho identifies as the host's own are dropped, and the rest go to
 * ProcessDiscoveryResponse, which can call AddDiscoveryResponseToList. Sockets are closed after
 * each run, and the previous responses are restored when CheckForDiscoveryResponseChange reports
 * no change.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Threading;

using CommonLibrary.Protocol;

namespace CommonLibrary.Devices
{
	/// <summary>
	/// This class will provide basic methods for discovering devices that match our search criteria.  This class does not contain direct
	/// references to any protocols, nor does this class require any unmanaged resources.  Subclasses should implement the protocol-
	/// specific parts of the specific devices they wish to find.
	/// </summary>
public abstract class NetworkDeviceDiscovery : INetworkDeviceDiscovery, IDisposable
{
	private const string className = "NetworkDeviceDiscovery";

	#region class constants

	/// <summary>
	/// Default for DiscoveryResponseWaitTime in milliseconds; LoadOptionSettings may replace it
	/// with the saved setting.
	/// </summary>
	private const int NETWORK_DEVICE_SEARCH_TIMEOUT = 4000; // milliseconds = 4 seconds
	/// <summary>
	/// Poll interval of the receive loop, which also sets how often progress is reported.
	/// </summary>
	private const int SEARCH_THREAD_SLEEP = 100; // milliseconds = 0.1 second
	/// <summary>
	/// Used both as the socket send timeout and as the pause between bind attempts in
	/// createDiscoverySocket.
	/// </summary>
	private const int BROADCAST_SEND_TIMEOUT = 1000; // milliseconds = 1 second
	/// <summary>
	/// Receive timeout on each socket. The poll loop calls ReceiveFrom only after Available reports
	/// queued data.
	/// </summary>
	private const int BROADCAST_RECEIVE_TIMEOUT = 5000; // milliseconds = 5 seconds
	private const int BROADCAST_MICROTIK_DISCOVERY_PORT = 5678;

	#endregion class constants
	#region events

	/// <summary>
	/// Forwarded from the worker's ProgressChanged with a percentage from 0 to 100 and a status
	/// string, "Searching" or "Waiting For Port", as UserState.
	/// </summary>
	public event ProgressChangedEventHandler DiscoveryProgressChanged;
	/// <summary>
	/// Raised with the worker's completion arguments, before any queued restart begins.
	/// </summary>
	public event RunWorkerCompletedEventHandler DiscoveryCompleted;
	/// <summary>
	/// When a handler is attached, a port that fails three binds is reported here and skipped
	/// instead of showing a message box. It is raised on the worker thread, with the
	/// BackgroundWorker as sender.
	/// </summary>
	public event EventHandler<DiscoveryPortAccessErrorEventArgs> PortAccessErrorEvent;

	#endregion events

	#region properties

	/// <summary>
	/// Milliseconds that the receive loop keeps polling after the discovery commands are sent.
	/// </summary>
	protected int DiscoveryResponseWaitTime { get; set; } // length of time to wait to receive a response from a device 
	/// <summary>
	/// Cleared at the start of each run and filled as responses arrive, so it holds partial results
	/// while IsBusy is true.
	/// </summary>
	public List<IDiscoveryResponse> DiscoveryResponseList { get; private set; }
	public bool IsBusy
	{
		get
		{
			if (backgroundWorkerDiscovery != null)
			{
				return backgroundWorkerDiscovery.IsBusy;
			}
			return false;
		}
	}
	/// <summary>
	/// Stopped when idle, Searching once commands are sent, and Waiting_For_Port while a bind is
	/// being retried.
	/// </summary>
	public NetworkDeviceDiscoveryStateType State { get; private set; }

	#endregion properties
	#region member variables

	/// <summary>
	/// Last progress percentage computed by the receive loop; it is reused when a wait for a port
	/// is reported.
	/// </summary>
	private int threadProgressCounter;
	/// <summary>
	/// Set by StartDiscovery while a run is active, cleared by CancelDiscovery, and consumed by the
	/// completion handler.
	/// </summary>
	private bool restartDiscoveryPending;
	private BackgroundWorker backgroundWorkerDiscovery;
	private Stopwatch stopwatch;
	private List<IPAddress> ipAddressListHost;
	/// <summary>
	/// Dispose sets this to null; DoWork and initializeDiscoverySockets check for that and stop the
	/// run in progress.
	/// </summary>
	private List<Socket> discoverySocketList;
	/// <summary>
	/// Snapshot of DiscoveryResponseList taken at the start of each run, used both for change
	/// detection and for restoring results.
	/// </summary>
	private List<IDiscoveryResponse> previousDiscoveryResponseList;

	private int discoveryResponseThreadSleepTime; // time to wait between checks for user-response
	private int udpSendTimeOut;
	private int udpReceiveTimeOut;

	/// <summary>
	/// Filled by the subclass for each run; one socket is bound per port for each local IPv4
	/// address.
	/// </summary>
	private List<int> discoveryPortList;

	#endregion member variables

	#region constructors and destructor

	/// <summary>
	/// InitializeProperties and LoadOptionSettings are virtual, so any overrides run here, before
	/// the derived constructor body has executed.
	/// </summary>
	public NetworkDeviceDiscovery()
	{
		string methodName = "::NetworkDeviceDiscovery";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		InitializeProperties();
	}

	#endregion constructors and destructor
	#region public methods

	/// <summary>
	/// CancelDiscovery clears restartDiscoveryPending, so the flag has to be set after that call,
	/// as it is below. The queued run is then started from
	/// backgroundWorkerDiscovery_RunWorkerCompleted.
	/// </summary>
	public virtual void StartDiscovery()
	{
		string methodName = "::StartDiscovery";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		// CancelAsync only requests a stop. If the previous run is still busy, the new run is
		// started when the previous one completes.
		CancelDiscovery(); // just to be safe
		if (backgroundWorkerDiscovery.IsBusy)
		{
			restartDiscoveryPending = true;
			return;
		}
		backgroundWorkerDiscovery.RunWorkerAsync();
	}
	public virtual void CancelDiscovery()
	{
		string methodName = "::CancelDiscovery";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		// Cancelling also drops any queued restart.
		restartDiscoveryPending = false;

		if (backgroundWorkerDiscovery.IsBusy)
		{
			backgroundWorkerDiscovery.CancelAsync();
		}
	}
	public void Dispose()
	{
		string methodName = "::Dispose";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		// Cancellation is only requested here; a loop still running notices the closed sockets or
		// the null list and returns.
		CancelDiscovery();
		closeDiscoverySocketList();
		discoverySocketList = null;
	}
	public bool CheckForDiscoveryResponseChange()
	{
		string methodName = "::CheckForDiscoveryResponseChange";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		if (DiscoveryResponseList == null)
		{
			Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + ": DiscoveryResponseList == null");
			return false;
		}

		// A different count is reported as a change without comparing the entries.
		if (previousDiscoveryResponseList.Count != DiscoveryResponseList.Count)
		{
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": DiscoveryResponseList changed.");
			return true;
		}

		bool exists = true;
		foreach (DiscoveryResponse discoveryResponse in previousDiscoveryResponseList)
		{
			exists = true;
			foreach (DiscoveryResponse d in DiscoveryResponseList)
			{
				if (d.Equals(discoveryResponse.MacAddress))
				{
					exists = false;
					break;
				}
			}
			if (exists)
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": DiscoveryResponseList changed.");
				return true;
			}
		}
		Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": DiscoveryResponseList unchanged.");
		return false;
	}
	public virtual void LoadOptionSettings()
	{
		string methodName = "::LoadOptionSettings";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		try
		{
			// A failure is logged and leaves the current wait time unchanged, which during
			// construction is the 4000 ms default.
			DiscoveryResponseWaitTime = DataManager.Instance.SettingDefaultDiscoveryResponseWaitTime;
		}
		catch (Exception ex)
		{
			Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + ": Error loading option settings: " + ex.ToString());
		}
	}
	public virtual void SaveOptionSettings()
	{
		string methodName = "::SaveOptionSettings";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		try
		{
			// Persists the wait time through the shared DataManager; failures are logged, not
			// thrown.
			DataManager.Instance.SettingDefaultDiscoveryResponseWaitTime = DiscoveryResponseWaitTime;
			DataManager.Instance.Save();
		}
		catch (Exception ex)
		{
			Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + ": Error loading option settings: " + ex.ToString());
		}
	}

	#endregion public methods
	#region protected methods

	/// <summary>
	/// Runs once from the constructor. It creates the worker and every list that the other methods
	/// assume is non-null, and hooks the three worker events.
	/// </summary>
	protected virtual void InitializeProperties()
	{
		string methodName = "::InitializeProperties";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		State = NetworkDeviceDiscoveryStateType.Stopped;
		stopwatch = new Stopwatch();
		threadProgressCounter = 0;
		// Set before LoadOptionSettings below, so a failed load still leaves a usable value.
		DiscoveryResponseWaitTime = NETWORK_DEVICE_SEARCH_TIMEOUT;

		discoveryResponseThreadSleepTime = SEARCH_THREAD_SLEEP;
		udpSendTimeOut = BROADCAST_SEND_TIMEOUT;
		udpReceiveTimeOut = BROADCAST_RECEIVE_TIMEOUT;

		ipAddressListHost = new List<IPAddress>();
		discoverySocketList = new List<Socket>();
		discoveryPortList = new List<int>();
		DiscoveryResponseList = new List<IDiscoveryResponse>();
		previousDiscoveryResponseList = new List<IDiscoveryResponse>();

		backgroundWorkerDiscovery = new BackgroundWorker();
		backgroundWorkerDiscovery.WorkerReportsProgress = true;
		backgroundWorkerDiscovery.WorkerSupportsCancellation = true;

		backgroundWorkerDiscovery.DoWork += new DoWorkEventHandler(backgroundWorkerDiscovery_DoWork);
		backgroundWorkerDiscovery.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerDiscovery_ProgressChanged);
		backgroundWorkerDiscovery.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerDiscovery_RunWorkerCompleted);

		LoadOptionSettings(); // open Settings data file and load the settings for this object
	}

	/// <summary>
	/// Called by subclasses while building the port list; a repeated port is ignored, so each port
	/// gets one socket per address.
	/// </summary>
	protected void AddDiscoveryPort(int port)
	{
		string methodName = "::AddDiscoveryPort";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		if (discoveryPortList == null)
		{
			Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + ": discoveryPortList == null");
			return;
		}
		if (discoveryPortList.Contains(port))
		{
			return;
		}
		discoveryPortList.Add(port);
	}
	/// <summary>
	/// Called at the start of every run. An override that does not call this base keeps the ports
	/// from earlier runs, though AddDiscoveryPort still filters duplicates.
	/// </summary>
	protected virtual void InitializeDiscoveryPortList()
	{
		string methodName = "::InitializeDiscoveryPortList";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		discoveryPortList.Clear();
	}
	/// <summary>
	/// Does nothing here; an override sends its discovery request on each bound socket, once per
	/// run.
	/// </summary>
	protected virtual void SendDiscoveryCommand(Socket discoverySocket)
	{
		string methodName = "::SendDiscoveryCommand";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
	}
	/// <summary>
	/// Does nothing here. It receives each non-echo datagram on the worker thread, with the
	/// receiving socket's endpoint, the sender's endpoint and the bytes read.
	/// </summary>
	protected virtual void ProcessDiscoveryResponse(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, byte[] responseData, int responseLength)
	{
		string methodName = "::ProcessDiscoveryResponse";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
	}
	/// <summary>
	/// Returns true when a datagram from one of the host's own addresses is the host's own request,
	/// given the local port of the matching socket.
	/// </summary>
	protected abstract bool IsEcho(int port, byte[] dataBuffer, int dataLength);
	/// <summary>
	/// Duplicates are found with the response's Equals, so the IDiscoveryResponse implementation
	/// decides what counts as the same device.
	/// </summary>
	protected void AddDiscoveryResponseToList(IDiscoveryResponse discoveryResponse)
	{
		string methodName = "::AddDiscoveryResponseToList";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		bool exists = true;
		// exists stays true only if no listed entry equals the new response.
		foreach (IDiscoveryResponse d in DiscoveryResponseList)
		{
			if (d.Equals(discoveryResponse))
			{
				exists = false;
				break;
			}
		}

		if (exists)
		{
			DiscoveryResponseList.Add(discoveryResponse);
			string s = discoveryResponse.DeviceDescription + ": " + discoveryResponse.IpAddress + ", " + discoveryResponse.MacAddress + ", " + discoveryResponse.DeviceName;
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": " + s);
		}
	}

	#endregion protected methods
	#region private methods

	private void backgroundWorkerDiscovery_ProgressChanged(object sender, ProgressChangedEventArgs e)
	{
		string methodName = "::backgroundWorkerDiscovery_ProgressChanged";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		// Progress reports that arrive after cancellation has been requested are logged and not
		// forwarded.
		if (backgroundWorkerDiscovery.CancellationPending)
		{
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": Background worker cancelled by user.");
		}
		else if (DiscoveryProgressChanged != null)
		{
			DiscoveryProgressChanged(sender, e);
		}
	}
	private void backgroundWorkerDiscovery_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
	{
		string methodName = "::backgroundWorkerDiscovery_RunWorkerCompleted";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		if (DiscoveryCompleted != null)
		{
			DiscoveryCompleted(this, e);
		}
		// A StartDiscovery that arrived during this run starts the next run here, after
		// subscribers have seen this completion.
		if (restartDiscoveryPending && !backgroundWorkerDiscovery.IsBusy)
		{
			restartDiscoveryPending = false;
			backgroundWorkerDiscovery.RunWorkerAsync();
		}
	}
	private void backgroundWorkerDiscovery_DoWork(object sender, DoWorkEventArgs e)
	{
		string methodName = "::backgroundWorkerDiscovery_DoWork";
		string summaryString = ": " + DateTime.Now.TimeOfDay;
		Debugging.TRACE_EVENT(TraceEventType.Start, (int)TraceEventType.Start, className + methodName + summaryString);

		// For performance reasons, we store the previously found DiscoveryResponses,
		// and if no responses were received during this search, 
		// then we will restore the previous responses - these will be used in the UI.
		// We never clear the responses until it is clear we performed a valid search.
		previousDiscoveryResponseList.Clear();
		// foreach casts each entry to DiscoveryResponse, so any other IDiscoveryResponse type in
		// the list throws InvalidCastException.
		foreach (DiscoveryResponse discoveryResponse in DiscoveryResponseList)
		{
			previousDiscoveryResponseList.Add(discoveryResponse);
		}
		DiscoveryResponseList.Clear();

		// Ports are rebuilt and sockets rebound on every run, because the previous run closed its
		// sockets.
		InitializeDiscoveryPortList();

		initializeDiscoverySockets();
		// Cancellation may have been requested while sockets were being bound, including during a
		// wait for a port.
		if (backgroundWorkerDiscovery.CancellationPending)
		{
			summaryString = "Background worker cancelled by user.";
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": " + summaryString);
			e.Cancel = true;
			return;
		}
		// With no bound socket, the run ends without sending anything. DiscoveryResponseList stays
		// empty because the restore step at the end is not reached.
		if (discoverySocketList.Count <= 0)
		{
			Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": DiscoverySocketList.Count <= 0");
			backgroundWorkerDiscovery.ReportProgress(SEARCH_THREAD_SLEEP, "Searching");
			return;
		}

		State = NetworkDeviceDiscoveryStateType.Searching;
		foreach (Socket discoverySocket in discoverySocketList)
		{
			SendDiscoveryCommand(discoverySocket);
		}

		// Timing starts only after all discovery commands have been sent.
		stopwatch.Restart();
		int dataReady = 0;
		long stopwatchMilliseconds = DiscoveryResponseWaitTime;
		// dataReady holds the Available count of the last socket polled, so the loop keeps running
		// past the deadline while that socket still has queued data.
		for (; dataReady > 0 || stopwatch.ElapsedMilliseconds < stopwatchMilliseconds; )
		{
			if (backgroundWorkerDiscovery.CancellationPending)
			{
				summaryString = "Background worker cancelled by user.";
				Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": " + summaryString);
				e.Cancel = true;
				break;
			}

			long elapsedMilliseconds = stopwatch.ElapsedMilliseconds;
			float seconds = elapsedMilliseconds;
			// Example: with a 4000 ms wait and 1000 ms elapsed, 1000 * 100 / 4000 gives 25. Values
			// past the deadline are held at 100.
			threadProgressCounter = (int)((seconds * 100f) / stopwatchMilliseconds);
			if (threadProgressCounter >= 100)
			{
				threadProgressCounter = 100;
			}
			seconds /= 1000f;

			summaryString = className + methodName + ": " + seconds.ToString("F2") + " sec, " + threadProgressCounter.ToString() + "%";
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, summaryString);

			backgroundWorkerDiscovery.ReportProgress(threadProgressCounter, "Searching");

			// Sleeping before each poll gives replies time to arrive and sets the pace of the
			// loop.
			Thread.Sleep(discoveryResponseThreadSleepTime);

			/*******************************************
			 * NOTE: The discoverySocketList may actually be null (from Dispose()), so we will double-check it here
			 */
			if (discoverySocketList == null)
			{
				State = NetworkDeviceDiscoveryStateType.Stopped;
				summaryString = ": " + DateTime.Now.TimeOfDay;
				Debugging.TRACE_EVENT(TraceEventType.Stop, (int)TraceEventType.Stop, className + methodName + summaryString);

				summaryString = "discoverySocketList == null";
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": " + summaryString);
				return;
			}

			foreach (Socket discoverySocket in discoverySocketList)
			{
				try
				{
					// Available throws ObjectDisposedException once Dispose has closed the socket,
					// and the run then returns at once.
					dataReady = discoverySocket.Available;
				}
				catch (ObjectDisposedException)
				{
					// NOTE: This happens when the Network Device object is closed prior to discovery thread completion
					return;
				}

				if (dataReady > 0)
				{
					// ReceiveFrom needs an EndPoint of the matching family to fill, and it
					// replaces remoteEP with the sender's address and port.
					IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Any, ((IPEndPoint)discoverySocket.LocalEndPoint).Port);
					EndPoint remoteEP = (EndPoint)localEndPoint;
					Byte[] rawBuffer = new Byte[dataReady];

					// From here on, the returned length, not the buffer size, is what marks the
					// valid data.
					int length = discoverySocket.ReceiveFrom(rawBuffer, ref remoteEP);

					/**********************************************
					 * CHECK: Test for an echo; when sending to IP=0.0.0.0, for example, the local IPs all receive the echo
					 */
					bool echo = false;
					// A datagram counts as an echo only if its sender address equals the local
					// address of some discovery socket and IsEcho recognises the payload for that
					// socket's port.
					foreach (Socket socket in discoverySocketList)
					{
						IPAddress address = ((IPEndPoint)socket.LocalEndPoint).Address;
						// first compare the local address
						if (((IPEndPoint)remoteEP).Address.Equals(address))
						{
							// Now test for echo
							if (IsEcho(((IPEndPoint)socket.LocalEndPoint).Port, rawBuffer, length))
							{
								Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": Echo received, remoteEndPoint.Address: " + ((IPEndPoint)remoteEP).Address.ToString() + ", socket.LocalEndPoint.Address: " + ((IPEndPoint)discoverySocket.LocalEndPoint).Address.ToString());
								echo = true;
								break;
							}
						}
					}
					if (!echo)
					{
						// Passes the socket the datagram arrived on, not the socket that matched
						// during the echo check.
						ProcessDiscoveryResponse((IPEndPoint)discoverySocket.LocalEndPoint, (IPEndPoint)remoteEP, rawBuffer, length);
					}
				}
			}
		}

		stopwatch.Stop();

		// Sockets are closed before the results are compared, so every run binds from scratch.
		closeDiscoverySocketList();
		// Compare the results to the previously discovered responses
		if (!CheckForDiscoveryResponseChange())
		{
			// restore previous results
			DiscoveryResponseList.Clear();
			foreach (DiscoveryResponse discoveryResponse in previousDiscoveryResponseList)
			{
				DiscoveryResponseList.Add(discoveryResponse);
			}
		}

		State = NetworkDeviceDiscoveryStateType.Stopped;

		summaryString = ": " + DateTime.Now.TimeOfDay;
		Debugging.TRACE_EVENT(TraceEventType.Stop, (int)TraceEventType.Stop, className + methodName + summaryString);

		// A cancel requested during the final steps still marks the run as cancelled, and
		// RunWorkerCompletedEventArgs.Cancelled then reports it.
		if (backgroundWorkerDiscovery.CancellationPending)
		{
			summaryString = "Background worker cancelled by user.";
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": " + summaryString);
			e.Cancel = true;
		}
	}
	private void initializeDiscoverySockets()
	{
		string methodName = "::initializeDiscoverySockets";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		try
		{
			// Host addresses are read again on each run, so adapters added or removed between runs
			// are picked up.
			ipAddressListHost.Clear();

			string hostName = Dns.GetHostName();
			ipAddressListHost.AddRange(Dns.GetHostAddresses(hostName));
		}
		catch (Exception ex)
		{
			Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": " + ex.ToString());
			// The list was cleared before the lookup, so a failed lookup leaves it empty and no
			// sockets are created.
			if (ipAddressListHost == null)
			{
				return;
			}
			if (ipAddressListHost.Count <= 0)
			{
				return;
			}
		}

		// Any sockets left from an earlier call are closed before binding again.
		closeDiscoverySocketList();

		foreach (IPAddress address in ipAddressListHost)
		{
			// Only IPv4 addresses are bound, which matches the InterNetwork sockets created below.
			if (!CommonUtilities.IsValidIpVersion4Address(address.ToString()))
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, ": Invalid IP address: " + address.ToString());
				continue;
			}

			foreach (int port in discoveryPortList)
			{
				// check to see if a socket exists with this IP:PORT
				bool create = true;

				// Example: two IPv4 addresses and two ports give four sockets.
				IPEndPoint localEndPoint = new IPEndPoint(address, port);

				// Dispose may have set the list to null from another thread; binding stops here if
				// it has.
				if (discoverySocketList == null)
				{
					return;
				}
				foreach (Socket socket in discoverySocketList)
				{
					if (socket.LocalEndPoint == localEndPoint)
					{
						// an endpoint already exists at this IP:PORT; do not create a new socket
						create = false;
						discoverySocketList.Add(socket);
						break;
					}
				}
				if (create)
				{
					createDiscoverySocket(localEndPoint);
				}
			}
		}
	}
	/// <summary>
	/// Makes up to three bind attempts, one second apart, before escalating. Escalation either
	/// raises PortAccessErrorEvent and skips the port, or shows a Retry/Cancel box, where Retry
	/// resets the count and Cancel skips the port.
	/// </summary>
	private void createDiscoverySocket(IPEndPoint localEndPoint)
	{
		string methodName = "::createDiscoverySocket";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		const int numberOfRetries = 3;
		int retries = numberOfRetries;
		Socket discoverySocket = null;

		// The loop also ends when cancellation is requested, which leaves that port without a
		// socket.
		while (discoverySocket == null && !backgroundWorkerDiscovery.CancellationPending)
		{
			discoverySocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

			// Reads happen only after Available reports data, so blocking mode does not stall the
			// poll loop on an empty socket.
			discoverySocket.Blocking = true;
			discoverySocket.SendTimeout = udpSendTimeOut;
			discoverySocket.ReceiveTimeout = udpReceiveTimeOut;
			// Broadcast has to be enabled before SendDiscoveryCommand overrides can send to a
			// broadcast address.
			discoverySocket.EnableBroadcast = true;

			try
			{
				discoverySocket.Bind(localEndPoint);
			}
			catch (SocketException se)
			{
				--retries;
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": " + se.Message);
				
				// The failed socket is disposed, and a fresh one is created on the next pass.
				discoverySocket.Close();
				discoverySocket.Dispose();
				discoverySocket = null;

				if (retries <= 0)
				{
					retries = numberOfRetries;
					/*****************************************
					 * Notify the listener, or ask the user, that we can't bind to the port:
					 * 
					 * RETRY: Attempt to bind again
					 * CANCEL: Skip this port
					 */
					if (PortAccessErrorEvent != null)
					{
						// The sender is the BackgroundWorker, not this object; the port is skipped
						// once the handler returns.
						PortAccessErrorEvent(backgroundWorkerDiscovery, new DiscoveryPortAccessErrorEventArgs(localEndPoint));
						return;
					}

					string message = "Unable to access port " + localEndPoint.Port.ToString() + ". Please stop any applications that may be using this port.";
					string caption = "Error";
					MessageBoxIcon icon = MessageBoxIcon.Error;
					MessageBoxButtons buttons = MessageBoxButtons.RetryCancel;
					// Shown from the worker thread, so the discovery run waits here until the user
					// answers.
					DialogResult reply = MessageBox.Show(message, caption, buttons, icon);
					
					if (reply == DialogResult.Cancel)
					{
						return;
					}
				}
				Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, ": Waiting for port...");
				// Each failed bind, including one after Retry, reports Waiting_For_Port and pauses
				// one second before the next attempt.
				State = NetworkDeviceDiscoveryStateType.Waiting_For_Port;
				backgroundWorkerDiscovery.ReportProgress(threadProgressCounter, "Waiting For Port");
				Thread.Sleep(BROADCAST_SEND_TIMEOUT);
			}
		}
		if (discoverySocket != null)
		{
			discoverySocketList.Add(discoverySocket);
		}
	}
	/// <summary>
	/// Leaves an empty list rather than null, so later runs can add to it; after Dispose the list
	/// is null and this returns at once.
	/// </summary>
	private void closeDiscoverySocketList()
	{
		string methodName = "::closeDiscoverySocketList";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		if (discoverySocketList == null)
		{
			return;
		}
		foreach (Socket discoverySocket in discoverySocketList)
		{
			discoverySocket.Close();
			discoverySocket.Dispose();
		}
		discoverySocketList.Clear();
	}

	#endregion private methods
}
/// <summary>
/// Carries the local endpoint that could not be bound, so a PortAccessErrorEvent handler can tell
/// which address and port failed.
/// </summary>
public class DiscoveryPortAccessErrorEventArgs : EventArgs
{
	private const string className = "DiscoveryPortAccessErrorEventArgs";

	public IPEndPoint LocalEndpoint { get; protected set; }
	
	public DiscoveryPortAccessErrorEventArgs(IPEndPoint localEndpoint)
	{
		string methodName = "::DiscoveryPortAccessErrorEventArgs";
		Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

		LocalEndpoint = localEndpoint;
	}
}
}
