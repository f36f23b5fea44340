/*
 * Tests the map device navigator on the saved map "yard", a 400 by 300 pixel image at 0.00001
 * degrees per pixel. With that scale, mast at 39.999 N 104.999 W falls at pixel (100, 100) and
 * gate at 39.998 N 104.997 W at (300, 200). WithNavigator writes the map list into the shared
 * settings, shows a navigator over a Fleet holding the devices, passes the map picture box to the
 * test, and reloads the settings afterwards. The mouse helpers raise the protected Control
 * handlers by reflection. The tests cover selection by click, the yellow frame around the selected
 * device, grab and select modes, reloading when the saved list changes, and the XML and legacy
 * text forms of a map.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using CommonControls.Components.ToolStripControlHosts;
using CommonControls.Components;
using CommonControls.UserControls.Map;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using Tests.Ports;
using Tests.Support;
using Xunit;
using Settings = CommonControls.Properties.Settings;

namespace Tests.Controls
{
	/// <summary>
	/// The map device navigator: a geo-referenced map from the saved map list with the location
	/// devices of a device manager on it.
	/// </summary>
	[Collection(PortsCollection.Name)]
	public class MapNavigatorTests
	{
		/// <summary>
		/// A network device that knows where it stands.
		/// </summary>
		class LocationDevice : NetworkStreamInterfaceDevice, ILocationDevice
		{
			/// <summary>
			/// The address is the loopback one, so the device never needs a real host.
			/// </summary>
			public LocationDevice(string name, double latitude, double longitude)
			{
				DeviceName = name;
				RemoteIpAddress = Tests.Ports.Loopback.Address;
				Latitude = latitude;
				Longitude = longitude;
			}

			public double Latitude { get; set; }
			public double Longitude { get; set; }
			public double Heading { get; set; }
		}

		class Fleet : DeviceManager
		{
			/// <summary>
			/// Load and save do nothing; devices are added straight to the manager.
			/// </summary>
			public override void LoadDeviceList()
			{
			}

			public override void SaveDeviceList()
			{
			}
		}

		/// <summary>
		/// 400 x 300 pixels from 40.000 N 105.000 W (top left) to 39.997 N 104.996 W: 0.00001
		/// degrees a pixel both ways.
		/// </summary>
		static MapProperties Yard()
		{
			// Two anchors tie pixels to coordinates: latitude drops 0.003 over 300 pixels and
			// longitude rises 0.004 over 400 pixels, which is 0.00001 degrees a pixel on each
			// axis.
			MapProperties map = new MapProperties();
			map.Name = "yard";
			map.AddMapAnchorPoint(new MapAnchorType(new Point(0, 0), new PointD(40.0, -105.0)));
			map.AddMapAnchorPoint(new MapAnchorType(new Point(400, 300), new PointD(39.997, -104.996)));
			return map;
		}

		static void Mouse(string handler, Control control, Point point)
		{
			// Handlers such as OnMouseDown are protected, so they are found by name and invoked
			// with a left-button event at the given point.
			typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0) });
		}

		static void Drag(Control control, Point from, Size by)
		{
			Mouse("OnMouseDown", control, from);
			// The drag is one move straight to the end point, then the release there.
			Mouse("OnMouseMove", control, from + by);
			Mouse("OnMouseUp", control, from + by);
		}

		static void Click(Control control)
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
		}

		static void SaveMaps(params MapProperties[] maps)
		{
			StringCollection list = new StringCollection();
			foreach (MapProperties map in maps)
			{
				// Each map is stored as its string form in the settings list that the navigator
				// reads.
				list.Add(map.Stringify());
			}
			Settings.Default.SettingMapProperties = list;
			Settings.Default.SettingMapIndex = 0;
			Settings.Default.SettingMapZoom = 1;
			// These settings are shared by the whole process, so callers must restore them;
			// WithNavigator does so by reloading.
			Settings.Default.SettingMapLocation = new Point(int.MinValue, int.MinValue);
		}

		/// <summary>
		/// Runs the body on the UI thread with a shown navigator over the devices, showing the
		/// saved map "yard"; the settings are read back afterwards.
		/// </summary>
		static void WithNavigator(LocationDevice[] devices, Action<UserControlMapDeviceNavigator, Fleet, Control> body)
		{
			UiThread.Run(() =>
			{
				try
				{
					// The maps are saved before the navigator is created, so LoadOptionSettings
					// finds "yard".
					SaveMaps(Yard());
					using (Fleet fleet = new Fleet())
					{
						foreach (LocationDevice device in devices)
						{
							fleet.AddDevice(device);
						}
						UserControlMapDeviceNavigator navigator = new UserControlMapDeviceNavigator();
						navigator.Dock = DockStyle.Fill;
						using (Window.Show(new Size(640, 480), navigator))
						{
							// The manager is set after the window is shown, and only then are the
							// settings loaded.
							navigator.DeviceManager = fleet;
							navigator.LoadOptionSettings();
							body(navigator, fleet, navigator.Controls.Find("pictureBoxMapImage", true)[0]);
						}
					}
				}
				finally
				{
					// Reload discards the in-memory changes and brings back the persisted settings
					// for later tests.
					Settings.Default.Reload();
				}
			});
		}

		static ToolStripItem Item(UserControlMapDeviceNavigator navigator, string name)
		{
			// Throws if the tool strip or the named item is missing.
			return ((ToolStrip)navigator.Controls.Find("ToolStripMap", true)[0]).Items[name];
		}

		[Fact]
		public void NavigatorDrawsTheDevicesOfTheMapAndSelectsOneOnClick()
		{
			LocationDevice[] devices = { new LocationDevice("mast", 39.999, -104.999), new LocationDevice("gate", 39.998, -104.997) };
			WithNavigator(devices, (navigator, fleet, map) =>
			{
				Assert.Equal(0, navigator.MapIndex);

				// (302, 197) is a few pixels from gate at (300, 200), so gate, at index 1, is
				// selected.
				Mouse("OnMouseDown", map, new Point(302, 197));
				Assert.Equal(1, fleet.SelectedDeviceIndex);
				// Clicking empty map at (200, 50) leaves the selection unchanged.
				Mouse("OnMouseDown", map, new Point(200, 50));
				Assert.Equal(1, fleet.SelectedDeviceIndex);

				// the selected device (at 300, 200) is framed, the other (at 100, 100) is not
				using (Bitmap drawn = new Bitmap(map.Width, map.Height))
				{
					map.DrawToBitmap(drawn, new Rectangle(Point.Empty, map.Size));
					// The point 24 pixels left of and 18 above gate's pixel is yellow; the same
					// offset from mast at (100, 100) is not.
					Assert.Equal(Color.Yellow.ToArgb(), drawn.GetPixel(276, 182).ToArgb());
					Assert.NotEqual(Color.Yellow.ToArgb(), drawn.GetPixel(76, 82).ToArgb());
				}
			});
		}

		[Fact]
		public void ClickSelectsAndFramesTheDeviceBehindOneThatIsNoLocationDevice()
		{
			WithNavigator(new[] { new LocationDevice("gate", 39.998, -104.997) }, (navigator, fleet, map) =>
			{
				fleet.AddDevice(new NetworkStreamInterfaceDevice { DeviceName = "pump-7", RemoteIpAddress = Tests.Ports.Loopback.Address });
				// Moving the non-location device to index 0 puts gate at index 1 behind it, so
				// selection must skip devices without a location.
				fleet.MoveDevice(1, 0);

				Mouse("OnMouseDown", map, new Point(302, 197));
				Assert.Equal("gate", fleet.SelectedDevice.DeviceName);
				using (Bitmap drawn = new Bitmap(map.Width, map.Height))
				{
					map.DrawToBitmap(drawn, new Rectangle(Point.Empty, map.Size));
					Assert.Equal(Color.Yellow.ToArgb(), drawn.GetPixel(276, 182).ToArgb());
				}
			});
		}

		#region Underlying rules

		[Fact]
		public void OnlyGrabModeDragsTheMapAndOnlySelectModeSelects()
		{
			WithNavigator(new[] { new LocationDevice("gate", 39.998, -104.997) }, (navigator, fleet, map) =>
			{
				ToolStripControlHostCheckBox grab = (ToolStripControlHostCheckBox)Item(navigator, "toolStripControlHostCheckBoxGrab");
				ToolStripControlHostCheckBox select = (ToolStripControlHostCheckBox)Item(navigator, "toolStripControlHostCheckBoxSelect");
				Point start = map.Location;

				Click(grab.CheckBoxControl);
				Assert.True(grab.Checked);
				Assert.False(select.Checked);
				// In grab mode, dragging by (30, 20) moves the picture box by the same amount and
				// selects nothing.
				Drag(map, new Point(300, 200), new Size(30, 20));
				Assert.Equal(start + new Size(30, 20), map.Location);
				Assert.Equal(-1, fleet.SelectedDeviceIndex);

				Click(select.CheckBoxControl);
				Assert.False(grab.Checked);
				// In select mode the same drag leaves the picture box where the first drag put it,
				// and the press selects gate.
				Drag(map, new Point(300, 200), new Size(30, 20));
				Assert.Equal(start + new Size(30, 20), map.Location);
				Assert.Equal(0, fleet.SelectedDeviceIndex);
			});
		}

		[Fact]
		public void SelectModeCanBeChosenAfterReadOnlyIsSwitchedOff()
		{
			WithNavigator(new[] { new LocationDevice("gate", 39.998, -104.997) }, (navigator, fleet, map) =>
			{
				ToolStripControlHostCheckBox grab = (ToolStripControlHostCheckBox)Item(navigator, "toolStripControlHostCheckBoxGrab");
				ToolStripControlHostCheckBox select = (ToolStripControlHostCheckBox)Item(navigator, "toolStripControlHostCheckBoxSelect");
				// Turning ReadOnly off first checks that select mode can still be chosen
				// afterwards.
				navigator.ReadOnly = false;

				Click(select.CheckBoxControl);
				Assert.False(grab.Checked);
				Mouse("OnMouseDown", map, new Point(302, 197));
				Assert.Equal(0, fleet.SelectedDeviceIndex);
			});
		}

		[Fact]
		public void NavigatorReloadsItsMapsWhenTheSavedListChanges()
		{
			WithNavigator(new LocationDevice[0], (navigator, fleet, map) =>
			{
				ToolStripControlHostComboBoxFileListMap maps = (ToolStripControlHostComboBoxFileListMap)Item(navigator, "toolStripControlHostComboBoxFileListMap");
				Assert.Equal(new object[] { "yard" }, maps.Items.Cast<object>());

				MapProperties dock = Yard();
				dock.Name = "dock";
				// Saving a new list while the navigator is shown makes its map combo box reload to
				// both names.
				SaveMaps(Yard(), dock);
				Assert.Equal(new object[] { "yard", "dock" }, maps.Items.Cast<object>());
				Assert.Equal(dock, maps.MapList[1]);
			});
		}

		[Fact]
		public void MapAnchorsSurviveXmlAndTheLegacyTextList()
		{
			MapProperties yard = Yard();

			StringWriter text = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(text))
			{
				// The wrapper element stands in for the element that XmlSerializer would write
				// around WriteXml.
				writer.WriteStartElement("MapProperties");
				yard.WriteXml(writer);
				writer.WriteEndElement();
			}
			MapProperties fromXml = new MapProperties();
			using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
			{
				fromXml.ReadXml(reader);
			}
			Assert.Equal(yard, fromXml);

#pragma warning disable 618
			MapProperties fromList = new MapProperties();
			// Reading the legacy list from index 0 must return 11 for this map.
			Assert.Equal(11, fromList.InitializeProperties(yard.ToStringCollection(), 0));
#pragma warning restore 618
			Assert.Equal(yard, fromList);
			// The corner location and the degrees per pixel are also checked directly on the map
			// read from the list.
			Assert.Equal(yard.TopLeftCornerLocation, fromList.TopLeftCornerLocation);
			Assert.Equal(yard.LatitudeDegreesPerPixel, fromList.LatitudeDegreesPerPixel);
		}

		#endregion
	}
}
