/*
 * Lays out a DeviceThumbnail and the controls inside it. Layout checks that the container is a
 * DeviceThumbnail whose parent is a Panel, takes the inner Panel from the thumbnail's children,
 * and sorts that panel's children into a picture box, a label and others through overridable
 * handlers. PerformLayout then sizes the thumbnail, stretches the inner panel over it, places the
 * picture box and positions the label. The found controls live in fields that every step reads, so
 * the steps depend on their order. Any missing piece ends the pass by returning true.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

using System.Drawing;


using CommonLibrary;
using CommonControls;

namespace CommonControls.UserControls
{
    public class ThumbnailLayoutEngine : LayoutEngine
    {
        private const string className = "ThumbnailLayoutEngine";

        /// <summary>
        /// Lowest Y the label may take inside the inner panel, however short that panel is.
        /// </summary>
        protected const int DEFAULT_LABEL_LOCATION_Y = 98;
        /// <summary>
        /// Gap kept between the label's bottom edge and the inner panel's bottom edge.
        /// </summary>
        protected const int LABEL_PADDING_Y = 7;

        /// <summary>
        /// These fields are filled anew on each Layout pass but never cleared first, so a control
        /// found in an earlier pass stays assigned if a later pass does not find one.
        /// </summary>
        protected Panel ParentPanelThumbnailLayoutMain = null;

        protected Label LabelMain = null;
        protected Panel PanelMain = null;
        protected PictureBox PictureBoxMain = null;

        protected DeviceThumbnail Thumbnail = null;

        /// <summary>
        /// Under the LayoutEngine contract, returning true asks the container's parent to lay out
        /// again; it is returned on every early exit, and false only after all four layout steps
        /// succeed.
        /// </summary>
        public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
        {
            string functionIdentifier = "::Layout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventID.METHOD_ENTRY, className + functionIdentifier);

            if (!(container is DeviceThumbnail))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventID.DEFAULT_INITIALIZATION, className + functionIdentifier + ": container is not a DeviceThumbnail. Cannot perform layout.");
                return true; // didn't layout because something failed but should be queued for future layout
            }
            else
            {
                Thumbnail = container as DeviceThumbnail;
            }

            // note layout for this layout engine assumes the parent panel will fit around the actual thumbnail. Thus, something like DeviceThumbnail::GetPreferredSize might return invalid results when attempting to do an auto layout. Try doing the layout for the parent panel first.
            if ((Thumbnail.Parent != null) && (Thumbnail.Parent is Panel))
            {
                ParentPanelThumbnailLayoutMain = Thumbnail.Parent as Panel;
            }
            else
            {
                return true;
            }
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.EventID.METHOD_EXIT, className + functionIdentifier + ": thumbnail.Size=" + Thumbnail.Size.ToString() + ", PanelThumbnail.ClientRectangle.Size=" + ParentPanelThumbnailLayoutMain.ClientRectangle.Size.ToString());

            // find controls within thumbnail control
            foreach (Control control in Thumbnail.Controls)
            {
                if (control is Panel)
                {
                    PanelMain = control as Panel;
                }
                else
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventID.DEFAULT_INITIALIZATION, className + functionIdentifier + ": unknown control: " + control.ToString());
                }
            }

            // find important sub-controls within panel
            if (PanelMain is null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventID.DEFAULT_INITIALIZATION, className + functionIdentifier + ": could not find PanelMain. Cannot perform layout.");
                return true; // didn't layout because something failed but should be queued for future layout
            }
            // Each match overwrites the field, so with duplicates the last PictureBox or Label in
            // the panel's collection is the one laid out.
            foreach (Control control in PanelMain.Controls)
            {
                if (control is PictureBox)
                {
                    HandlePictureBoxControl(control as PictureBox);
                }
                else if (control is Label)
                {
                    LabelMain = control as Label;
                }
                else
                {
                    HandleOtherControl(control);
                }
            }

            // The Layout* steps throw NullReferenceException when a needed control was not found,
            // and that exception is turned into the "retry later" result here.
            try
            {
                // perform layout
                PerformLayout();
            }
            catch (NullReferenceException nrException)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventID.DEFAULT_INITIALIZATION, nrException.ToString());
                return true; // didn't layout because something failed but should be queued for future layout
            }
            return false;
        }

        // helper that assigns UI elements
        protected virtual void HandlePictureBoxControl(PictureBox control)
        {
            string functionIdentifier = "::HandlePictureBoxControl";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventID.METHOD_ENTRY, className + functionIdentifier);

            // Subclasses can override this to pick a different picture box or record extra state;
            // the base version just stores it for LayoutPictureBox.
            PictureBoxMain = control;
        }

        // helper that handles other elements
        protected virtual void HandleOtherControl(Control control)
        {
            string functionIdentifier = "::UpdateOtherFields";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventID.METHOD_ENTRY, className + functionIdentifier);

            // do nothing - just leave the control where it is
            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventID.DEFAULT_INITIALIZATION, className + functionIdentifier + ": Unknown control type: " + control.ToString());
        }

        // helper that fixes elements positions
        protected virtual void PerformLayout()
        {
            string functionIdentifier = "::PerformLayout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventID.METHOD_ENTRY, className + functionIdentifier);

            // The thumbnail is sized first because LayoutPanelMain copies Thumbnail.ClientSize,
            // and the label goes last because its position is computed from PanelMain's final
            // size.
            LayoutThumbnail();
            LayoutPanelMain();
            LayoutPictureBox();
            LayoutLabel();
        }

        protected void LayoutLabel()
        {
            string functionIdentifier = "::LayoutLabel";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventID.METHOD_ENTRY, className + functionIdentifier);

            if (LabelMain is null)
            {
                throw new NullReferenceException(className + functionIdentifier + ": could not find label. Cannot perform layout.");
            }

            // Centers the label horizontally, shifted one pixel left; e.g. panel width 120 and
            // label width 60 give x = 29. A label wider than the panel would give a negative x,
            // which is clamped to 0.
            int x = ((PanelMain.Width - LabelMain.Width) / 2) - 1;
            if (x < 0) x = 0;

            // Puts the label LABEL_PADDING_Y above the panel bottom; e.g. panel height 130 and
            // label height 15 give 108, which is kept, while panel height 100 gives 78, which is
            // raised to 98.
            int y = (PanelMain.Height - (LabelMain.Height + LABEL_PADDING_Y));
            if (y < DEFAULT_LABEL_LOCATION_Y) y = DEFAULT_LABEL_LOCATION_Y; // require a default y location for the text

            LabelMain.Location = new Point(x, y);
            // Keeps the label drawn above the picture box when their bounds overlap.
            LabelMain.BringToFront();
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventID.METHOD_EXIT, className + functionIdentifier + ": LabelMain.Size=" + LabelMain.Size.ToString() + ", LabelMain.Location=" + LabelMain.Location.ToString() + ", LabelMain.Margin=" + LabelMain.Margin.ToString() + ", LabelMain.Padding=" + LabelMain.Padding.ToString());
        }

        protected void LayoutPanelMain()
        {
            string functionIdentifier = "::LayoutPanelMain";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventID.METHOD_ENTRY, className + functionIdentifier);

            if (PanelMain is null)
            {
                throw new NullReferenceException(className + functionIdentifier + ": could not find PanelMain. Cannot perform layout.");
            }

            // The offset is the panel's margin plus the thumbnail's padding, while the size is the
            // thumbnail's whole client size and is not reduced by that offset.
            PanelMain.Location = new Point(PanelMain.Margin.Left + Thumbnail.Padding.Left, PanelMain.Margin.Top + Thumbnail.Padding.Top);
            PanelMain.Size = Thumbnail.ClientSize;
        }

        protected void LayoutPictureBox()
        {
            string functionIdentifier = "::LayoutPictureBox";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventID.METHOD_ENTRY, className + functionIdentifier);

            if (PictureBoxMain is null)
            {
                throw new NullReferenceException(className + functionIdentifier + ": could not find PictureBox. Cannot perform layout.");
            }

            // Point is a struct, so the copy is edited and assigned back; setting
            // PictureBoxMain.Location.X directly would not compile. PanelMain is not checked here
            // because LayoutPanelMain has already thrown if it was null.
            Point location = PictureBoxMain.Location;
            // Only negative coordinates are replaced, with the panel padding plus the picture box
            // margin; a non-negative position set elsewhere is left alone.
            if (location.X < 0)
            {
                location.X = PanelMain.Padding.Left + PictureBoxMain.Margin.Left;
            }
            if (location.Y < 0)
            {
                location.Y = PanelMain.Padding.Top + PictureBoxMain.Margin.Top;
            }
            PictureBoxMain.Location = location;

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventID.METHOD_EXIT, className + functionIdentifier + ": PictureBoxMain.Size=" + PictureBoxMain.Size.ToString() + ", PictureBoxMain.Location=" + PictureBoxMain.Location.ToString() + ", PictureBoxMain.Margin=" + PictureBoxMain.Margin.ToString() + ", PictureBoxMain.Padding=" + PictureBoxMain.Padding.ToString());
        }

        protected virtual void LayoutThumbnail()
        {
            string functionIdentifier = "::LayoutThumbnail";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventID.METHOD_ENTRY, className + functionIdentifier);

            // When reached through Layout this cannot be null, since Layout assigned it from a
            // container that passed the type check; the check matters for calls from subclasses.
            if (Thumbnail is null)
            {
                throw new NullReferenceException(className + functionIdentifier + ": could not find Thumbnail. Cannot perform layout.");
            }

            // set size of thumbnail to that of the ParentPanelThumbnail
            int width = ParentPanelThumbnailLayoutMain.ClientRectangle.Width;
            // Width follows the parent panel's client width, but height is always the fixed
            // DEFAULT_SIZE height, whatever the parent's height.
            int height = DeviceThumbnail.DEFAULT_SIZE.Height;
            Thumbnail.Size = new Size(width, height);

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventID.METHOD_EXIT, className + functionIdentifier + ": Thumbnail.Size=" + Thumbnail.Size.ToString() + ", Thumbnail.Location=" + Thumbnail.Location.ToString() + ", Thumbnail.Margin=" + Thumbnail.Margin.ToString() + ", Thumbnail.Padding=" + Thumbnail.Padding.ToString());
        }
    }
}
