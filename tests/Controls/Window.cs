using System;
using System.Drawing;
using System.Net.Sockets;
using System.Windows.Forms;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using Tests.Ports;
using Tests.Support;

namespace Tests.Controls
{
	/// <summary>
	/// A shown form for the control tests (call on the UI thread), and a network device aimed at
	/// a loopback listener.
	/// </summary>
	static class Window
	{
		public static Form Show(Size clientSize, params Control[] controls)
		{
			Form form = new Form();
			form.ClientSize = clientSize;
			foreach (Control control in controls)
			{
				form.Controls.Add(control);
			}
			form.Show();
			UiThread.PumpUntil(() => false, 100);
			return form;
		}

		/// <summary>
		/// Runs the body on the UI thread with a listener on 127.0.0.1 and a device aimed at it.
		/// </summary>
		public static void WithDevice(Action<TcpListener, NetworkStreamInterfaceDevice> body)
		{
			TcpListener listener = Loopback.Listen();
			try
			{
				UiThread.Run(() =>
				{
					using (NetworkStreamInterfaceDevice device = DeviceFor(listener))
					{
						body(listener, device);
					}
				});
			}
			finally
			{
				listener.Stop();
			}
		}

		static NetworkStreamInterfaceDevice DeviceFor(TcpListener listener)
		{
			NetworkStreamInterfaceDevice device = new NetworkStreamInterfaceDevice();
			device.NetworkProtocol = NetworkProtocolType.TCP;
			device.RemoteIpAddress = Loopback.Address;
			device.RemotePort = Loopback.PortOf(listener);
			return device;
		}
	}
}
