/*
 * A ToolStrip base class that sizes itself and its items from a ToolStripSizeType, switches its
 * items on and off by item type, and opens and positions modal child forms. setToolStripSize is
 * the central step: it picks a font and minimum height and re-applies item layout through
 * SetToolStripItemProperties. It runs from the constructor and once more from OnCreateControl, and
 * again whenever the ToolStripSize setter gets a new value. ChildFormList tracks forms opened
 * through CreateNewChildForm and ShowMessageDialog. Each such form is removed when its FormClosed
 * event reaches HandleChildFormClose through dialog_FormClosed, and SetNativeEnabled also drops
 * dead entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Diagnostics;
using CommonControls.Forms;
using CommonControls.Components;
using CommonControls.Components.ToolStripControlHosts;
using CommonLibrary;



namespace CommonControls.ToolStrips
{
	
	/// <summary>
	/// Base strip whose numeric ToolStripSizeType value is used directly as a pixel height for the
	/// minimum size and for button sizing.
	/// </summary>
	[Designer( typeof( ControlDesigner ) )]
	[ToolStripItemDesignerAvailabilityAttribute( ToolStripItemDesignerAvailability.ToolStrip )]
	public class ToolStripBase : ToolStrip
	{
		#region Members

		/// <summary>
		/// Prefix for every trace message, and also assigned to Name in InitializeComponent.
		/// </summary>
		private const string className = "ToolStripBase";
		/// <summary>
		/// Public default size; the constructor passes ToolStripSizeType.small itself rather than
		/// reading this constant.
		/// </summary>
		public const ToolStripSizeType DEFAULT_TOOL_STRIP_SIZE = ToolStripSizeType.small;
		private ToolStripSizeType toolStripSize;

		/// <summary>
		/// Static, so it is shared by every instance. It starts at extra_large, so the first
		/// instance that sets any other size writes the Critical trace, while later instances using
		/// that same size stay quiet.
		/// </summary>
		private static ToolStripSizeType lastToolStripSizeLogged = ToolStripSizeType.extra_large;

		protected static Point PointZero = new Point( 0, 0 );
		protected static Size SizeZero = new Size( 0, 0 );

		/// <summary>
		/// Font chosen by setToolStripSize and copied onto each item by SetToolStripItemProperties.
		/// </summary>
		protected Font ToolStriplFont;

		/// <summary>
		/// Makes sure OnCreateControl re-applies the size only the first time the control is
		/// created.
		/// </summary>
		private bool initialized;

		/// <summary>
		/// Open child forms and dialogs. It is created in initializeProperties, so it is still null
		/// while the constructor's first setToolStripSize call runs.
		/// </summary>
		protected List<Form> ChildFormList;

		/// <summary>
		/// A single delegate instance, so the same handler is both subscribed on each child form
		/// and available to subclasses.
		/// </summary>
		protected FormClosedEventHandler EventHandlerChildFormClosed;

		#endregion Members

		#region Properties

		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		public virtual ToolStripSizeType ToolStripSize
		{
			get { return (toolStripSize); }
			set
			{
				// Setting the current value again does nothing, so the font and item layout are
				// not rebuilt. OnCreateControl calls setToolStripSize directly to get around this
				// check.
				if( toolStripSize != value )
				{
					setToolStripSize( value );
				}
			}
		}

		/// <summary>
		/// A value of (0,0) means nothing has been saved: LoadLocation skips it and SaveLocation
		/// never stores it.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		protected Point SavedLocation { get; set; }

		#endregion Properties

		#region Constructors

		public ToolStripBase()
		{
			string METHOD_NAME = "::ToolStripBase";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			// This runs before InitializeComponent and initializeProperties. At this point Items
			// is empty, so only the font and minimum size take effect; item layout waits for
			// OnCreateControl.
			setToolStripSize( ToolStripSizeType.small );

			InitializeComponent();
			initializeProperties();
		}

		#endregion

		#region Methods

		#region Public Methods

		public virtual void Disable()
		{
			string METHOD_NAME = "::Disable";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			// Each item takes the first branch its type matches, so the order of these type tests
			// decides which handling applies.
			foreach( ToolStripItem tsi in this.Items )
			{
				// All Label() child controls.
				if( tsi is ToolStripLabel )
				{
					// Labels are deliberately left enabled while the rest of the strip is
					// disabled.
					SetControlEnableState( tsi, true );
				}
				// Default State for all ToolStripControlHostPictureBoxBinaryState() child controls.
				else if( tsi is ToolStripControlHostPictureBoxBinaryState )
				{
					( tsi as ToolStripControlHostPictureBoxBinaryState ).State = false;
					// The binary-state picture box is reset to its false state before it is
					// disabled.
					SetControlEnableState( tsi, false );
				}
				// Call disable for all ToolStripControlHostBase() child controls.
				else if( tsi is ToolStripControlHostBase )
				{
					( tsi as ToolStripControlHostBase ).Disable();
				}
				// Disable all other child controls.
				else
				{
					SetControlEnableState( tsi, false );
				}
			}

		} // End of Disable()

		public virtual void Enable()
		{
			string METHOD_NAME = "::Enable";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			foreach( ToolStripItem tsi in this.Items )
			{
				// Call enable for all ToolStripControlHostBase() child controls.
				if( tsi is ToolStripControlHostBase )
				{
					// The item itself is enabled first, and then the host's own Enable runs.
					SetControlEnableState( tsi, true );
					( tsi as ToolStripControlHostBase ).Enable();
				}
				// Enable all other child controls.
				else
				{
					SetControlEnableState( tsi, true );
				}
			}

		} // End of Enable()

		public virtual void SetNativeEnabled( bool enabled )
		{
			string METHOD_NAME = "::SetNativeEnabled";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			// A null or empty list is a no-op.
			if( ChildFormList == null ||  ChildFormList.Count <= 0 )
			{
				return;
			}

			// The loop runs from the end so that RemoveAt does not shift entries that have not yet
			// been visited.
			for( int i = ( ChildFormList.Count - 1 ); i >= 0; i-- )
			{
				// Disposed or null forms are pruned rather than being forwarded the call.
				if( ChildFormList[ i ] == null || ChildFormList[ i ].IsDisposed )
				{
					ChildFormList.RemoveAt( i );
				}
				else
				{
					var childForm = ( ChildFormList[ i ] as IFormBase );
					if( childForm != null )
					{
						childForm.SetNativeEnabled( enabled );
					}
					else
					{
						// Forms that don't implement IFormBase cannot take the call, so they are
						// dropped from the list as well.
						ChildFormList.RemoveAt( i );
					}
				}
			}

		} // End of SetNativeEnabled()

		public virtual void LoadSettings()
		{
			string METHOD_NAME = "::LoadSettings";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			try
			{
				// The stored setting is cast to the enum and goes through the property setter, so
				// an unchanged value causes no relayout. Any exception from reading the setting is
				// logged as a warning and the current size is kept.
				ToolStripSize = (ToolStripSizeType)Properties.Settings.Default.SettingToolStripSize;
			}
			catch( Exception ex )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning,
					4, className + METHOD_NAME + ": " + ex.ToString() );
			}

		} // End of LoadSettings()

		public virtual void SaveSettings()
		{
			string METHOD_NAME = "::SaveSettings";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			throw new NotImplementedException( className + METHOD_NAME );

		} // End of SaveSettings()

		public virtual void LoadLocation()
		{
			string METHOD_NAME = "::LoadLocation";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			// The Location is still restored when the strip is hidden; only a warning is logged.
			if( this.Visible == false )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning,
					4, className + METHOD_NAME );
			}

			if( SavedLocation != PointZero )
			{
				this.Location = SavedLocation;
			}

		} // End of LoadLocation()

		public virtual void SaveLocation()
		{
			string METHOD_NAME = "::SaveLocation: ";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			// A strip sitting at (0,0) is not saved, because (0,0) is the "nothing saved" marker.
			if( this.Location != PointZero )
			{
				SavedLocation = Location;

				string message = string.Empty;
				if( SavedLocation.Y > 40 )
				{
					message = ", savedLocation.Y > 40";
				}
			}

		} // End of SaveLocation()

		#endregion

		#region Protected Methods

		/// <summary>
		/// The type needs a public parameterless constructor for Activator, and the cast throws if
		/// the type is not a Form. The form is registered, hooked for close, and positioned, but
		/// the caller still has to show it.
		/// </summary>
		protected Form CreateNewChildForm( Type formType )
		{
			string METHOD_NAME = "::CreateNewChildForm";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			Form newForm = (Form)Activator.CreateInstance( formType );
			if( ChildFormList != null && !ChildFormList.Contains( newForm ) )
			{
				ChildFormList.Add( newForm );
			}
			newForm.FormClosed += EventHandlerChildFormClosed;
			SetChildFormStartPosition( newForm );

			return newForm;

		} // End of CreateNewChildForm()

		protected virtual void SetToolStripItemProperties( ToolStripItem item )
		{
			string METHOD_NAME = "::SetToolStripItemProperties";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			if( item == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Error,
				2, className + METHOD_NAME + ": item == null" );
				return;
			}

			item.Anchor = AnchorStyles.Left;
			item.Font = this.ToolStriplFont;

			// Margin grows by one pixel for each full 28 units of the size value. For example, a
			// value of 32 gives 1 + 32/28 = 2, and a value of 56 gives 1 + 2 = 3.
			int leftMargin = ( 1 + (int)this.ToolStripSize / 28 );

			if( item is ToolStripControlHostBase )
			{
				ToolStripControlHostBase cItem = item as ToolStripControlHostBase;
				// Host controls get the size passed through and lay themselves out, instead of
				// receiving margins here.
				cItem.ToolStripSize = this.ToolStripSize;
			}
			else if( item is ToolStripButton )
			{
				ToolStripButton cItem = item as ToolStripButton;
				cItem.AutoSize = false;

				// There is no right margin, so buttons sit spaced only by their left margin.
				cItem.Margin = new Padding( leftMargin, leftMargin, 0, leftMargin );
				cItem.Padding = new Padding( 0 );

				// The button is a square that fills the strip height less its top and bottom
				// margins. For a size value of 32 with a margin of 2, that is 32 - (2 + 2) = 28,
				// giving a 28x28 button.
				int buttonSize = (int)ToolStripSize - cItem.Margin.Vertical;
				cItem.Size = new Size( buttonSize, buttonSize );
				cItem.BackgroundImageLayout = ImageLayout.Stretch;
			}
			else // all other
			{
				item.AutoSize = true;
				item.Margin = new Padding( leftMargin, leftMargin, 0, leftMargin );
				item.Padding = new Padding( 0 );
			}

		} // End of SetToolStripItemProperties()

		protected virtual Size GetMinimumSize()
		{
			string METHOD_NAME = "::GetMinimumSize";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			// Only the height is constrained; width 0 leaves the minimum width free.
			return new Size( 0, (int)this.toolStripSize );

		} // End of GetMinimumSize()

		protected virtual Size GetSize()
		{
			string METHOD_NAME = "::GetSize";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			// The constraint passed to GetPreferredSize is the parent's size when both its
			// dimensions are positive, and 1000x1000 otherwise.
			Size size = new Size ( 1000, 1000 );
			if( this.Parent != null && this.Parent.Width > 0 && this.Parent.Height > 0 ) 
			{
				size = this.Parent.Size;
			}

			// Width starts from the grip plus the non-display chrome, then each item adds its
			// preferred width and horizontal margin. For example, a grip of 4, chrome of 2 and two
			// items of 30 with margin 2 give 4 + 2 + 32 + 32 = 70.
			int width = GripRectangle.Width + ( this.Width - this.DisplayRectangle.Width );

			foreach( ToolStripItem item in this.Items )
			{
				var preferred = item.GetPreferredSize( size );
				int itemWidth = preferred.Width;
				int itemMargin = item.Margin.Horizontal;
				width += ( itemWidth + itemMargin );
			}

			// Only the width is computed; the current height is returned unchanged.
			return new Size( width, this.Height );

		} // End of GetSize()

		protected bool GetControlEnableState( ToolStripItem item )
		{
			string METHOD_NAME = "::GetControlEnableState";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			if( item == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning,
					4, className + METHOD_NAME + ": toolStripItem == null" );
				// A null item reads as disabled.
				return false;
			}

			return item.Enabled;

		} // End of GetControlEnableState()

		protected void SetControlEnableState( ToolStripItem item, bool state )
		{
			string METHOD_NAME = "::SetControlEnableState";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			// Null or disposed items are skipped silently, without the warning the other helpers
			// log.
			if( item == null || item.IsDisposed )
			{
				return;
			}

			try
			{
				// The value is written only when it differs. Any exception from the setter is
				// logged as a warning and swallowed.
				if( item.Enabled != state )
				{
					item.Enabled = state;
				}
			}
			catch( Exception exception )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning,
					4, className + METHOD_NAME + ": " + exception.Message );
				return;
			}

		} // End of SetControlEnableState()

		protected void SetControlEnableState( ToolStrip item, bool state )
		{
			string METHOD_NAME = "::SetControlEnableState";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			if( item == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning,
					4, className + METHOD_NAME + ": item == null" );
				return;
			}

			if( item.Enabled != state )
			{
				item.Enabled = state;
			}

		} // End of SetControlEnableState()

		protected void SetControlText( ToolStripItem item, string text )
		{
			string METHOD_NAME = "::SetControlText";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			if( item == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning,
					4, className + METHOD_NAME + ": item == null" );
				return;
			}

			if( item.Text != text )
			{
				item.Text = text;
			}

		} // End of SetControlText()

		protected bool GetControlVisibleState( ToolStripItem item )
		{
			string METHOD_NAME = "::GetControlVisibleState";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			if( item == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning,
					4, className + METHOD_NAME + ": item == null" );
				// A null item reads as not visible.
				return false;
			}

			return item.Visible;

		} // End of GetControlVisibleState()

		protected void SetControlVisibleState( ToolStripItem item, bool state )
		{
			string METHOD_NAME = "::SetControlVisibleState";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			if( item == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning,
					4, className + METHOD_NAME + ": item == null" );
				return;
			}

			if( item.Visible != state )
			{
				item.Visible = state;
			}

		} // End of SetControlVisibleState()

		protected void SetControlVisibleState( ToolStrip item, bool state )
		{
			string METHOD_NAME = "::SetControlVisibleState";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			if( item == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning,
					4, className + METHOD_NAME + ": item == null" );
				return;
			}

			if( item.Visible != state )
			{
				item.Visible = state;
			}

		} // End of SetControlVisibleState()

		protected Image ResizeImage( Image img, int percentage )
		{
			int orignalWidth = img.Width;
			int OriginalHeight = img.Height;

			// Scales both sides by the same factor and truncates. For example, 50 on a 200x100
			// image gives 100x50. A percentage small enough to truncate a side to 0 makes the
			// Bitmap constructor throw ArgumentException.
			float percent = percentage / 100f;

			int newWidth = (int)( orignalWidth * percent );
			int newHeight = (int)( OriginalHeight * percent ); 

			Bitmap newImage = new Bitmap( newWidth, newHeight );
			using( Graphics thumbGraph = Graphics.FromImage( newImage ) )
			{
				thumbGraph.DrawImage( img, 0, 0, newWidth, newHeight );
			}
			// A new bitmap is returned while the source image is left untouched; the caller owns
			// and disposes both.
			return newImage;

		} // End of ResizeImage()

		protected DialogResult ShowWarningDialog( string message )
		{
			string METHOD_NAME = "::ShowWarningDialog";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			string caption = "Warning";
			MessageBoxIcon icon = MessageBoxIcon.Warning;
			MessageBoxButtons buttons = MessageBoxButtons.OKCancel;

			// Instruction text is appended on a new line, and the OK/Cancel result is handed back
			// unchanged.
			DialogResult dialogResult = ShowMessageDialog( message + System.Environment.NewLine +
				"Press OK to continue or Cancel to quit.", caption, buttons, icon );

			return dialogResult;

		} // End of ShowWarningDialog()

		protected virtual DialogResult ShowErrorDialog( string message )
		{
			string METHOD_NAME = "::ShowErrorDialog";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			string caption = "Error";
			MessageBoxIcon icon = MessageBoxIcon.Error;
			MessageBoxButtons buttons = MessageBoxButtons.OK;

			DialogResult dialogResult = ShowMessageDialog( message, caption, buttons, icon );

			return dialogResult;

		} // End of ShowErrorDialog()

		protected DialogResult ShowNotImplementedDialog()
		{
			string METHOD_NAME = "::ShowNotImplementedDialog";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			string caption = "Not Implemented";
			string message = "Not Implemented";
			MessageBoxIcon icon = MessageBoxIcon.Error;
			MessageBoxButtons buttons = MessageBoxButtons.OK;

			DialogResult dialogResult = ShowMessageDialog( message, caption, buttons, icon );

			return dialogResult;

		} // End of ShowNotImplementedDialog()

		protected Point GetChildFormCenterLocation( Form owner, Size childFormSize )
		{
			string METHOD_NAME = "::GetChildFormCenterLocation";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			if( owner == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning,
					4, className + METHOD_NAME + ": owner == null" );
				// Without an owner, the child is centred on the primary screen's working area,
				// using only its width and height.
				return new Point( ( Screen.PrimaryScreen.WorkingArea.Width - childFormSize.Width ) / 2,
					( Screen.PrimaryScreen.WorkingArea.Height - childFormSize.Height ) / 2 );
			}

			// Centres the child over the owner. For example, an owner at (100,50) sized 800x600
			// and a 400x300 child give (100 + 200, 50 + 150) = (300,200). A child larger than the
			// owner gets negative offsets and starts above and left of it.
			int calculatedWidth = ( owner.Width - childFormSize.Width ) / 2;
			int calculatedHeight = ( owner.Height - childFormSize.Height ) / 2;
			Point calculatedLocation = new Point( owner.Location.X + calculatedWidth, owner.Location.Y + calculatedHeight );

			return calculatedLocation;

		} // End of GetChildFormCenterLocation()

		protected void SetChildFormStartPosition( Form form )
		{
			string METHOD_NAME = "::SetChildFormStartPosition";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			// The owner is whatever form hosts this strip. If the strip is not on a form, the
			// child falls back to screen centring.
			form.Owner = this.FindForm();
			if( form.Owner == null )
			{
				form.StartPosition = FormStartPosition.CenterScreen;
			}
			else
			{
				// Manual is required so that the computed Location is used instead of being
				// overridden by the start position.
				form.StartPosition = FormStartPosition.Manual;
				form.Location = GetChildFormCenterLocation( form.Owner, form.Size );
			}

		} // End of SetChildFormStartPosition()

		protected DialogResult ShowMessageDialog( string message, string caption,
			MessageBoxButtons buttons, MessageBoxIcon icon )
		{
			string METHOD_NAME = "::ShowMessageDialog";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			// The final false is the constructor flag that the ref overload below sets to true.
			MessageDialog dialog = new MessageDialog( message, caption, buttons, icon, false );
			if( ChildFormList != null && !ChildFormList.Contains( dialog ) )
			{
				ChildFormList.Add( dialog );
			}
			dialog.FormClosed += EventHandlerChildFormClosed;
			SetChildFormStartPosition( dialog );

			// ShowDialog is modal. By the time it returns, FormClosed has already taken the dialog
			// out of ChildFormList, so disposing it afterwards leaves no stale entry.
			DialogResult dialogResult = dialog.ShowDialog();
			dialog.Dispose();
			dialog = null;

			return dialogResult;

		} // End of ShowMessageDialog()

		protected DialogResult ShowMessageDialog( string message, string caption,
			MessageBoxButtons buttons, MessageBoxIcon icon, ref bool showThisDialog )
		{
			string METHOD_NAME = "::ShowMessageDialog";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			MessageDialog dialog = new MessageDialog( message, caption, buttons, icon, true );
			if( ChildFormList != null && !ChildFormList.Contains( dialog ) )
			{
				ChildFormList.Add( dialog );
			}
			dialog.FormClosed += EventHandlerChildFormClosed;
			SetChildFormStartPosition( dialog );

			DialogResult dialogResult = dialog.ShowDialog();
			// ShowThisDialog has to be read before Dispose, and it is copied back to the caller
			// through the ref parameter.
			showThisDialog = dialog.ShowThisDialog;
			dialog.Dispose();
			dialog = null;

			return dialogResult;

		} // End of ShowMessageDialog()

		protected virtual void HandleChildFormClose( object sender, FormClosedEventArgs e )
		{
			string METHOD_NAME = "::HandleChildFormClose";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			// The sender is matched as a Form; a sender that isn't in the list is ignored.
			if( ChildFormList != null && ChildFormList.Contains( sender as Form ) )
			{
				ChildFormList.Remove( sender as Form );
			}

		} // End of HandleChildFormClose()

		#endregion

		#region Private Methods

		protected override void OnCreateControl()
		{
			string METHOD_NAME = "::OnCreateControl";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			base.OnCreateControl();

			// The first creation re-applies the current size so that items present by then, which
			// the constructor's call could not see, get their font, margins and sizes.
			if( !initialized )
			{
				initialized = true;
				setToolStripSize( ToolStripSize );
			}

		} // End of OnCreateControl()

		private void initializeProperties()
		{
			string METHOD_NAME = "::initializeProperties";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			// On OS major versions below 6, the system renderer is used instead of the default
			// one.
			if( Environment.OSVersion.Version.Major < 6 )
			{
				this.RenderMode = ToolStripRenderMode.System;
			}

			this.initialized = false;

			this.SavedLocation = new Point(0,0);
			
			this.ChildFormList = new List<Form>();

			// The private handler forwards to the virtual HandleChildFormClose, so subclasses can
			// change how closing is handled without re-subscribing.
			this.EventHandlerChildFormClosed = dialog_FormClosed;

		} // End of initializeProperties()

		private void setToolStripSize( ToolStripSizeType value )
		{
			string METHOD_NAME = "::setToolStripSize";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			toolStripSize = value;
			// Minimum height follows the new size before the font and items are updated.
			this.MinimumSize = GetMinimumSize();

			// A value outside these four cases leaves the previous font in place.
			switch( toolStripSize )
			{
				case ToolStripSizeType.small:
				{
					ToolStriplFont = new Font( "Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ( (byte)( 0 ) ) );
					break;
				}
				case ToolStripSizeType.medium:
				{
					ToolStriplFont = new Font( "Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, ( (byte)( 0 ) ) );
					break;
				}
				case ToolStripSizeType.large:
				{
					ToolStriplFont = new Font( "Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, ( (byte)( 0 ) ) );
					break;
				}
				case ToolStripSizeType.extra_large:
				{
					ToolStriplFont = new Font( "Microsoft Sans Serif", 14.25f, FontStyle.Regular, GraphicsUnit.Point, ( (byte)( 0 ) ) );
					break;
				}
			}

			if( lastToolStripSizeLogged != toolStripSize )
			{
				lastToolStripSizeLogged = toolStripSize;
				Debugging.TRACE_EVENT( TraceEventType.Critical,
					8, className + METHOD_NAME + ": font = " + toolStripSize.ToString() );
			}

			// Every existing item is relaid out with the new font and size; items added later only
			// get this treatment when the size changes again or at first creation.
			foreach( ToolStripItem item in this.Items )
			{
				SetToolStripItemProperties( item );
			}

		} // End of setToolStripSize()

		private void dialog_FormClosed( object sender, FormClosedEventArgs e )
		{
			string METHOD_NAME = "::dialog_FormClosed";
			Debugging.TRACE_EVENT( TraceEventType.Verbose,
				16, className + METHOD_NAME );

			HandleChildFormClose( sender, e );

		} // End of dialog_FormClosed()

		#endregion

		#endregion Methods


		#region Component Designer generated code

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; forms in ChildFormList are not
			// touched.
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The strip is set to size itself automatically with no outer margin or inner padding.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.SuspendLayout();
			// 
			// ToolStripBase
			// 
			this.AutoSize = true;
			this.Margin = new System.Windows.Forms.Padding( 0 );
			this.Padding = new System.Windows.Forms.Padding( 0 );
			this.Name = className;
			this.ResumeLayout( false );

		} // End of InitializeComponent()

		#endregion

	}
}
