/*
 * Provides a base window that tracks the forms it opens, positions them centred over itself and
 * shows modal message, warning, help and close-confirmation dialogs. Every child made through the
 * Create and Show helpers goes into ChildFormList, is owned by this form and gets the shared
 * FormClosed handler, which removes it from the list again. SetNativeEnabled flips the Win32
 * disabled style on this window and then recurses into each child that implements IFormBase.
 * WndProc keeps Maximized current, and SaveSettings and LoadSettings store and restore it with
 * position and size. Dispose runs the private dispose step first, which can restart the
 * application when Restarting is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using CommonControls.MenuStrips;
using CommonControls.Properties;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using CommonLibrary;
using System.Collections.Generic;
using System.Linq;
using CommonControls.MenuStrips;

namespace CommonControls.Forms
{
    public class FormBase : Form, IFormBase
    {
        #region Constants
        /// <summary>
        /// Prefix for every trace message, combined with a per-method name such as "::Disable".
        /// </summary>
        private const string className = "FormBase";
        /// <summary>
        /// Default for WarningOnFormClosingEnabled, shared by its DefaultValue attribute, its Reset
        /// method and its ShouldSerialize check.
        /// </summary>
        private const bool DEFAULT_WARNING_ON_FORM_CLOSING_ENABLED = false;
        private const int GWL_STYLE = -16;
        private const int WS_DISABLED = 0x8000000;
        /// <summary>
        /// Treated by LoadSettings as "nothing saved", so a stored position of (0,0) or size of 0x0
        /// is never applied.
        /// </summary>
        protected static Point PointZero = new Point(0, 0);
        protected static Size SizeZero = new Size(0, 0);

        #endregion //Constants

        #region Variables

        /// <summary>
        /// Set by dispose just before Application.Restart, so a second pass through dispose does
        /// not restart again.
        /// </summary>
        private bool restarted;
        /// <summary>
        /// The one help dialog that may be open; ShowHelpDialog reuses it while it is alive and
        /// HandleChildFormClose disposes it and sets it to null when it closes.
        /// </summary>
        private MessageDialogHelp helpDialog;

        protected bool LeftMouseButtonIsDown;
        private ToolStrip mainToolStrip;
        /// <summary>
        /// Open child forms and dialogs; entries are added by the Create and Show helpers, removed
        /// on FormClosed, and walked by SetNativeEnabled.
        /// </summary>
        protected List<Form> ChildFormList;
        /// <summary>
        /// One delegate instance shared by all children so the same handler is attached to and
        /// found on each; it is created in initializeProperties.
        /// </summary>
        protected FormClosedEventHandler EventHandlerChildFormClosed;
        /// <summary>
        /// Created in InitializeComponent; AddControl puts controls here, and Enable and Disable
        /// toggle this panel rather than the form itself.
        /// </summary>
        protected Panel PanelMain;

        #endregion //Variables

        #region Properties

        /// <summary>
        /// Set by OnFormClosing to true only after the base event has run and the close was not
        /// cancelled.
        /// </summary>
        protected bool IsFormClosing
        {
            get; set;
        }
        /// <summary>
        /// While true, ShowCancelClosingDialog skips the exit warning and dispose calls
        /// Application.Restart.
        /// </summary>
        public bool Restarting
        {
            get; set;
        }
        /// <summary>
        /// Hides the base Controls only to carry designer attributes; Content serialization makes
        /// the designer write out the child controls themselves.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new Control.ControlCollection Controls
        {
            get { return base.Controls; }
        }

        [Description("The message displayed when help button is pressed")]
        [Category("Values")]
        [DefaultValue("")]
        protected string HelpMessage
        {
            get; set;
        }

        [Description("Title of the help dialog box")]
        [Category("Values")]
        [DefaultValue("")]
        protected string HelpTitle
        {
            get; set;
        }

        [Description("Show Warning When Form Closing")]
        [Category("Values")]
        [DefaultValue(DEFAULT_WARNING_ON_FORM_CLOSING_ENABLED)]
        protected bool WarningOnFormClosingEnabled
        {
            get; set;
        }

        /// <summary>
        /// Tracked by WndProc from system commands and read by SaveSettings, instead of reading
        /// WindowState when saving.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected bool Maximized
        {
            get; set;
        }

        [DefaultValue("")]
        [TypeConverter(typeof(ReferenceConverter))]
        public new MenuStrip MainMenuStrip
        {
            get
            {
                return base.MainMenuStrip;
            }
            set
            {
                if (base.MainMenuStrip != value)
                {
                    setMainMenuStrip(value);
                }
            }
        }

        [DefaultValue("")]
        [TypeConverter(typeof(ReferenceConverter))]
        public ToolStrip MainToolStrip
        {
            get
            {
                return mainToolStrip;
            }
            set
            {
                // Assigning the same strip again is skipped, so the subscribe hooks never run
                // twice for one strip.
                if (mainToolStrip != value)
                {
                    setMainToolStrip(value);
                }
            }
        }
        #endregion //Properties

        #region Constructors

        /// <summary>
        /// InitializeComponent must run before initializeProperties because PanelMain is created
        /// there, and the list and close handler must exist before any child form is created.
        /// </summary>
        public FormBase()
        {
            string method = "::FormBase";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            IsFormClosing = false;

            InitializeComponent();
            initializeProperties();
        }

        #endregion //Constructors

        #region Methods
        #region Public Methods

        public virtual void AddControl(Control control)
        {
            string method = "::Enable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            if (control != null)
            {
                PanelMain.Controls.Add(control);
            }
        }

        public virtual void Disable()
        {
            string method = "::Disable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            SetControlEnableState(PanelMain, false);
        }

        public virtual void Enable()
        {
            string method = "::Enable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            SetControlEnableState(PanelMain, true);
        }

        /// <summary>
        /// Changes only the native window style and leaves Control.Enabled untouched, so the window
        /// stops taking input while its controls keep their enabled look. Reading Handle creates
        /// the window handle if it does not exist yet.
        /// </summary>
        public virtual void SetNativeEnabled(bool enabled)
        {
            string method = "::SetNativeEnabled";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            // Clears the WS_DISABLED bit and then sets it again only when disabling; for example,
            // a style of 0x18000000 with enabled true becomes 0x10000000, and with enabled false
            // stays 0x18000000.
            SetWindowLong(this.Handle, GWL_STYLE,
                (GetWindowLong(this.Handle, GWL_STYLE) & ~WS_DISABLED) | (enabled ? 0 : WS_DISABLED));

            //inform all child forms of native enable state changes
            if (ChildFormList != null && ChildFormList.Count > 0)
            {
                // Walks backwards so RemoveAt does not shift an entry that has not been visited
                // yet.
                for (int i = ChildFormList.Count - 1; i >= 0; --i)
                {
                    if (ChildFormList[i] == null || ChildFormList[i].IsDisposed)
                    {
                        ChildFormList.RemoveAt(i);
                        continue; //not valid - remove list - continue
                    }

                    // Children that do not implement IFormBase are dropped from the list, so later
                    // passes and closes no longer see them.
                    IFormBase childForm = ChildFormList[i] as IFormBase;
                    if (childForm == null)
                    {
                        ChildFormList.RemoveAt(i);
                        continue; //not valid - remove list - continue
                    }

                    //call this again
                    childForm.SetNativeEnabled(enabled);

                }
            }
        }
       
        #endregion //Public Methods

        #region Private Methods
        
        /// <summary>
        /// The type needs a public parameterless constructor and must derive from Form, or
        /// CreateInstance or the cast throws before anything is added to the list.
        /// </summary>
        protected Form CreateNewChildForm(System.Type formType)
        {
            string method = "::CreateNewChildForm";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            Form form = (Form)Activator.CreateInstance(formType);

            // The form is listed and hooked before it is shown, so its FormClosed always reaches
            // HandleChildFormClose and removes it again.
            if (ChildFormList != null && !ChildFormList.Contains(form))
            {
                ChildFormList.Add(form);
            }

            form.Owner = FindForm();
            form.FormClosed += EventHandlerChildFormClosed;

            SetChildFormStartPosition(form);

            //setting child forms to disable on open
            if (form is DeviceFormMain)
            {
                ((DeviceFormMain)form).ChildForm = true;
            }

            return form;
        }

        /// <summary>
        /// Works like CreateNewChildForm for a progress dialog built from a title, an abort flag
        /// and a final count; the dialog is returned unshown.
        /// </summary>
        protected DialogProgress CreateNewChildDialogProgress(string title, bool allowAbort, int countFinal)
        {
            string method = "::CreateNewChildDialogProgress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            DialogProgress dialog = new DialogProgress(title, allowAbort, countFinal);
            
            if (ChildFormList != null && !ChildFormList.Contains(dialog))
            {
                ChildFormList.Add(dialog);
            }

            dialog.Owner = FindForm();
            dialog.FormClosed += EventHandlerChildFormClosed;

            SetChildFormStartPosition(dialog);

            return dialog;
        }

        /// <summary>
        /// Centres a child of the given size over this form in screen coordinates; a form 800x600
        /// at (100,50) with a 400x300 child gives offsets 200 and 150, so (300,200). A child larger
        /// than this form gets negative offsets and sits left of or above it.
        /// </summary>
        protected Point GetChildFormCenterLocation(Size childFormSize)
        {
            string method = "::GetChildFormCenterLocation";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            int leftPosition = (this.Width - childFormSize.Width) / 2;
            int topPosition = (this.Height - childFormSize.Height) / 2;

            Point point = new Point(Location.X + leftPosition, Location.Y + topPosition);
            return point;
        }

        /// <summary>
        /// Null items are logged as a warning and ignored; the property is assigned only when it
        /// differs from the requested state.
        /// </summary>
        protected void SetControlEnableState(ToolStripItem toolStripItem, Boolean state)
        {
            string method = "::SetControlEnableState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            if (toolStripItem == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceMessages.Monitor, className + method + ": toolStripItem == null");
                return;
            }

            if (toolStripItem.Enabled != state)
            {
                toolStripItem.Enabled = state;
            }
        }

        protected void SetControlEnableState(Control control, Boolean state)
        {
            string method = "::SetControlEnableState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            if (control == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceMessages.Monitor, className + method + ": control == null");
                return;
            }

            if (control.Enabled != state)
            {
                control.Enabled = state;
            }
        }

        /// <summary>
        /// Same pattern as SetControlEnableState for the Text of a tool strip item: null is logged
        /// and ignored, and an equal text is not assigned again.
        /// </summary>
        protected void SetControlText(ToolStripItem toolStripItem, String text)
        {
            string method = "::SetControlText";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            if (toolStripItem == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceMessages.Monitor, className + method + ": toolStripItem == null");
                return;
            }

            if (toolStripItem.Text != text)
            {
                toolStripItem.Text = text;
            }
        }

        protected void SetControlText(Control control, String text)
        {
            string method = "::SetEnableState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            if (control == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceMessages.Monitor, className + method + ": control == null");
                return;
            }

            if (control.Text != text)
            {
                control.Text = text;
            }
        }

        /// <summary>
        /// The four Set overloads for ToolStripItem and Control have the same shape, since the two
        /// types share no common base with these properties.
        /// </summary>
        protected void SetControlVisibleState(ToolStripItem toolStripItem, bool state)
        {
            string method = "::SetControlVisibleState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            if (toolStripItem == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceMessages.Monitor, className + method + ": toolStripItem == null");
                return;
            }

            if (toolStripItem.Visible != state)
            {
                toolStripItem.Visible = state;
            }
        }

        protected void SetControlVisibleState(Control control, bool state)
        {
            string method = "::SetControlVisibleState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            if (control == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceMessages.Monitor, className + method + ": control == null");
                return;
            }

            if (control.Visible != state)
            {
                control.Visible = state;
            }
        }

        /// <summary>
        /// Scales both sides by the same percentage and truncates to whole pixels; 640x480 at 50
        /// gives 320x240. A side that becomes 0 makes the Bitmap constructor throw. The caller owns
        /// the returned bitmap, and img is not disposed here.
        /// </summary>
        protected System.Drawing.Image ResizeImage(Image img, int percentage)
        {
            int width = img.Width;
            int height = img.Height;

            // Calculate the ratio
            float ratio = percentage / 100f;

            // Use that ratio to set the new width and height
            int newWidth = (int)(width * ratio);
            int newHeight = (int)(height * ratio);

            // Create a new Bitmap with the desired width and height
            Bitmap newImage = new Bitmap(newWidth, newHeight);

            // Use a using statement to ensure proper disposal of the Graphics object
            using (Graphics g = Graphics.FromImage(newImage))
            {
                // Draw the original image onto the new Bitmap
                g.DrawImage(img, 0, 0, newWidth, newHeight);
            }

            return newImage;
        }

        protected override void OnHelpButtonClicked(CancelEventArgs e)
        {
            string method = "::OnHelpButtonClicked";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            base.OnHelpButtonClicked(e);

            // The base ShowHelpDialog always returns false, so the click is left uncancelled
            // unless an override returns true.
            e.Cancel = ShowHelpDialog();
        }

        protected virtual bool ShowHelpDialog()
        {
            string method = "::ShowHelpDialog";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            // Only one help dialog exists at a time: a live one is brought to the front, and a new
            // one is built only after the old one was closed and disposed.
            if (helpDialog == null || helpDialog.IsDisposed)
            {
                MessageBoxIcon icon = MessageBoxIcon.Asterisk;
                MessageBoxButtons buttons = MessageBoxButtons.OK;

                helpDialog = new MessageDialogHelp(HelpMessage, HelpTitle, buttons, icon);

                if (ChildFormList != null && !ChildFormList.Contains(helpDialog))
                {
                    ChildFormList.Add(helpDialog);
                }

                helpDialog.Owner = this.FindForm();
                helpDialog.FormClosed += EventHandlerChildFormClosed;
                helpDialog.MaximumSize = new Size(1000, 1000);

                SetChildFormStartPosition(helpDialog);

                // Shown modeless with Show, so this method returns while the help dialog stays
                // open.
                helpDialog.Show();
            }
            else
            {
                helpDialog.BringToFront();
            }

            return false;
        }

        /// <summary>
        /// Returns true when closing should be cancelled; with the warning turned off or a restart
        /// in progress it always lets the close go ahead.
        /// </summary>
        protected virtual bool ShowCancelClosingDialog()
        {
            string method = "::ShowCancelClosingDialog";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            if (!WarningOnFormClosingEnabled || Restarting)
            {
                return false;
            }

            return ShowCancelClosingDialog(
                StringResourceManager.Instance.ExitApplication,
                StringResourceManager.Instance.ExitWarning);
        }

        /// <summary>
        /// Shows a Yes/No warning with a "show this again" choice, but only while the user setting
        /// allows it. Yes lets the close proceed and saves the changed choice; any other answer
        /// cancels. The choice is stored only on Yes.
        /// </summary>
        protected bool ShowCancelClosingDialog(string caption, string message)
        {
            string method = "::ShowCancelClosingDialog";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            bool cancel = false;
            try
            {
                bool dialogShowMessage = CommonControls.Properties.Settings.Default.SettingShowWarningWhenClosing;
                if (dialogShowMessage)
                {
                    MessageBoxIcon icon = MessageBoxIcon.Warning;
                    MessageBoxButtons buttons = MessageBoxButtons.YesNo;

                    DialogResult result = ShowMessageDialog(message, caption, buttons, icon, ref dialogShowMessage);
                    if (result == DialogResult.Yes)
                    {
                        if (CommonControls.Properties.Settings.Default.SettingShowWarningWhenClosing != dialogShowMessage)
                        {
                            CommonControls.Properties.Settings.Default.SettingShowWarningWhenClosing = dialogShowMessage;
                            CommonControls.Properties.Settings.Default.Save();
                        }
                    }
                    else
                    {
                        cancel = true;
                    }
                    
                }
            }
            catch (System.Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceMessages.ExceptionCaught, className + method + ": " + e.ToString());
            }

            return cancel;
        }

        protected DialogResult ShowSaveDataDialog(string message)
        {
            string method = "::ShowSaveDataDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            string caption = StringResourceManager.Instance.DataModified;
            MessageBoxIcon icon = MessageBoxIcon.Warning;
            MessageBoxButtons buttons = MessageBoxButtons.YesNoCancel;

            DialogResult result = ShowMessageDialog(message, caption, buttons, icon);

            return result;
        }

        protected DialogResult ShowWarningDialog(string message)
        {
            string method = "::ShowWarningDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);


            string caption = StringResourceManager.Instance.Warning;
            MessageBoxIcon icon = MessageBoxIcon.Warning;
            MessageBoxButtons buttons = MessageBoxButtons.OKCancel;

            // The message gets a new line and the standard OK/Cancel hint appended, so callers
            // pass only the specific warning text.
            DialogResult result = ShowMessageDialog(message + Environment.NewLine + StringResourceManager.Instance.PressOKToContinueOrCancelToQuit, caption, buttons, icon);

            return result;
        }

        protected virtual DialogResult ShowErrorDialog(string message)
        {
            string method = "::ShowErrorDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);


            string caption = StringResourceManager.Instance.Error;
            MessageBoxIcon icon = MessageBoxIcon.Error;
            MessageBoxButtons buttons = MessageBoxButtons.OK;

            DialogResult result = ShowMessageDialog(message, caption, buttons, icon);

            return result;
        }

        protected DialogResult ShowNotImplementedDialog()
        {
            string method = "::ShowNotImplementedDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);


            // The same resource string serves as both caption and message.
            string caption = StringResourceManager.Instance.NotImplemented;
            string message = StringResourceManager.Instance.NotImplemented;
            MessageBoxIcon icon = MessageBoxIcon.Error;
            MessageBoxButtons buttons = MessageBoxButtons.OK;

            DialogResult result = ShowMessageDialog(message, caption, buttons, icon);

            return result;
        }

        /// <summary>
        /// A saved size or position equal to zero is treated as unset and the designer values are
        /// kept; the maximized flag is applied last, so the window keeps the restored bounds
        /// underneath. Any settings failure is logged and the defaults stay.
        /// </summary>
        protected virtual void LoadSettings()
        {
            string method = "::LoadSettings";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            Point point;
            Size size;
            try
            {
                point = Settings.Default.SettingFormMainPosition;
                size = Settings.Default.SettingFormMainSize;

                if (size != SizeZero) Size = size;
                if (point != PointZero) Location = point;

                Maximized = Settings.Default.SettingFormMainMaximized;
                if (Maximized) WindowState = FormWindowState.Maximized;

            }
            catch (System.Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceMessages.ExceptionCaught, className + method + ": Error loading settings: " + e.ToString());
            }
        }

        protected virtual void SaveSettings()
        {
            string method = "::SaveSettings";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);
            try
            {
                // Maximized comes from the field that WndProc updates, not from WindowState at
                // save time.
                Settings.Default.SettingFormMainMaximized = Maximized;
                Settings.Default.SettingFormMainPosition = Location;
                Settings.Default.SettingFormMainSize = Size;

                Settings.Default.Save();
            }
            catch (System.Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceMessages.ExceptionCaught, className + method + ": Error saving settings: " + e.ToString());
            }
        }

        /// <summary>
        /// Only the top-left corner is tested, against each screen's working area; a form whose
        /// corner lies under the taskbar or just off the edge counts as off-screen even if most of
        /// it is visible.
        /// </summary>
        protected bool IsOnScreen()
        {
            string method = "::IsOnScreen";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            Screen[] screens = Screen.AllScreens;
            if (screens != null && screens.Length > 0)
            {
                foreach (var screen in screens)
                {
                    Point point = new Point(this.Left, this.Top);

                    if (screen.WorkingArea.Contains(point))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gives the common dialog a hidden, borderless owner window with this form's size and
        /// position, owned by this form. It is shown and then hidden so that a real window handle
        /// exists, and it is closed and disposed once the dialog returns.
        /// </summary>
        public DialogResult ShowDialog(CommonDialog commonDialog)
        {
            string method = "::ShowDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            Form form = new Form();

            form.FormBorderStyle = FormBorderStyle.None;
            form.ShowInTaskbar = false;

            form.Width = this.Width;
            form.Height = this.Height;
            form.StartPosition = FormStartPosition.Manual;
            form.Location = Location;

            form.Show(FindForm());
            form.Visible = false;

            DialogResult result = commonDialog.ShowDialog(form);

            form.Close();
            form.Dispose();
            form = null;

            return result;
        }

        /// <summary>
        /// Sets the owner through FindForm; with no owner the child is centred on the screen,
        /// otherwise it is placed manually at the centre of this form.
        /// </summary>
        protected void SetChildFormStartPosition(Form form)
        {
            string method = "::SetChildFormStartPosition";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            form.ShowInTaskbar = false;
            form.Owner = FindForm();

            if (form.Owner == null)
            {
                form.StartPosition = FormStartPosition.CenterScreen;
            }
            else
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Location = GetChildFormCenterLocation(form.Size);
            }
        }

        /// <summary>
        /// Modal: ShowDialog blocks until the user answers, the dialog's FormClosed removes it from
        /// ChildFormList, and it is then disposed here.
        /// </summary>
        protected DialogResult ShowMessageDialog(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            string method = "::ShowMessageDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            MessageDialog dialog = new MessageDialog(message, caption, buttons, icon, false);

            if (ChildFormList != null && !ChildFormList.Contains(dialog))
            {
                ChildFormList.Add(dialog);
            }
            try
            {
                dialog.Owner = FindForm();
            }
            catch (Exception)
            {
                // Ignored there is some special cases that this will throw while trying to get the find form to avoid a message this should be ok
            }
            dialog.FormClosed += EventHandlerChildFormClosed;

            SetChildFormStartPosition(dialog);

            DialogResult dialogResult = dialog.ShowDialog();

            dialog.Dispose();
            dialog = null;

            return dialogResult;
        }

        protected DialogResult ShowMessageDialog(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, ref bool showThisDialog)
        {
            string method = "::ShowMessageDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            // The true argument, unlike the other overload, builds the dialog with the "show this
            // dialog" choice that is read back below.
            MessageDialog dialog = new MessageDialog(message, caption, buttons, icon, true);

            if (ChildFormList != null && !ChildFormList.Contains(dialog))
            {
                ChildFormList.Add(dialog);
            }

            dialog.Owner = FindForm();
            dialog.FormClosed += EventHandlerChildFormClosed;

            SetChildFormStartPosition(dialog);

            DialogResult dialogResult = dialog.ShowDialog();

            // Must be read before Dispose, because the choice lives on the dialog instance.
            showThisDialog = dialog.ShowThisDialog;

            dialog.Dispose();
            dialog = null;
            return dialogResult;
        }

        /// <summary>
        /// Hook for derived forms, called by setMainMenuStrip with the new strip; the value is null
        /// when the strip is not an IDeviceMenuStripMain or was cleared.
        /// </summary>
        protected virtual void SubscribeMainMenuStripEvents(IDeviceMenuStripMain value)
        {
            string method = "::SubscribeMainMenuStripEvents";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);


        }

        /// <summary>
        /// Counterpart hook, called with the previous strip before it is replaced, so handlers
        /// added in Subscribe can be removed here.
        /// </summary>
        protected virtual void UnsubscribeMainMenuStripEvents(IDeviceMenuStripMain value)
        {
            string method = "::UnsubscribeMainMenuStripEvents";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);
        }

        /// <summary>
        /// Hook for derived forms, called by setMainToolStrip with the new tool strip, which may be
        /// null.
        /// </summary>
        protected virtual void SubscribeMainToolStripEvents(ToolStrip value)
        {
            string method = "::SubscribeMainToolStripEvents";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

        }

        protected virtual void UnsubscribeMainToolStripEvents(ToolStrip value)
        {
            string method = "::UnsubscribeMainToolStripEvents";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);
        }

        /// <summary>
        /// Runs for every child registered through the shared handler; a closing help dialog is
        /// also disposed and cleared, so the next help click builds a fresh one.
        /// </summary>
        protected virtual void HandleChildFormClose(object sender, FormClosedEventArgs e)
        {
            string method = "::HandleChildFormClose";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            if (ChildFormList != null && ChildFormList.Contains(sender as Form))
            {
                ChildFormList.Remove(sender as Form);
            }


            if (sender == null)
            {

            }
            else if (sender == helpDialog)
            {
                helpDialog.Dispose();
                helpDialog = null;
            }

        }

        #endregion //Private Methods

        #region Event Handlers

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            string method = "::OnFormClosing";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            if (!e.Cancel)
            {
                // A close already cancelled earlier in the chain is left alone and the warning is
                // not shown; the base call then raises FormClosing so subscribers can still change
                // Cancel.
                e.Cancel = ShowCancelClosingDialog();
            }

            base.OnFormClosing(e);

            IsFormClosing = !e.Cancel;
        }

        protected override void OnShown(EventArgs e)
        {
            string method = "::OnShown";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);
            
            base.OnShown(e);

            // Runs after the first display, when the final location is known; a form found
            // off-screen moves to its owner's location, else its parent's, else the screen origin.
            if (!IsOnScreen())
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceMessages.Monitor, className + method + ": changing form location because not on the screen: " + this.ToString());

                if (Owner != null) Location = Owner.Location;
                else if (this.Parent != null) Location = this.Parent.Location;
                else Location = default(Point);
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            try
            {
                // The base handles the message first, so WindowState already shows the result when
                // it is checked below.
                base.WndProc(ref m);

                // WM_SYSCOMMAND; the low four bits of WParam are masked off and the minimize,
                // maximize, restore and move commands refresh Maximized.
                if (m.Msg == 0x112)
                {
                    switch ((m.WParam.ToInt32() & 0xFFF0))
                    {
                        case 0xF020:
                        case 0xF030:
                        case 0xF120:
                        case 0xF010:
                            {
                                if (WindowState == FormWindowState.Maximized)
                                {
                                    Maximized = true;
                                }
                                else
                                {
                                    Maximized = false;
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceMessages.ExceptionCaught, className + "::WndProc: " + e.Message);
            }
        }

        /// <summary>
        /// Builds a short-style path purely from the text, without touching the file system. Each
        /// segment with spaces loses them and is cut to six characters plus "~1"; other segments
        /// are copied. For example, C:\Program Files\My App\run.exe becomes
        /// C:\Progra~1\MyApp~1\run.exe.
        /// </summary>
        protected string GetPathWithoutSpaces(string path)
        {
            string method = "::GetPathWithoutSpaces";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            string newPath = string.Empty;
            // Empty segments from doubled or leading backslashes are skipped, so a result never
            // starts with a backslash.
            var paths = path.Split('\\');
            for (int i = 0; i < paths.Length; i++)
            {
                if (string.IsNullOrEmpty(paths[i])) continue;
                bool shorten = false;

                if (paths[i].Contains(' '))
                {
                    string newPart = string.Empty;

                    for (int j = 0; j < paths[i].Length; j++)
                    {
                        if (paths[i][j] == ' ')
                        {
                            shorten = true;
                            continue;
                        }

                        newPart += paths[i][j].ToString();
                    }

                    paths[i] = newPart;
                }

                if (shorten)
                {
                    //Changing Program Files to Progra~1 program I knew that not all of the folders names weren't last 
                    var indexOfDot = paths[i].LastIndexOf('.');
                    // A final segment with spaces and a dot keeps its extension after the
                    // shortened name: "My File.txt" becomes "MyFile~1.txt".
                    if (i == paths.Length - 1 && indexOfDot > 0)
                    {
                        string ending = paths[i].Substring(indexOfDot + 1, paths[i].Length - (indexOfDot + 1));
                        string fileName = paths[i].Substring(0, indexOfDot);
                      
                       
                        var substringLength = Math.Min(6, fileName.Length);
                        newPath += (fileName.Substring(0, substringLength) + "~1." + ending);
                    }
                    else
                    {
                          var substringLength = Math.Min(6, paths[i].Length);
                        newPath += (paths[i].Substring(0, substringLength) + "~1\\");
                    }
                }
                else
                {
                    newPath +=paths[i];
                    // A final segment without spaces gets no trailing backslash only when its
                    // fourth-from-last character is a dot, as in "run.exe"; "data.json" and bare
                    // folder names end with a backslash.
                    if ( i == paths.Length-1 && paths[i].Length>4 && paths[i][paths[i].Length-4] == '.')
                    {
                        continue;
                    }
                    newPath += "\\";
                }
            }

            return newPath;
        }

        #endregion //Event Handlers
        #endregion //Methods

        #region Helper Methods

        /// <summary>
        /// Called from the constructor after InitializeComponent; the help texts start as the
        /// NotImplemented resource, which the ShouldSerialize methods treat as the default.
        /// </summary>
        private void initializeProperties()
        {
            string method = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            ChildFormList = new List<Form>();
            LeftMouseButtonIsDown = false;
            restarted = false;
            Restarting = false;
            HelpMessage = StringResourceManager.Instance.NotImplemented;
            HelpTitle = StringResourceManager.Instance.NotImplemented;
            Maximized = false;
            EventHandlerChildFormClosed = new FormClosedEventHandler(dialog_FormClosed);
        }

        /// <summary>
        /// Called from Dispose before the base cleanup, while IsDisposed is still false; the
        /// restart branch runs only once because restarted is set first.
        /// </summary>
        private void dispose()
        {
            string method = "::dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            if (this.IsDisposed) return;

            if (helpDialog != null && !helpDialog.IsDisposed)
            {
                helpDialog.Dispose();
                helpDialog = null;
            }

            // if restarting and not already restarted, restart and skip exiting
            if (Restarting && !restarted)
            {
                restarted = true;
                Debugging.TRACE_EVENT(TraceEventType.Critical, TraceMessages.Error, className + method + ": Application restarting.");

                Application.Restart();
            }
        }

        /// <summary>
        /// Unhooks the old strip, stores the new one, then hooks it, so a derived form never holds
        /// handlers on a strip that was replaced.
        /// </summary>
        private void setMainMenuStrip(MenuStrip value)
        {
            string method = "::setMainMenuStrip";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            UnsubscribeMainMenuStripEvents(base.MainMenuStrip as IDeviceMenuStripMain);
            base.MainMenuStrip = value;
            SubscribeMainMenuStripEvents(base.MainMenuStrip as IDeviceMenuStripMain);
        }

        /// <summary>
        /// Same unhook, store and hook order as setMainMenuStrip, applied to the tool strip field.
        /// </summary>
        private void setMainToolStrip(ToolStrip value)
        {
            string method = "::setMainToolStrip";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            UnsubscribeMainToolStripEvents(mainToolStrip);
            mainToolStrip = value;
            SubscribeMainToolStripEvents(mainToolStrip);
        }

        #region Event Handlers

        /// <summary>
        /// The target of EventHandlerChildFormClosed; it forwards to the virtual
        /// HandleChildFormClose so derived forms can extend the cleanup.
        /// </summary>
        void dialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            string method = "::dialog_FormClosed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + method);

            HandleChildFormClose(sender, e);
        }

        #endregion //Event Handlers

        #endregion //Helper Methods

        #region Serialize

        /// <summary>
        /// The designer finds the Reset and ShouldSerialize pairs by name; a property is written
        /// out only when it differs from the value that Reset restores.
        /// </summary>
        public virtual void ResetHelpMessage()
        {
            HelpMessage = StringResourceManager.Instance.NotImplemented;
        }

        public virtual bool ShouldSerializeHelpMessage()
        {
            return (HelpMessage != StringResourceManager.Instance.NotImplemented);
        }

        public virtual void ResetHelpTitle()
        {
            HelpTitle = StringResourceManager.Instance.NotImplemented;
        }

        public virtual bool ShouldSerializeHelpTitle()
        {
            return (HelpTitle != StringResourceManager.Instance.NotImplemented);
        }

        public virtual void ResetWarningOnFormClosingEnabled()
        {
            WarningOnFormClosingEnabled = DEFAULT_WARNING_ON_FORM_CLOSING_ENABLED;
        }

        public virtual bool ShouldSerializeWarningOnFormClosingEnabled()
        {
            return WarningOnFormClosingEnabled != DEFAULT_WARNING_ON_FORM_CLOSING_ENABLED;
        }

        #endregion //Serialize
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Runs the private dispose step first, so the help dialog is released and a pending
        /// restart is started before components and the base form are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            dispose();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout: adds PanelMain at the origin with a fixed 64x42 size, sets font
        /// scaling and a 287x262 client area, and takes the title from the string resources.
        /// </summary>
        private void InitializeComponent()
        {
           this.PanelMain = new System.Windows.Forms.Panel();
           this.SuspendLayout();
           // 
           // PanelMain
           // 
           this.PanelMain.BackColor = System.Drawing.Color.Transparent;
           this.PanelMain.Location = new System.Drawing.Point(0, 0);
           this.PanelMain.Name = "PanelMain";
           this.PanelMain.Size = new System.Drawing.Size(64, 42);
           this.PanelMain.TabIndex = 0;
           // 
           // FormBase
           // 
           this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
           this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
           this.BackColor = System.Drawing.SystemColors.Control;
           this.ClientSize = new System.Drawing.Size(287, 262);
           this.Controls.Add(this.PanelMain);
           this.Name = "FormBase";
           this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
           this.Text = StringResourceManager.Instance.BaseForm;
           this.ResumeLayout(false);

        }
        #region Dll Imports

        /// <summary>
        /// Win32 calls with 32-bit style values, used only by SetNativeEnabled to read and write
        /// GWL_STYLE.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        #endregion //Dll Imports
    }
}
