/*
 * Wraps a Windows Forms control, by default a FlowLayoutPanel, so it can sit in a tool strip or
 * status strip, and styles the controls inside it to match one of four strip sizes.
 * setToolStripSize builds a font for the chosen size and runs SetControlProperties over every
 * child; Add and AddRange run the same styling on new children, so sizes and margins follow the
 * current ToolStripSize. Forms and message dialogs opened through the protected helpers are kept
 * in ChildFormList, placed over the owning form, and dropped from the list when they close or when
 * SetNativeEnabled finds them unusable. Handle and visibility events set Created once the hosted
 * control and its children exist, which calls OnControlCreated for subclasses. Most public members
 * do nothing when no control is hosted.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;

using CommonLibrary;

using CommonControls.ToolStrips;
using CommonControls.Forms;

namespace CommonControls.Components.ToolStripControlHosts
{
	/// <summary>
	/// Lets the designer offer this item on both ToolStrip and StatusStrip surfaces, and makes
	/// SizeChanged the event the designer opens by default.
	/// </summary>
	[ToolStripItemDesignerAvailabilityAttribute(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.StatusStrip)]
	[DefaultEvent("SizeChanged")]
	public class ToolStripControlHostBase : ToolStripControlHost
	{
		/// <summary>
		/// Prefixed to each method name in the trace messages written on entry to most members.
		/// </summary>
		private const string className = "ToolStripControlHostBase";

		protected const int DEFAULT_TOOL_STRIP_CONTROL_HEIGHT = 29;	// height of picture boxes in 30 pixel tool strip
		protected const int DEFAULT_TOOL_STRIP_CONTROL_WIDTH = 28;	// width of picture boxes in 30 pixel tool strip

		#region Private Variables
		/// <summary>
		/// Current strip size, whose integer value SetControlProperties uses directly as a pixel
		/// height; it is written only inside setToolStripSize, which also rebuilds the font.
		/// </summary>
		private ToolStripSizeType toolStripSize;
		/// <summary>
		/// Font that setToolStripSize builds for the current size; it is given to the panel in the
		/// constructor and to each child styled by SetControlProperties, and a new Font object is
		/// created on every size change.
		/// </summary>
		private System.Drawing.Font toolStriplFont;

		/// <summary>
		/// Cursor last pushed to the panel and its children by setCursor; the constructor starts it
		/// at Cursors.Default.
		/// </summary>
		private System.Windows.Forms.Cursor cursor;

		/// <summary>
		/// Backing field for Created; nothing in this class sets it back to false once it is true.
		/// </summary>
		private bool created = false;
		#endregion

		#region Protected Variables
		/// <summary>
		/// Forms and dialogs opened through CreateNewChildForm or ShowMessageDialog, kept so
		/// SetNativeEnabled can reach them; entries leave when the form closes or when
		/// SetNativeEnabled finds them null, disposed or not an IFormBase.
		/// </summary>
		protected List<Form> ChildFormList;
		/// <summary>
		/// One shared delegate, built in the constructor and attached to each child form's
		/// FormClosed, so every close is routed to HandleChildFormClose.
		/// </summary>
		protected FormClosedEventHandler EventHandlerChildFormClosed;
		#endregion

		#region Properties
		[Description("Indicates the border style for the control.")]
		public virtual BorderStyle BorderStyle
		{
			// Reads through to the hosted FlowLayoutPanel; when the hosted control is another
			// type, None is reported.
			get
			{
				if (PanelMain == null) return BorderStyle.None;
				else return PanelMain.BorderStyle;
			}
			set
			{
				// The write is dropped when the hosted control is not a FlowLayoutPanel.
				if (PanelMain == null) { }
				else PanelMain.BorderStyle = value;
			}
		}

		#region Control Collection
		/// <summary>
		/// Gets the collection of controls contained within the FlowLayoutPanelControl.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Gets the collection of controls contained within the FlowLayoutPanelControl.")]
		public Control.ControlCollection Controls
		{
			get
			{
				// Null when no control is hosted, which Disable, Enable, Add and the other callers
				// check before use.
				if (Control == null) return null;
				return Control.Controls;
			}
		}
		#endregion

		/// <summary>
		/// Gets or sets the cursor that is displayed when the mouse pointer is over the control.
		/// </summary>
		/// <value>One of the System.Windows.Forms.Cursor values. The default is Cursors.Default</value>
		/// <remarks>The Cursor property specifies both the shape of the mouse pointer and the action of the left mouse button.</remarks>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Cursor Cursor
		{
			get { return cursor; }
			set
			{
				// Only a changed value is pushed down, since setCursor walks every child.
				if (cursor != value)
				{
					setCursor(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the flow direction of the FlowLayoutPanelControl.
		/// </summary>
		/// <value>A enumeration value indicating how the controls will flow within the FlowLayoutPanelControl.</value>
		/// <remarks>Indicates whether the controls contained in the FlowLayoutPanelControl are arranged top-down or left-to-right. The default is LeftToRight.</remarks>
		[Localizable(true)]
		[Description("Gets or sets a value indicating the flow direction of the FlowLayoutPanelControl.")]
		public virtual FlowDirection FlowDirection
		{
			get
			{
				// Same pass-through as BorderStyle: LeftToRight is reported, and writes are
				// ignored, when the hosted control is not a FlowLayoutPanel.
				if (PanelMain == null) return FlowDirection.LeftToRight;
				else return PanelMain.FlowDirection;
			}
			set
			{
				if (PanelMain == null) { }
				else PanelMain.FlowDirection = value;
			}
		}

		#region Private Properties
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		protected FlowLayoutPanel PanelMain
		{
			// Null whenever the control given to the constructor is not a FlowLayoutPanel, so each
			// use checks it first.
			get { return Control as FlowLayoutPanel; }
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		protected bool Created
		{
			get { return created; }
			set
			{
				// OnControlCreated fires only on a false-to-true change, so HandleCreated or
				// VisibleChanged events after the first complete creation do not call it again.
				if (created == value) { }
				else
				{
					created = value;

					if (created)
					{
						OnControlCreated();
					}
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		protected bool InvokeRequired
		{
			// True when the hosted control or any direct child must be reached through Invoke from
			// the calling thread; grandchildren are not checked.
			get
			{
				if (Control == null) return false;

				if (Control.InvokeRequired) return true;

				foreach (Control childControl in Controls)
				{
					if (childControl.InvokeRequired) return true;
				}

				return false;
			}
		}
		#endregion

		public virtual ToolStripSizeType ToolStripSize
		{
			get { return toolStripSize; }
			set
			{
				// Equal values are skipped, so setting the current size neither rebuilds the font
				// nor restyles the children.
				if (toolStripSize != value)
				{
					setToolStripSize(value);
				}
			}
		}
	

		#endregion

		/// <summary>
		/// Hosts a new, empty FlowLayoutPanel, so PanelMain is non-null and the panel-only
		/// properties take effect.
		/// </summary>
		public ToolStripControlHostBase()
			: this(new FlowLayoutPanel())
		{
			String methodName = "::ToolStripControlHostBase";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);
		}

		public ToolStripControlHostBase(Control c)
			: base(c)
		{
			// setToolStripSize runs first so that toolStriplFont exists before it is given to the
			// panel below; any children the control already holds are styled for the small size at
			// this point.
			String methodName = "::ToolStripControlHostBase";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			// set initial values:
			// tool strip size
			setToolStripSize(ToolStripSizeType.small);

			// Initialize Control
			this.InitializeComponent();
			// The panel settings are applied only when the host is a FlowLayoutPanel; any other
			// hosted control keeps its own layout.
			if (PanelMain != null)
			{
				PanelMain.Name = "PanelMain";
				PanelMain.Dock = DockStyle.Fill;
				PanelMain.AutoSize = true;
				PanelMain.FlowDirection = FlowDirection.LeftToRight;
				PanelMain.Font = toolStriplFont;
				PanelMain.Margin = new Padding(0);
				PanelMain.Padding = new Padding(0);
			}

			// Initialize Variables
			cursor = Cursors.Default;

			// Initialize Event Handlers
			ChildFormList = new List<Form>();
			// Built before any child form can be opened, because CreateNewChildForm and
			// ShowMessageDialog attach this delegate.
			EventHandlerChildFormClosed = new FormClosedEventHandler(dialog_FormClosed);

			// Add event Handlers
			if (Control != null)
			{
				Control.HandleCreated += new EventHandler(control_HandleCreated);
				Control.VisibleChanged += new EventHandler(control_VisibleChanged);
				
				// Only children present at construction get these handlers; controls added later
				// through Add or AddRange are not subscribed, although isCreated still checks
				// them.
				foreach (Control childControl in Controls)
				{
					childControl.HandleCreated += new EventHandler(control_HandleCreated);
					childControl.VisibleChanged += new EventHandler(control_VisibleChanged);
				}
			}
		}


		/// <summary>
		/// Keeps direct FlowLayoutPanel and Label children enabled, switches a
		/// PictureBoxBinaryState off before disabling it, and disables every other direct child;
		/// nested controls are not visited.
		/// </summary>
		public virtual void Disable()
		{
			String methodName = "::Disable";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (Controls == null) return;

			foreach (Control control in Controls)
			{
				if (control is FlowLayoutPanel)
				{
					SetControlEnableState(control, true);
				}
				else if (control is Label)
				{
					SetControlEnableState(control, true);
				}
				else if (control is PictureBoxBinaryState)
				{
					((PictureBoxBinaryState)control).State = false;
					SetControlEnableState(control, false);
				}
				else
				{
					SetControlEnableState(control, false);
				}
			}
		}

		/// <summary>
		/// Enables every direct child, including those Disable left enabled; a
		/// PictureBoxBinaryState state cleared by Disable is not restored.
		/// </summary>
		public virtual void Enable()
		{
			String methodName = "::Enable";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (Controls == null) return;

			foreach (Control control in Controls)
			{
				SetControlEnableState(control, true);
			}
		}


		public virtual void SetNativeEnabled(bool enabled)
		{
			String methodName = "::SetNativeEnabled";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (ChildFormList == null) return;

			if (ChildFormList.Count > 0)
			{
				// Walks the list from the end so that RemoveAt does not shift entries still to be
				// visited; null, disposed and non-IFormBase forms are removed, and each remaining
				// form is passed the new state.
				for (int intIndex = ChildFormList.Count - 1; intIndex >= 0; intIndex--)
				{
					if ((ChildFormList[intIndex] == null) || ChildFormList[intIndex].IsDisposed)
					{
						ChildFormList.RemoveAt(intIndex);
					}
					else
					{
						CommonControls.Forms.IFormBase childForm = ChildFormList[intIndex] as CommonControls.Forms.IFormBase;
						if (childForm == null)
						{
							ChildFormList.RemoveAt(intIndex);
						}
						else childForm.SetNativeEnabled(enabled);
					}
				}
			}
		}

		/// <summary>
		/// Adds the control, then styles it for the current ToolStripSize; nothing happens when no
		/// control is hosted.
		/// </summary>
		public void Add(Control value)
		{
			String methodName = "::Add";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (Controls == null) return;
			Controls.Add(value);

			SetControlProperties(value);
		}

		/// <summary>
		/// Adds the whole array in one call, then styles each element with SetControlProperties.
		/// </summary>
		public void AddRange(Control[] controls)
		{
			String methodName = "::AddRange";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (Controls == null) return;
			Controls.AddRange(controls);

			foreach (Control control in controls)
			{
				SetControlProperties(control);
			}
		}

		/// <summary>
		/// Only detaches the control; the size, margin and font set by SetControlProperties stay on
		/// it.
		/// </summary>
		public void Remove(Control value)
		{
			String methodName = "::Remove";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (Controls == null) return;
			Controls.Remove(value);
		}

		/// <summary>
		/// This and the three layout methods below forward to the hosted control and do nothing
		/// when none is hosted; SuspendLayout and ResumeLayout calls are counted on that control,
		/// so they should be paired.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void PerformLayout()
		{
			String methodName = "::PerformLayout";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (Control == null) return;
			Control.PerformLayout();
		}

		public void ResumeLayout()
		{
			String methodName = "::ResumeLayout";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (Control == null) return;
			Control.ResumeLayout();
		}

		public void ResumeLayout(bool performLayout)
		{
			String methodName = "::ResumeLayout";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (Control == null) return;
			Control.ResumeLayout(performLayout);
		}

		public void SuspendLayout()
		{
			String methodName = "::SuspendLayout";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (Control == null) return;
			Control.SuspendLayout();
		}


		#region Protected Methods
		/// <summary>
		/// formType needs a public parameterless constructor and must derive from Form, or
		/// CreateInstance or the cast throws. The form is registered in ChildFormList, wired to the
		/// shared close handler and positioned over the owning form, but not shown; showing it is
		/// left to the caller.
		/// </summary>
		protected System.Windows.Forms.Form CreateNewChildForm(Type formType)
		{
			String methodName = "::CreateNewChildForm";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			Form newChildForm = (System.Windows.Forms.Form)Activator.CreateInstance(formType);

			if (ChildFormList != null && !ChildFormList.Contains(newChildForm))
			{
				ChildFormList.Add(newChildForm);
			}
			newChildForm.FormClosed += EventHandlerChildFormClosed;
			SetChildFormStartPosition(newChildForm);

			return newChildForm;
		}

		/// <summary>
		/// Sizes the control using the integer value of ToolStripSize as a pixel height. The first
		/// matching type test wins, so a type that derives from one tested earlier gets that
		/// earlier branch; a null control is logged as an error and left alone.
		/// </summary>
		protected virtual void SetControlProperties(Control control)
		{
			String methodName = "::SetControlProperties";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (control == null)
			{
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.EventIdNumber.NotifyUser, className + methodName + ": control == null");
				return;
			}

			// set Anchor & Dock
			control.Anchor = AnchorStyles.Left;

			// set fonts
			control.Font = toolStriplFont;

			// set size & margin based on tool strip size
			control.Font = toolStriplFont;

			// margin
			int intStripHorizontalMargin = (1 + (int)ToolStripSize / DEFAULT_TOOL_STRIP_CONTROL_WIDTH);

			// The margin computed above is 1 plus the strip value divided by 28, with integer
			// division. A value of 30 gives 1 + 1 = 2, so a picture box gets Padding(2, 2, 0, 2),
			// a vertical margin of 4 and a size of 26 by 26, which fills the 30 pixels in height.
			if (control is PictureBoxBinaryState)
			{
				PictureBoxBinaryState pictureBox = control as PictureBoxBinaryState;
				pictureBox.AutoSize = false;
				pictureBox.Margin = new Padding(intStripHorizontalMargin, intStripHorizontalMargin, 0, intStripHorizontalMargin);
				pictureBox.Padding = new Padding(0);

				int intSize = (int)ToolStripSize - pictureBox.Margin.Vertical;
				pictureBox.Size = new Size(intSize, intSize);

				pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			}

			else if (control is PictureBoxButton)
			{
				PictureBoxButton pictureBoxButton = control as PictureBoxButton;

				pictureBoxButton.AutoSize = false;
				pictureBoxButton.Margin = new Padding(intStripHorizontalMargin, intStripHorizontalMargin, 0, intStripHorizontalMargin);
				pictureBoxButton.Padding = new Padding(0);

				int intSize = (int)ToolStripSize - pictureBoxButton.Margin.Vertical;
				pictureBoxButton.Size = new Size(intSize, intSize);

				pictureBoxButton.SizeMode = PictureBoxSizeMode.StretchImage;
			}

			else if (control is TrackBar)
			{
				// With zero margin the track bar takes the full strip value as its height, and its
				// width is four times that: 120 by 30 for a value of 30.
				TrackBar trackBar = control as TrackBar;
				trackBar.AutoSize = false;
				trackBar.Margin = new Padding(0);                                                                                                                                                                                                                                                        // all = 0
				trackBar.Padding = new Padding(0);

				int intSize = (int)ToolStripSize - trackBar.Margin.Vertical;
				trackBar.Size = new Size(4 * (int)ToolStripSize, intSize);
			}

			else if (control is ProgressBar)
			{
				// Uses the same margins as the picture boxes and a width of three times the strip
				// value; for 30 the bar is 90 by 26.
				ProgressBar progressBar = control as ProgressBar;
				progressBar.AutoSize = false;
				progressBar.Margin = new Padding(intStripHorizontalMargin, intStripHorizontalMargin, 0, intStripHorizontalMargin);
				progressBar.Padding = new Padding(0);

				int intSize = (int)ToolStripSize - progressBar.Margin.Vertical;
				progressBar.Size = new Size(3 * (int)ToolStripSize, intSize);
			}

			else if (control is ProgressBarFastResponse)
			{
				// Styled exactly like the ProgressBar branch.
				ProgressBarFastResponse progressBar = control as ProgressBarFastResponse;
				progressBar.AutoSize = false;
				progressBar.Margin = new Padding(intStripHorizontalMargin, intStripHorizontalMargin, 0, intStripHorizontalMargin);
				progressBar.Padding = new Padding(0);

				int intSize = (int)ToolStripSize - progressBar.Margin.Vertical;
				progressBar.Size = new Size(3 * (int)ToolStripSize, intSize);
			}
			else if (control is ComboBox)
			{
				// get the combobox height, use that to figure Y margin
				ComboBox comboBox = control as ComboBox;

				comboBox.AutoSize = true;

				// The spare height plus one is split evenly above and below, using integer
				// division. A strip value of 30 and a 21-pixel combo box give 10, so 5 on top and
				// 5 below.
				int intMargin = (int)ToolStripSize - comboBox.Height + 1;
				comboBox.Margin = new Padding(intStripHorizontalMargin, intMargin / 2, 0, intMargin / 2);
				comboBox.Padding = new Padding(0);
			}
			else if (control is TextBoxNumericInput)
			{
				TextBoxNumericInput textBox = control as TextBoxNumericInput;

				// AutoSize is turned off so that the size measured below is kept. The font grows
				// with the strip size; a size outside the four cases keeps the toolStriplFont
				// assigned above.
				textBox.AutoSize = false;

				textBox.BorderStyle = BorderStyle.None;

				switch (ToolStripSize)
				{
					case ToolStripSizeType.small:
						{
							textBox.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
							break;
						}
					case ToolStripSizeType.medium:
						{
							textBox.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
							break;
						}
					case ToolStripSizeType.large:
						{
							textBox.Font = new System.Drawing.Font("Segoe UI", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
							break;
						}
					case ToolStripSizeType.extra_large:
						{
							textBox.Font = new System.Drawing.Font("Segoe UI", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
							break;
						}
				}
				textBox.Margin = new Padding(0, 1, 0, 0);
				textBox.Padding = new Padding(0);

				// The width is the wider of the Maximum and Minimum strings with Units appended,
				// measured in the chosen font, so that either extreme fits. The height comes from
				// the Minimum string, and the using block disposes the Graphics object.
				using (Graphics graph = textBox.CreateGraphics())
				{
					int maxWidth = (int)graph.MeasureString(textBox.Maximum + textBox.Units, textBox.Font).Width;
					int minWidth = (int)graph.MeasureString(textBox.Minimum + textBox.Units, textBox.Font).Width;
					int measuredHeight = (int)graph.MeasureString(textBox.Minimum + textBox.Units, textBox.Font).Height;
					textBox.Size = new Size(Math.Max(maxWidth, minWidth), (measuredHeight));
				}
			}
			else
			{
				// Any other control sizes itself from its content, with no margin or padding.
				control.AutoSize = true;
				control.Margin = new Padding(0);
				control.Padding = new Padding(0);
			}
		}

		/// <summary>
		/// Writes Enabled only when it differs and logs a warning for a null control;
		/// SetControlText and SetControlVisibleState below follow the same pattern for Text and
		/// Visible.
		/// </summary>
		protected void SetControlEnableState(Control control, bool state)
		{
			String methodName = "::SetControlEnableState";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (control == null)
			{
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EventIdNumber.NotifyProgrammer, className + methodName + ": control == null");
				return;
			}

			if (control.Enabled != state)
			{
				control.Enabled = state;
			}
		}

		protected void SetControlText(Control control, string text)
		{
			String methodName = "::SetControlText";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (control == null)
			{
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EventIdNumber.NotifyProgrammer, className + methodName + ": control == null");
				return;
			}

			if (control.Text != text)
			{
				control.Text = text;
			}
		}

		protected void SetControlVisibleState(Control control, bool state)
		{
			String methodName = "::SetControlVisibleState";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (control == null)
			{
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EventIdNumber.NotifyProgrammer, className + methodName + ": control == null");
				return;
			}

			if (control.Visible != state)
			{
				control.Visible = state;
			}
		}

		/// <summary>
		/// Queues the delegate on the hosted control's thread and returns its IAsyncResult as an
		/// object. It returns null when no control is hosted, and in that case the delegate never
		/// runs.
		/// </summary>
		protected object BeginInvoke(Delegate method, params object[] args)
		{
			String methodName = "::BeginInvoke";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (Control == null) return null;

			return Control.BeginInvoke(method, args);
		}

		/// <summary>
		/// ToolStripControlHost calls this when a control is hosted. The hosted control's
		/// SizeChanged is then relayed through this item's own SizeChanged event.
		/// </summary>
		protected override void OnSubscribeControlEvents(Control control)
		{
			String methodName = "::OnSubscribeControlEvents";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			control.SizeChanged += new EventHandler(control_SizeChanged);

			base.OnSubscribeControlEvents(control);
		}

		protected override void OnUnsubscribeControlEvents(Control control)
		{
			String methodName = "::OnUnsubscribeControlEvents";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			// Removing a freshly built EventHandler works because delegates compare equal by
			// target and method.
			base.OnUnsubscribeControlEvents(control);

			// remove event handlers
			control.SizeChanged -= new EventHandler(control_SizeChanged);
		}

		/// <summary>
		/// Adds an OK/Cancel prompt line to the message; the returned DialogResult tells the caller
		/// which button was pressed.
		/// </summary>
		protected DialogResult ShowWarningDialog(string message)
		{
			String methodName = "::ShowWarningDialog";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			string caption = "Warning";
			MessageBoxIcon icon = MessageBoxIcon.Warning;
			MessageBoxButtons buttons = MessageBoxButtons.OKCancel;
			DialogResult returnDialogResult = ShowMessageDialog(message + Environment.NewLine + "Press OK to continue or Cancel to quit.", caption, buttons, icon);

			return returnDialogResult;
		}
		/// <summary>
		/// Shows the message with a single OK button and the error icon through ShowMessageDialog.
		/// </summary>
		protected virtual DialogResult ShowErrorDialog(string message)
		{
			String methodName = "::ShowErrorDialog";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			string caption = "Error";
			MessageBoxIcon icon = MessageBoxIcon.Error;
			MessageBoxButtons buttons = MessageBoxButtons.OK;
			DialogResult returnDialogResult = ShowMessageDialog(message, caption, buttons, icon);

			return returnDialogResult;
		}
		protected DialogResult ShowNotImplementedDialog()
		{
			String methodName = "::ShowNotImplementedDialog";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			string caption = "Not Implemented";
			string message = "Not Implemented";
			MessageBoxIcon icon = MessageBoxIcon.Error;
			MessageBoxButtons buttons = MessageBoxButtons.OK;
			DialogResult returnDialogResult = ShowMessageDialog(message, caption, buttons, icon);

			return returnDialogResult;
		}

		/// <summary>
		/// Centers the child on the owner. For an owner at (100, 50) sized 800 by 600 and a child
		/// of 400 by 300, the differences are 200 and 150, so the result is (300, 200).
		/// </summary>
		protected Point GetChildFormCenterLocation(Form owner, Size childFormSize)
		{
			String methodName = "::GetChildFormCenterLocation";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (owner == null)
			{
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EventIdNumber.NotifyProgrammer, className + methodName + ": owner == null");
				// Without an owner, this centers a box the size of this tool strip item, not
				// childFormSize, on the primary screen's working area.
				return new System.Drawing.Point((Screen.PrimaryScreen.WorkingArea.Width - this.Width) / 2, (Screen.PrimaryScreen.WorkingArea.Height - this.Height) / 2);
			}

			// difference in sizes:
			int diff_x = (owner.Width - childFormSize.Width) / 2;
			int diff_y = (owner.Height - childFormSize.Height) / 2;

			// set child form at center of form
			Point newLocation = new Point(owner.Location.X + diff_x, owner.Location.Y + diff_y);

			return newLocation;
		}

		protected void SetChildFormStartPosition(System.Windows.Forms.Form form)
		{
			String methodName = "::SetChildFormStartPosition";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);
			
			// The owner is cleared first so a form passed in twice does not keep an earlier owner;
			// the new owner is the form that holds this item's ToolStrip, found through FindForm.
			form.Owner = null;

			if (this.Owner != null)
			{
				form.Owner = this.Owner.FindForm();
			}

			if (form.Owner == null)
			{
				// set child form center of primary screen
				form.StartPosition = FormStartPosition.CenterScreen;
			}
			else
			{
				// set child form at center of form
				form.StartPosition = FormStartPosition.Manual;
				// Manual start position is needed for the Location set here to be used when the
				// form is shown.
				form.Location = GetChildFormCenterLocation(form.Owner, form.Size);
			}
		}

		/// <summary>
		/// Shows the dialog modally, so the call blocks until it closes; the close handler has
		/// already removed it from ChildFormList by the time Dispose runs.
		/// </summary>
		protected DialogResult ShowMessageDialog(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			String methodName = "::ShowMessageDialog";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			MessageDialog dialog = new MessageDialog(message, caption, buttons, icon, false);

			if (ChildFormList != null && !ChildFormList.Contains(dialog))
			{
				ChildFormList.Add(dialog);
			}
			dialog.FormClosed += EventHandlerChildFormClosed;

			SetChildFormStartPosition(dialog);

			DialogResult returnDialogResult = dialog.ShowDialog();

			dialog.Dispose();
			dialog = null;

			return returnDialogResult;
		}
		/// <summary>
		/// Same flow as the overload above, but passes true to MessageDialog and copies the
		/// dialog's ShowThisDialog into the ref argument after it closes and before it is disposed.
		/// </summary>
		protected DialogResult ShowMessageDialog(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, ref bool showThisDialog)
		{
			String methodName = "::ShowMessageDialog";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			MessageDialog dialog = new MessageDialog(message, caption, buttons, icon, true);

			if (ChildFormList != null && !ChildFormList.Contains(dialog))
			{
				ChildFormList.Add(dialog);
			}
			dialog.FormClosed += EventHandlerChildFormClosed;
			
			SetChildFormStartPosition(dialog);

			DialogResult returnDialogResult = dialog.ShowDialog();
			showThisDialog = dialog.ShowThisDialog;

			dialog.Dispose();
			dialog = null;	// help the garbage collector
			
			return returnDialogResult;
		}

		// called when a child form closes
		protected virtual void HandleChildFormClose(object sender, FormClosedEventArgs e)
		{
			// Removes the closed form from ChildFormList; a sender that is not a Form becomes null
			// and only matches a null entry in the list.
			String methodName = "::HandleChildFormClose";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			// remove form from the list of child forms
			if (ChildFormList != null && ChildFormList.Contains(sender as Form))
			{
				ChildFormList.Remove(sender as Form);
			}

			if (sender == null) { }
		}

		/// <summary>
		/// Empty hook called once from the Created setter after the hosted control and all its
		/// direct children have been created.
		/// </summary>
		protected virtual void OnControlCreated()
		{
			String methodName = "::OnControlCreated";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Shared by every instance, so the Critical trace below is written only when the size
		/// differs from the last size any instance logged; because it starts at extra_large, a
		/// first setting of extra_large is not logged.
		/// </summary>
		static CommonControls.ToolStrips.ToolStripSizeType lastToolStripSizeLogged = CommonControls.ToolStrips.ToolStripSizeType.extra_large;
		private void setToolStripSize(ToolStripSizeType value)
		{
			String methodName = "::setToolStripSize";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			toolStripSize = value;

			// A value outside the four cases leaves toolStriplFont as it was.
			switch (toolStripSize)
			{
				case ToolStripSizeType.small:
					{
						toolStriplFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
						break;
					}
				case ToolStripSizeType.medium:
					{
						toolStriplFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
						break;
					}
				case ToolStripSizeType.large:
					{
						toolStriplFont = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
						break;
					}
				case ToolStripSizeType.extra_large:
					{
						toolStriplFont = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
						break;
					}
			}
			if (lastToolStripSizeLogged != toolStripSize)
			{
				lastToolStripSizeLogged = toolStripSize;
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, Debugging.EventIdNumber.StatusBrokered, className + methodName + ": font = " + toolStripSize.ToString());
			}

			// set the values in all our child controls
			if (PanelMain == null) { }
			else
			{
				// Restyles every current child with the new size and font; the panel's own Font is
				// set only in the constructor and is not changed here.
				foreach (Control control in PanelMain.Controls)
				{
					SetControlProperties(control);
				}
			}
		}

		/// <summary>
		/// Applies the cursor to the panel and to each direct child; controls added later keep
		/// their own cursor.
		/// </summary>
		private void setCursor(Cursor value)
		{
			String methodName = "::setCursor";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			cursor = value;
			if ((PanelMain != null) && (PanelMain.Cursor != cursor))
			{
				PanelMain.Cursor = cursor;
			}
			foreach (Control control in Controls)
			{
				if (control.Cursor != cursor)
				{
					control.Cursor = cursor;
				}
			}
		}
		#endregion

		#region Event Handlers
		private void control_SizeChanged(object sender, EventArgs e)
		{
			String methodName = "::control_SizeChanged";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);
			
			// Raised only when there is a subscriber; the sender passed on is the hosted control,
			// not this item.
			if (SizeChanged != null)
			{
				SizeChanged(sender, e);
			}
		}

		/// <summary>
		/// Target of EventHandlerChildFormClosed; it forwards to the virtual HandleChildFormClose
		/// so that subclasses can extend close handling.
		/// </summary>
		void dialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			String methodName = "::dialog_FormClosed";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			HandleChildFormClose(sender, e);
		}

		/// <summary>
		/// True only when the hosted control and every direct child report Created; children added
		/// after construction are counted even though they have no handlers of their own.
		/// </summary>
		private bool isCreated()
		{
			String methodName = "::isCreated";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (Control == null) return false;
			if (!Control.Created) return false;

			foreach (Control childControl in Controls)
			{
				if (!childControl.Created) return false;
			}
			return true;
		}

		/// <summary>
		/// Both handlers recheck the whole set of controls, because the last control to get a
		/// handle or become visible decides when Created turns true.
		/// </summary>
		private void control_HandleCreated(object sender, EventArgs e)
		{
			String methodName = "::control_HandleCreated";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (isCreated()) Created = true;
		}

		private void control_VisibleChanged(object sender, EventArgs e)
		{
			String methodName = "::control_VisibleChanged";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EventIdNumber.EnteringRoutine, className + methodName);

			if (isCreated()) Created = true;
		}
		#endregion


		#region This Designer generated code
		/// <summary>
		/// Releases the designer components container before the base class cleanup; forms still in
		/// ChildFormList are not touched here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary> Required designer variable.</summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
		#endregion

		#region Events
		//custom event handler
		public event System.EventHandler SizeChanged;
		#endregion
	}
}
