using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonControls.Components;

namespace CommonControls.UserControls.Map
{
	/// <summary>
	/// The picture of a map, geo-referenced by its MapProperties: CoordinateToPoint and
	/// MouseCoordinates convert between latitude/longitude and pixels of this control, at the
	/// current ZoomFactor. While FixMap is false the left mouse button drags the map inside its
	/// parent.
	/// </summary>
	public class PictureBoxMapImage : PictureBox
	{
		private const string className = "PictureBoxMapImage";

		/// <summary>
		/// Each zoom level above 1 adds a quarter of the image size.
		/// </summary>
		private const double ZOOM_STEP = 0.25;

		private MapProperties mapProperties = new MapProperties();
		private Image mapImage;
		private int zoomLevel = MapProperties.DEFAULT_ZOOM_LEVEL;
		private Point dragStart;
		private bool dragging;

		public PictureBoxMapImage()
		{
			string methodName = "::PictureBoxMapImage";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd, className + methodName);

			Name = "pictureBoxMapImage";
			BackColor = Color.White;
			SizeMode = PictureBoxSizeMode.StretchImage;
		}

		/// <summary>
		/// True pins the map; false lets the user drag it.
		/// </summary>
		public bool FixMap { get; set; }

		/// <summary>
		/// The last mouse position over the map, in pixels of this control.
		/// </summary>
		public Point MouseLocation { get; private set; }

		/// <summary>
		/// The place under the last mouse position.
		/// </summary>
		public SpatialCoordinatesDataType MouseCoordinates
		{
			get { return PointToCoordinate(MouseLocation); }
		}

		/// <summary>
		/// 1 shows the image at its size; the control is sized to the image times ZoomFactor.
		/// </summary>
		public int ZoomLevel
		{
			get { return zoomLevel; }
			set
			{
				zoomLevel = Math.Max(1, value);
				updateSize();
				Invalidate();
			}
		}

		public double ZoomFactor
		{
			get { return 1.0 + (zoomLevel - 1) * ZOOM_STEP; }
		}

		/// <summary>
		/// Shows the map the properties describe: its image (when ShowMapImage is set and the file
		/// exists), its geo-reference and its zoom level. Null shows an empty map.
		/// </summary>
		public void InitializeProperties(MapProperties value)
		{
			string methodName = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventIdMethodStartEnd, className + methodName);

			mapProperties = new MapProperties();
			mapProperties.InitializeProperties(value);

			Image = null;
			if (mapImage != null)
			{
				mapImage.Dispose();
				mapImage = null;
			}
			if (mapProperties.ShowMapImage && !string.IsNullOrEmpty(mapProperties.ImagePath) && File.Exists(mapProperties.ImagePath))
			{
				try
				{
					mapImage = Image.FromFile(mapProperties.ImagePath);
					Image = mapImage;
				}
				catch (Exception ex)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceEventIdWarning, className + methodName + ": " + mapProperties.ImagePath + ": " + ex.Message);
				}
			}
			ZoomLevel = mapProperties.ZoomLevel;
		}

		/// <summary>
		/// The pixel of this control that shows the place.
		/// </summary>
		public Point CoordinateToPoint(double latitude, double longitude)
		{
			SpatialCoordinatesDataType topLeft = mapProperties.TopLeftCornerLocation;
			double x = (longitude - topLeft.Longitude) / mapProperties.LongitudeDegreesPerPixel * ZoomFactor;
			double y = (latitude - topLeft.Latitude) / mapProperties.LatitudeDegreesPerPixel * ZoomFactor;
			return new Point((int)Math.Round(x), (int)Math.Round(y));
		}

		/// <summary>
		/// The place a pixel of this control shows.
		/// </summary>
		public SpatialCoordinatesDataType PointToCoordinate(Point point)
		{
			SpatialCoordinatesDataType topLeft = mapProperties.TopLeftCornerLocation;
			double latitude = topLeft.Latitude + point.Y / ZoomFactor * mapProperties.LatitudeDegreesPerPixel;
			double longitude = topLeft.Longitude + point.X / ZoomFactor * mapProperties.LongitudeDegreesPerPixel;
			return new SpatialCoordinatesDataType(latitude, longitude);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			MouseLocation = e.Location;
			if (e.Button == MouseButtons.Left && !FixMap)
			{
				dragging = true;
				dragStart = e.Location;
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			MouseLocation = e.Location;
			if (dragging)
			{
				Location = new Point(Location.X + e.X - dragStart.X, Location.Y + e.Y - dragStart.Y);
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			dragging = false;
			base.OnMouseUp(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && mapImage != null)
			{
				mapImage.Dispose();
				mapImage = null;
			}
			base.Dispose(disposing);
		}

		private void updateSize()
		{
			if (mapImage != null)
			{
				Size = new Size((int)(mapImage.Width * ZoomFactor), (int)(mapImage.Height * ZoomFactor));
			}
		}
	}
}
