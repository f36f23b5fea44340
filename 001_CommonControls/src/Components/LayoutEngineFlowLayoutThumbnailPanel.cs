using CommonLibrary;
using CommonControls.UserControls;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using System.Diagnostics;
using System.Drawing;

namespace CommonControls.Components
{
    /// <summary>
    /// Inherits from <see cref="LayoutEngine"/>
    /// determines an empty vertical offset
    /// left and top padding offset
    /// vertically scrollbar width
    /// and to enable AutoSize for a <see cref="DeviceThumbnail"/>
    /// to match this local instance's width
    /// </summary>
    public class LayoutEngineFlowLayoutThumbnailPanel : LayoutEngine
    {
        #region constants

        /// <summary>
        /// must match the the name of this class, minus type reference
        /// </summary>
        private const string className = "LayoutEngineFlowLayoutThumbnailPanel";

        #endregion constants

        #region methods

        /// <summary>
        /// positions device thumbnails
        /// </summary>
        /// <remarks>
        /// layout engines are used to position child controls
        /// </remarks>
        /// <param name="container">control using the layout engine</param>
        /// <param name="layoutEventArgs">event data for the layout event</param>
        /// <returns>True if the control's bounds do not change, otherwise false</returns>
        public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
        {
            // Two passes over the same children: the first sizes auto-sized thumbnails and totals
            // their height, the second stacks them top to bottom. The early exits return true and
            // move nothing; a completed pass returns false.
            string MethodName = "::Layout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                trEvents.Methods,
                className + MethodName);
            #region implementation

            // Only a FlowLayoutPanel sitting directly in a Panel is arranged, because both the
            // width and the fit test below read that parent Panel.
            if (!(container is FlowLayoutPanel))
            {
                return true;
            }
            FlowLayoutPanel flowLayoutPanel = container as FlowLayoutPanel;
            if (flowLayoutPanel.Parent == null)
            {
                //passed flowLayoutPanel has no parent
                return true;
            }
            if (!(flowLayoutPanel.Parent is Panel))
            {
                //passed flowLayoutPanel.Parent is not a Panel
                return true;
            }
            Panel panelparent = flowLayoutPanel.Parent as Panel;
            //set layout width to parent width
            flowLayoutPanel.Width = panelparent.DisplayRectangle.Width;
            //initialize padding
            Point paddingRunner = new Point(flowLayoutPanel.Padding.Left, flowLayoutPanel.Padding.Top);
            //initialize vertical positional vertical offset
            int VeticalOffset = flowLayoutPanel.Padding.Vertical;
            // Hidden controls and controls other than DeviceThumbnail add nothing to the total and
            // are never moved. The second loop applies the same filter, so the total height and
            // the positions always cover the same set of thumbnails.
            foreach (Control control in flowLayoutPanel.Controls)
            {
                //ignore hide controls
                if (!(control.Visible))
                {
                    continue;
                }
                // For an auto-sized thumbnail the scroll bar width is always reserved, whether or
                // not a bar shows. A 400 px parent with a 17 px scroll bar, padding 3/3 and
                // margins 3/3 proposes 400 - 29 = 371 px. The final size is whatever the
                // thumbnail's GetPreferredSize returns for that proposal.
                if (!(control is DeviceThumbnail))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        trEvents.Warning,
                        className + MethodName + ": unknown control: " + control.ToString());
                    continue;
                }
                //this must match the control type determined during layout
                DeviceThumbnail thumbnail = control as DeviceThumbnail;
                //set thumbnail width to match local thumbnailPanel width
                if (thumbnail.AutoSize)
                {
                    //determine the maximum thumbnail width
                    int maxWidth = (
                        panelparent.Width -
                        (
                        SystemInformation.VerticalScrollBarWidth +
                        flowLayoutPanel.Padding.Left +
                        flowLayoutPanel.Padding.Right +
                        ((DeviceThumbnail)thumbnail).Margin.Left +
                        ((DeviceThumbnail)thumbnail).Margin.Right)
                        );
                    //set thumbnail size to this width
                    //overriding everything other than height
                    thumbnail.Size = thumbnail.GetPreferredSize(
                        new Size(maxWidth, DeviceThumbnail.DEFAULT_SIZE.Height));
                }
                // Each row costs its height plus top and bottom margin. Two 100 px thumbnails with
                // margins 3/3 under padding 5/5 give 10 + 106 + 106 = 222.
                VeticalOffset += thumbnail.Height + thumbnail.Margin.Vertical;
            }

            // Stays 0 whenever the rows overflow the parent, so thumbnails then sit at their plain
            // left margin.
            int vScrollBarWidthMark = 0;
            // Taking the padding off again leaves just the rows: 222 - 10 = 212 in the example
            // above.
            flowLayoutPanel.Height = VeticalOffset - flowLayoutPanel.Padding.Vertical;
            // When the rows fit inside the parent's client area, the panel is stretched to fill
            // it. Each thumbnail is then shifted right by half the scroll bar width (17 / 2 = 8
            // with integer division), which splits the width reserved for the unused bar roughly
            // evenly between both sides.
            if (flowLayoutPanel.DisplayRectangle.Height 
                    <= panelparent.ClientRectangle.Height)
            {
                //this case logic can be evaluated, 
                //it may or may not lead to action
                vScrollBarWidthMark = SystemInformation.VerticalScrollBarWidth / 2;
                flowLayoutPanel.Height = panelparent.ClientRectangle.Height - flowLayoutPanel.Padding.Vertical;
            }
            Debugging.TRACE_EVENT(TraceEventType.Information,
                trEvents.UserInterface,
                className + MethodName +
                ": flowLayoutPanel=" +
                flowLayoutPanel.Size.ToString() +
                ", flowLayoutPanel.ClientRectangle=" +
                flowLayoutPanel.ClientRectangle.Size.ToString() +
                ", flowLayoutPanel.DisplayRectangle=" +
                flowLayoutPanel.DisplayRectangle.Size.ToString() +
                ", panelMain=" +
                panelparent.Size.ToString() +
                ", panelMain.ClientRectangle=" +
                panelparent.ClientRectangle.Size.ToString() +
                ", panelMain.DisplayRectangle=" +
                panelparent.DisplayRectangle.Size.ToString()
                );
            foreach (Control control in flowLayoutPanel.Controls)
            {
                if (!(control.Visible))
                {
                    continue;
                }
                if (!(control is DeviceThumbnail))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        trEvents.Warning,
                        className + MethodName + ": unknown control: " + control.ToString());
                    continue;
                }
                //this must match the control type determined during layout
                DeviceThumbnail thumbnail = control as DeviceThumbnail;
                // Offset adds to the running point: X gets the left margin plus any shift, and Y
                // gets the top margin. Below, X is reset and Y is advanced by height plus bottom
                // margin, so each row steps by top margin + height + bottom margin.
                paddingRunner.Offset
                    (
                    ((DeviceThumbnail)thumbnail).Margin.Left 
                    + vScrollBarWidthMark,
                    ((DeviceThumbnail)thumbnail).Margin.Top
                    );
                thumbnail.Location = paddingRunner;
                Debugging.TRACE_EVENT(
                    TraceEventType.Information,
                    trEvents.UserInterface,
                    className + MethodName +
                    ": thumbnail.Location=" +
                    ((DeviceThumbnail)thumbnail).Location.ToString() +
                    ", thumbnail.Margin=" +
                    ((DeviceThumbnail)thumbnail).Margin.ToString());
                //reset padding ruuner to empty left padding
                paddingRunner.X = flowLayoutPanel.DisplayRectangle.X;
                //increment padding runner to next row
                paddingRunner.Y += (thumbnail.Height + ((DeviceThumbnail)thumbnail).Margin.Bottom);
            }

            return false;

            #endregion implementation
        }

        #endregion methods
    }
}
