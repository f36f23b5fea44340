/*
 * Tests the thumbnail layout engines on a flow panel holding two device thumbnails, and the typed
 * value and state colouring of the inheritable grid. The layout checks compare each position with
 * margins, padding and the scroll bar width, not with fixed pixels. The grid checks show that a
 * logical cell index maps to a position other than the raw row and column.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using CommonControls.Components;
using CommonControls.UserControls;
using Tests.Support;
using Xunit;

namespace Tests.Controls
{
	/// <summary>
	/// The thumbnail layout engines and the typed status grid.
	/// </summary>
	public class LayoutAndGridTests
	{
		/// <summary>
		/// A thumbnail list as a caller would declare it.
		/// </summary>
		class ThumbnailPanel : FlowLayoutPanel
		{
			/// <summary>
			/// The engine is created once for each panel and returned on every request, so layouts
			/// always use the same instance.
			/// </summary>
			readonly LayoutEngine layoutEngine = new LayoutEngineFlowLayoutThumbnailPanel();

			public override LayoutEngine LayoutEngine
			{
				get { return layoutEngine; }
			}
		}

		[Fact]
		public void ThumbnailEnginesStackTheThumbnailsAndPlaceTheirParts()
		{
			UiThread.Run(() =>
			{
				Panel parent = new Panel();
				parent.Dock = DockStyle.Fill;
				ThumbnailPanel list = new ThumbnailPanel();
				parent.Controls.Add(list);
				DeviceThumbnail pump = new DeviceThumbnail { Text = "pump-7", AutoSize = true };
				DeviceThumbnail valve = new DeviceThumbnail { Text = "valve-2", AutoSize = true };
				list.Controls.Add(pump);
				list.Controls.Add(valve);
				using (Window.Show(new Size(300, 400), parent))
				{
					// Layout is forced so the positions are final before they are read.
					list.PerformLayout();

					// the list: the thumbnails stacked from the top, shifted right by half a scroll
					// bar while they fit, the list as high as its parent
					Assert.Equal(pump.Margin.Left + SystemInformation.VerticalScrollBarWidth / 2, pump.Left);
					Assert.Equal(list.Padding.Top + pump.Margin.Top, pump.Top);
					// Each thumbnail starts below the previous one's bottom margin plus its own
					// top margin.
					Assert.Equal(pump.Bottom + pump.Margin.Bottom + valve.Margin.Top, valve.Top);
					Assert.Equal(parent.ClientSize.Height - list.Padding.Vertical, list.Height);

					// each thumbnail: as wide as the list, its caption centred under the picture
					foreach (DeviceThumbnail thumbnail in new[] { pump, valve })
					{
						Control picture = thumbnail.Controls.Find("pictureBoxMain", true)[0];
						Control caption = thumbnail.Controls.Find("labelMain", true)[0];
						// Width follows the list's client width, while the height stays at
						// DEFAULT_SIZE.Height.
						Assert.Equal(new Size(list.ClientSize.Width, DeviceThumbnail.DEFAULT_SIZE.Height), thumbnail.Size);
						Assert.Equal(thumbnail.ClientSize, caption.Parent.Size);
						// The caption is centred one pixel left; for example, a parent 200 wide
						// with a caption 80 wide gives (200 - 80) / 2 - 1 = 59.
						Assert.Equal((caption.Parent.Width - caption.Width) / 2 - 1, caption.Left);
						Assert.True(caption.Top >= picture.Bottom, "caption over the picture");
					}
				}
			});
		}

		[Fact]
		public void GridKeepsTypedValuesInLogicalRowsAndColoursTheirState()
		{
			UiThread.Run(() =>
			{
				InheritableDataGridView grid = new InheritableDataGridView();
				grid.ColumnCount = 4;
				// Four columns and two rows give room for logical cells 0 to 3.
				grid.Rows.Add(2);
				using (Window.Show(new Size(400, 100), grid))
				{
					grid.SetCellValue(0, 1.5f);
					grid.SetCellValue(1, 42);
					grid.SetCellValue(2, true);
					grid.SetCellValue(3, "ok");
					Assert.Equal(1.5f, grid.GetCellValueFloat(0));
					Assert.Equal(42, grid.GetCellValueInt(1));
					Assert.True(grid.GetCellValueBoolean(2));
					Assert.Equal("ok", grid.GetCellValueString(3));
					// Logical cell 3 keeps its value in row 1, column 3.
					Assert.Equal("ok", grid.Rows[1].Cells[3].Value);

					grid.SetCellErrorState(3);
					grid.SetCellWarningState(0);
					Assert.Equal(grid.ErrorColor, grid.Rows[1].Cells[2].Style.BackColor);
					// Marking cell 3 as an error colours columns 2 and 3 of row 1, column 1 stays
					// uncoloured, and cell 0's warning shows in row 0, column 1.
					Assert.Equal(grid.ErrorColor, grid.Rows[1].Cells[3].Style.BackColor);
					Assert.NotEqual(grid.ErrorColor, grid.Rows[1].Cells[1].Style.BackColor);
					Assert.Equal(grid.WarningColor, grid.Rows[0].Cells[1].Style.BackColor);

					grid.ClearCellErrorState(3);
					Assert.Equal(grid.DefaultColor, grid.Rows[1].Cells[3].Style.BackColor);
				}
			});
		}
	}
}
