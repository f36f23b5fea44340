/*
 * Tests the device list manager control over Fleet, a device manager that keeps its saved list as
 * names in memory and can discover devices through a loopback UDP responder. Loading and saving go
 * through Fleet's overrides. Disposing the control leaves the manager's devices undisposed. A
 * search lists the responder's answer, Add turns it into a device, and the Up, Down and Remove
 * buttons reorder and remove devices in the manager and the list box together. The discovery wait
 * time is a process-wide setting, so it is shortened for the search test and restored in a finally
 * block.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonControls.UserControls.DeviceManagers;
using CommonLibrary;
using CommonLibrary.Devices;
using Tests.Devices;
using Tests.Ports;
using Tests.Support;
using Xunit;

namespace Tests.Controls
{
	/// <summary>
	/// The device list manager over a device manager that discovers by asking a loopback responder.
	/// </summary>
	[Collection(PortsCollection.Name)]
	public class DeviceListManagerTests
	{
		/// <summary>
		/// The smallest device manager that searches: it names its discovery and keeps its list
		/// as names in memory.
		/// </summary>
		class Fleet : DeviceManager
		{
			/// <summary>
			/// The list starts with one saved name, so loading yields exactly one device.
			/// </summary>
			public readonly List<string> Stored = new List<string> { "pump-7" };

			public Fleet(INetworkDeviceDiscovery discovery)
			{
				Discovery = discovery;
			}

			public override void LoadDeviceList()
			{
				// Each stored name becomes a loopback network device added through the manager.
				Stored.ForEach(name => AddDevice(new NetworkStreamInterfaceDevice { DeviceName = name, RemoteIpAddress = "127.0.0.1" }));
			}

			public override void SaveDeviceList()
			{
				// Saving replaces the whole stored list with the manager's device names in their
				// current order.
				Stored.Clear();
				Stored.AddRange(DeviceList.Select(device => device.DeviceName));
			}
		}

		static T Find<T>(Control parent, string name) where T : Control
		{
			// Searches nested controls too and throws IndexOutOfRangeException when no control has
			// the name.
			return (T)parent.Controls.Find(name, true)[0];
		}

		static string[] Rows(ListBox listBox)
		{
			string[] rows = new string[listBox.Items.Count];
			// The items must be strings, otherwise storing them into the string array throws
			// ArrayTypeMismatchException.
			listBox.Items.CopyTo(rows, 0);
			return rows;
		}

		/// <summary>
		/// Answers one "WHO?" with the given "name,mac,port".
		/// </summary>
		static Task Respond(UdpClient responder, string answer)
		{
			return Task.Run(() =>
			{
				IPEndPoint from = null;
				// Any datagram is answered, whatever its content; the reply goes back to the
				// sender's endpoint.
				responder.Receive(ref from);
				byte[] reply = Encoding.ASCII.GetBytes(answer);
				responder.Send(reply, reply.Length, from);
			});
		}

		[Fact]
		public void LoadsAndSavesTheListThroughTheDerivedManager()
		{
			UiThread.Run(() =>
			{
				// No discovery is given because loading and saving never search.
				using (Fleet fleet = new Fleet(null))
				using (DeviceListManagerUserControl manager = new DeviceListManagerUserControl())
				{
					manager.DeviceManager = fleet;
					manager.LoadDeviceList();
					Assert.Equal("pump-7", Assert.Single(fleet.DeviceList).DeviceName);
					fleet.AddDevice(new NetworkStreamInterfaceDevice { DeviceName = "valve-2", RemoteIpAddress = "127.0.0.1" });
					manager.SaveDeviceList();
					Assert.Equal(new[] { "pump-7", "valve-2" }, fleet.Stored);
				}
			});
		}

		[Fact]
		public void ClosingTheListLeavesTheDevicesOfTheManagerUsable()
		{
			UiThread.Run(() =>
			{
				using (Fleet fleet = new Fleet(null))
				{
					using (DeviceListManagerUserControl manager = new DeviceListManagerUserControl())
					{
						manager.DeviceManager = fleet;
						manager.LoadDeviceList();
					}
					// The control was disposed at the end of the inner using, but the device it
					// listed is not.
					Assert.False(((NetworkStreamInterfaceDevice)Assert.Single(fleet.DeviceList)).Disposed);
				}
			});
		}

		[Fact]
		public void ListsDiscoveredDevicesAndAddsRemovesAndReordersDevices()
		{
			int savedWait = DataManager.Instance.SettingDefaultDiscoveryResponseWaitTime;
			// Shortening the wait to 500 ms makes the search end soon after the single answer
			// arrives.
			DataManager.Instance.SettingDefaultDiscoveryResponseWaitTime = 500;
			try
			{
				using (UdpClient responder = Loopback.Udp())
				{
					// The responder starts listening before the UI runs, so it is ready when the
					// search sends its query.
					Task answered = Respond(responder, "pump-7,00:11:22:33:44:55,5025");
					UiThread.Run(() =>
					{
						DeviceTests.WhoDiscovery discovery = new DeviceTests.WhoDiscovery();
						discovery.ResponderPort = Loopback.PortOf(responder);
						using (Fleet fleet = new Fleet(discovery))
						{
							DeviceListManagerUserControl manager = new DeviceListManagerUserControl();
							manager.Dock = DockStyle.Fill;
							using (Window.Show(new Size(700, 270), manager))
							{
								manager.DeviceManager = fleet;
								Button search = Find<Button>(manager, "buttonSearchForDevices");
								ListBox responses = Find<ListBox>(manager, "listBoxDiscoveryResponses");
								ListBox devices = Find<ListBox>(manager, "listBoxDeviceList");

								search.PerformClick();
								Assert.Equal("Cancel", search.Text);
								// Pumping lets the search finish; the button goes back to "Search"
								// once the wait time has passed.
								Assert.True(UiThread.PumpUntil(() => responses.Items.Count > 0 && search.Text == "Search", 5000), "no discovery response listed");
								Assert.Equal(new[] { "pump-7" }, Rows(responses));

								Button add = Find<Button>(manager, "buttonAdd");
								add.PerformClick();
								INetworkDevice added = (INetworkDevice)fleet.DeviceList[0];
								Assert.Equal("127.0.0.1", added.RemoteIpAddress);
								Assert.Equal(5025, added.RemotePort);
								Assert.False(add.Enabled, "the same response could be added twice");
								// Adding a device straight to the manager also shows up in the
								// list box, so the list follows the manager.
								fleet.AddDevice(new NetworkStreamInterfaceDevice { DeviceName = "valve-2", RemoteIpAddress = "127.0.0.1" });
								Assert.Equal(new[] { "pump-7", "valve-2" }, Rows(devices));

								devices.SelectedIndex = 1;
								// Up moves the selected device from index 1 to 0 in the manager
								// and the list box, and the selection moves with it.
								Find<Button>(manager, "buttonUp").PerformClick();
								Assert.Equal("valve-2", fleet.DeviceList[0].DeviceName);
								Assert.Equal(new[] { "valve-2", "pump-7" }, Rows(devices));
								Assert.Equal(0, devices.SelectedIndex);

								Find<Button>(manager, "buttonDown").PerformClick();
								Assert.Equal(new[] { "pump-7", "valve-2" }, Rows(devices));
								Assert.Equal(1, devices.SelectedIndex);

								// Remove takes out the selected entry, which is valve-2 at index
								// 1, leaving only pump-7.
								Find<Button>(manager, "buttonRemove").PerformClick();
								Assert.Equal(new[] { "pump-7" }, Rows(devices));
								Assert.Equal(1, fleet.DeviceCount);
							}
						}
					});
					// This wait runs after the UI has closed, to check that the search really
					// queried the responder.
					Assert.True(answered.Wait(1000), "the responder was not asked");
				}
			}
			finally
			{
				DataManager.Instance.SettingDefaultDiscoveryResponseWaitTime = savedWait;
			}
		}
	}
}
