/*
 * Tests the device tool strip, menu strip, factor tool strip and status panel on shown forms, each
 * tied to a device that connects to a loopback TCP listener. Enabling follows the device's
 * connection state, including a close made on another thread, which only reaches the window once
 * the UI thread pumps messages. GainToolStrip keeps its value in a field and sends each change as
 * an ASCII line, which the tests read from the accepted peer. Press raises the protected
 * mouse-down and mouse-up handlers by reflection to stand in for a click.
 */
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonControls.Components.ToolStripControlHosts;
using CommonControls.MenuStrips;
using CommonControls.ToolStrips;
using CommonControls.UserControls;
using CommonLibrary.Devices;
using Tests.Ports;
using Tests.Support;
using Xunit;

namespace Tests.Controls
{
	/// <summary>
	/// The device tool strips, menu strip and status panel, each on a form with a device connected
	/// to a loopback listener.
	/// </summary>
	[Collection(PortsCollection.Name)]
	public class DeviceControlsTests
	{
		/// <summary>
		/// A gain strip a caller would write: the value lives in the strip and each change is sent
		/// to the device as "GAIN n".
		/// </summary>
		class GainToolStrip : DeviceToolStripFactor
		{
			/// <summary>
			/// The starting value 50 is what the strip sends as soon as the device connects.
			/// </summary>
			public double Gain = 50;

			protected override double GetValue()
			{
				return Gain;
			}

			protected override void SetValue(double value)
			{
				Gain = value;
				// The value is formatted with the default ToString, so 51 is sent as "GAIN 51"
				// followed by a newline that ReadLine splits on.
				byte[] command = Encoding.ASCII.GetBytes("GAIN " + value + "\n");
				((NetworkStreamInterfaceDevice)Device).Send(command, command.Length);
			}

			/// <summary>
			/// Left empty: nothing is queued, because SetValue sends each value at once.
			/// </summary>
			protected override void ClearCommandQueue()
			{
			}
		}

		static void Press(ToolStripItem button)
		{
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0);
			// OnMouseDown and OnMouseUp are protected, so they are invoked by reflection with a
			// left click at (2, 2).
			typeof(ToolStripItem).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { e });
			typeof(ToolStripItem).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { e });
		}

		#region End-to-end use

		[Fact]
		public void DeviceToolStripEnablesItsItemsOnlyWhileTheDeviceIsConnected()
		{
			Window.WithDevice((listener, device) =>
			{
				DeviceToolStrip toolStrip = new DeviceToolStrip();
				ToolStripButton send = new ToolStripButton("Send");
				toolStrip.Items.Add(send);
				toolStrip.Device = device;
				using (Window.Show(new Size(300, 60), toolStrip))
				{
					// The device is not connected yet, so the added button starts disabled.
					Assert.False(send.Enabled);

					device.Connect();
					Assert.True(send.Enabled);

					device.Close("done");
					Assert.False(send.Enabled);
					// The strip's first item keeps its Enabled state after the close, while the
					// added button is disabled again.
					Assert.True(toolStrip.Items[0].Enabled);
				}
			});
		}

		[Fact]
		public void DeviceMenuStripEnablesItsItemsOnlyWhileTheDeviceIsConnected()
		{
			Window.WithDevice((listener, device) =>
			{
				DeviceMenuStrip menuStrip = new DeviceMenuStrip();
				ToolStripMenuItem commands = new ToolStripMenuItem("Commands");
				menuStrip.Items.Add(commands);
				using (Window.Show(new Size(300, 60), menuStrip))
				{
					// Here the device is assigned after the window is shown, unlike the tool strip
					// test, so both orders are covered.
					menuStrip.Device = device;
					Assert.False(commands.Enabled);

					device.Connect();
					Assert.True(commands.Enabled);

					device.Close("done");
					Assert.False(commands.Enabled);
				}
			});
		}

		[Fact]
		public void FactorButtonsAndTrackBarChangeTheDeviceValue()
		{
			Window.WithDevice((listener, device) =>
			{
				GainToolStrip gain = new GainToolStrip();
				using (Window.Show(new Size(500, 60), gain))
				{
					gain.Device = device;
					device.Connect();
					using (TcpClient peer = Loopback.Accept(listener))
					{
						StreamReader commands = new StreamReader(peer.GetStream(), Encoding.ASCII);
						// Connecting makes the strip send its current value once before any button
						// is pressed.
						Assert.Equal("GAIN 50", commands.ReadLine());

						// Each button press steps the value by 1: 50 becomes 51.
						Press(gain.Items["toolStripButtonIncrement"]);
						Assert.Equal("GAIN 51", commands.ReadLine());

						Press(gain.Items["toolStripButtonDecrement"]);
						Press(gain.Items["toolStripButtonDecrement"]);
						// Two decrements send 50 and then 49, one line for each change.
						Assert.Equal("GAIN 50", commands.ReadLine());
						Assert.Equal("GAIN 49", commands.ReadLine());

						((ToolStripControlHostAsynchronousTrackBar)gain.Items["toolStripControlHostAsynchronousTrackBar"]).Value = 80;
						Assert.Equal("GAIN 80", commands.ReadLine());
						// Setting the track bar also goes through SetValue, so the field holds 80
						// after it is sent.
						Assert.Equal(80, gain.Gain);
					}
				}
			});
		}

		[Fact]
		public void StatusPanelShowsTheConnectionAndItsButtonConnectsAndDisconnects()
		{
			Window.WithDevice((listener, device) =>
			{
				DeviceUserControlStatus status = new DeviceUserControlStatus();
				status.Dock = DockStyle.Fill;
				status.Device = device;
				using (Window.Show(new Size(480, 220), status))
				{
					Button connect = (Button)status.Controls.Find("ButtonConnect", true)[0];
					Assert.Equal(ConnectionStateType.Not_Connected, status.ConnectionState);
					Assert.Equal("127.0.0.1", status.IpAddress);
					// The panel shows the device's address and the listener's port before any
					// connection is made.
					Assert.Equal(Loopback.PortOf(listener).ToString(), status.Port);
					Assert.Equal("Connect", connect.Text);

					// PerformClick connects synchronously, so the state is already Connected when
					// the next line checks it.
					connect.PerformClick();
					Assert.Equal(ConnectionStateType.Connected, device.ConnectionState);
					Assert.Equal(ConnectionStateType.Connected, status.ConnectionState);
					Assert.Equal("Disconnect", connect.Text);

					connect.PerformClick();
					Assert.True(device.NotConnected);
					Assert.Equal(ConnectionStateType.Not_Connected, status.ConnectionState);
					Assert.Equal("Connect", connect.Text);
				}
			});
		}

		#endregion

		#region Underlying rules

		[Fact]
		public void ToolStripAndStatusPanelFollowACloseOnAnotherThread()
		{
			Window.WithDevice((listener, device) =>
			{
				DeviceToolStrip toolStrip = new DeviceToolStrip();
				ToolStripButton send = new ToolStripButton("Send");
				toolStrip.Items.Add(send);
				toolStrip.Device = device;
				DeviceUserControlStatus status = new DeviceUserControlStatus();
				status.Dock = DockStyle.Fill;
				status.Device = device;
				using (Window.Show(new Size(480, 250), status, toolStrip))
				{
					device.Connect();
					Assert.Equal(ConnectionStateType.Connected, status.ConnectionState);

					// Waiting on the task makes sure the close has finished on the worker thread
					// before the window is checked.
					Task.Run(() => device.Close("elsewhere")).Wait();
					// The button is still enabled right after the close, because the change is
					// marshalled to the UI thread and only applied once messages are pumped.
					Assert.True(send.Enabled);
					Assert.True(UiThread.PumpUntil(() => !send.Enabled && status.ConnectionState == ConnectionStateType.Not_Connected, 3000), "the close did not reach the window");
				}
			});
		}

		[Fact]
		public void StatusPanelLeavesAFailedConnectMarkedAsAnError()
		{
			Window.WithDevice((listener, device) =>
			{
				// With the listener stopped, the connect attempt is refused.
				listener.Stop();
				DeviceUserControlStatus status = new DeviceUserControlStatus();
				status.Dock = DockStyle.Fill;
				status.Device = device;
				using (Window.Show(new Size(480, 220), status))
				{
					Button connect = (Button)status.Controls.Find("ButtonConnect", true)[0];
					DataGridView grid = (DataGridView)status.Controls.Find("DataGridViewMain", true)[0];
					connect.PerformClick();

					Assert.Equal(ConnectionStateType.Cannot_Connect, device.ConnectionState);
					// The device reports Cannot_Connect, but the panel is left showing Connecting
					// with the state cell in its error colour and the button back to "Connect".
					Assert.Equal(ConnectionStateType.Connecting, status.ConnectionState);
					Assert.Equal(status.ErrorColor, grid.Rows[0].Cells[1].Style.BackColor);
					Assert.Equal("Connect", connect.Text);
				}
			});
		}

		[Fact]
		public void FactorBringsAValueOutsideItsRangeBackToTheLimit()
		{
			Window.WithDevice((listener, device) =>
			{
				GainToolStrip gain = new GainToolStrip();
				// 150 is above the range, so on connect the strip sends the upper limit 100
				// instead.
				gain.Gain = 150;
				using (Window.Show(new Size(500, 60), gain))
				{
					gain.Device = device;
					device.Connect();
					using (TcpClient peer = Loopback.Accept(listener))
					{
						StreamReader commands = new StreamReader(peer.GetStream(), Encoding.ASCII);
						Assert.Equal("GAIN 100", commands.ReadLine());
						// At the top limit the increment button is disabled and decrement stays
						// enabled.
						Assert.False(gain.Items["toolStripButtonIncrement"].Enabled);
						Assert.True(gain.Items["toolStripButtonDecrement"].Enabled);
					}
				}
			});
		}

		#endregion
	}
}
