/*
 * Provides the body of an options dialog: a tree of option categories on the left and, on the
 * right, a panel that shows the one page whose title matches the selected tree node. OnLoad
 * creates the pages, some through overridable factory methods and some gated by hide flags,
 * registers most of them in a shared list and builds the tree: a General node holding Environment
 * (when a subclass supplies one) and Debug, optional top-level pages, and a Normalizer node
 * holding general, compressor and filter pages. Load, Save and Restore Defaults fan out over that
 * list, so they reach only the pages OnLoad registered. The filter page's maximum low-pass cutoff
 * is kept at half the normalizer's output sample rate, and the splitter position is read from and
 * written back to application settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using CommonControls;
using CommonControls.UserControls;
using CommonControls.UserControls.Options;
using CommonLibrary;
using NAudio.Telvotec.Dsp;
using NAudioControls.UserControls.Dsp;

namespace WelveVel
{
    /// <summary>
    /// Subclasses shape the dialog by overriding the virtual Get... factory methods and by clearing
    /// the hide flags in their own constructors, which run after this constructor has set those
    /// flags and before OnLoad reads them.
    /// </summary>
    public class OptionsUserControl : CommonControls.UserControls.UserControlBase
    {
        /// <summary>
        /// Prefix for this class's trace messages; each method appends its own methodName string to
        /// it.
        /// </summary>
        private const string className = "OptionsAndSettingsUserControl";

        /// <summary>
        /// These page fields stay null until OnLoad fills them; a page whose factory returns null
        /// stays null, and every branch that uses one checks for null first.
        /// </summary>
        private OptionDetailsGeneralDebugUserControl optionDetailsGeneralDebugUserControl;
        private OptionDetailsGeneralEnvironmentUserControl optionDetailsGeneralEnvironmentUserControl;
        private OptionDetailsGeneralUnitsUserControl optionDetailsGeneralUnitsUserControl;
        private OptionDetailsGeneralDirectInputUserControl optionDetailsGeneralDirectInputUserControl;
        /// <summary>
        /// Protected so subclasses can reach the normalizer, compressor and filter pages, which
        /// OnLoad links through the output-format to cutoff-frequency rule.
        /// </summary>
        protected OptionsDetailsNormalizerGeneralUserControl optionsDetailsNormalizerGeneralUserControl;
        protected OptionsDetailsCompressorUserControl optionsDetailsCompressorUserControl;
        protected OptionsDetailsFiltersUserControl optionsDetailsFiltersUserControl;
        private OptionDetailsInformationServerUserControl optionDetailsInformationServerUserControl;
        /// <summary>
        /// Fallback page shown for a node that matches none of the other pages; it is kept out of
        /// optionDetailsUserControlList, so it is never loaded, saved or restored.
        /// </summary>
        private OptionDetailsUserControl optionDetailsUserControl;

        /// <summary>
        /// Top-level General node, built once in OnLoad; AfterSelect compares against its text with
        /// a null parent to tell the General node apart from a child node that happens to share
        /// that text.
        /// </summary>
        private TreeNode treeNodeEnvironment;
        /// <summary>
        /// Pages whose settings are loaded, saved and restored together, in the order OnLoad
        /// registered them; it is empty until OnLoad runs.
        /// </summary>
        private List<OptionDetailsUserControl> optionDetailsUserControlList;

        ////////////////////////////////////////////////////////////////////////////////
        //
        // Public Interface and Implementation
        //
        ////////////////////////////////////////////////////////////////////////////////
        public OptionsUserControl()
        {
            string methodName = "::OptionsAndSettingsUserControl";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            InitializeComponent();

            // All three optional pages start hidden; a derived constructor can clear these flags
            // before OnLoad creates the pages and builds the tree.
            HideOptionDetailsGeneralDirectInput = true;
            HideOptionDetailsGeneralUnits = true;
            HideOptionDetailsInformationServer = true;

            // Created after InitializeComponent so the list exists before any OnLoad registration;
            // LoadOptionSettings and SaveOptionSettings called before OnLoad simply iterate an
            // empty list.
            optionDetailsUserControlList = new List<OptionDetailsUserControl>();
        }

        /// <summary>
        /// Reads false and ignores writes while the button does not exist, so a host may set this
        /// before or after InitializeComponent without a null reference.
        /// </summary>
        public bool RestoreDefaultsButtonEnable
        {
            get
            {
                if (buttonRestoreDefaults == null)
                {
                    return false;
                }
                return buttonRestoreDefaults.Enabled;
            }
            set
            {
                if (buttonRestoreDefaults != null)
                {
                    buttonRestoreDefaults.Enabled = value;
                }
            }
        }

        /// <summary>
        /// Hidden from the designer and property grid because the value only comes from the
        /// Environment page at run time.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
         System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
         System.ComponentModel.Browsable(false)]
        public bool RestartApplication
        {
            get
            {
                // The base factory returns null, so without an override that supplies an
                // Environment page this is always false.
                if (optionDetailsGeneralEnvironmentUserControl != null)
                {
                    return optionDetailsGeneralEnvironmentUserControl.RestartApplication;
                }
                return false;
            }
        }


        /// <summary>
        /// Attributes keep this out of designer serialization and the property grid; the value is
        /// meant to be assigned in code at run time.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced),
         System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
         System.ComponentModel.Browsable(false)]
        public CommonLibrary.Utilities.IInputEventManager GlobalInputEventManager { get; set; }

        ////////////////////////////////////////////////////////////////////////////////
        //
        // Protected Interface and Implementation
        //
        ////////////////////////////////////////////////////////////////////////////////
        protected bool HideOptionDetailsGeneralDirectInput;
        /// <summary>
        /// Checked both by the Units factory and by OnLoad, and again in AfterSelect, where a
        /// matching node with the flag set only logs a warning and leaves the panel empty.
        /// </summary>
        protected bool HideOptionDetailsGeneralUnits;
        /// <summary>
        /// Unlike the other two flags, this one only decides whether the Information Server node is
        /// added to the tree; OnLoad still creates that page and registers it, so its settings are
        /// loaded, saved and restored even when it is hidden.
        /// </summary>
        public bool HideOptionDetailsInformationServer;

        /// <summary>
        /// Returns null here, so no Environment page exists unless a subclass overrides this;
        /// AfterSelect then falls back to the Debug page for the General node.
        /// </summary>
        protected virtual OptionDetailsGeneralEnvironmentUserControl GetOptionDetailsGeneralEnvironmentUserControl()
        {
            string methodName = "::GetOptionDetailsGeneralEnvironmentUserControl";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            return null;
        }

        protected virtual OptionDetailsGeneralDebugUserControl GetOptionDetailsGeneralDebugUserControl()
        {
            string methodName = "::GetOptionDetailsGeneralDebugUserControl";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            return new OptionDetailsGeneralDebugUserControl();
        }

        /// <summary>
        /// Returns null while HideOptionDetailsGeneralUnits is set, which makes OnLoad leave the
        /// Units field null and add no node for it.
        /// </summary>
        protected virtual OptionDetailsGeneralUnitsUserControl GetOptionDetailsGeneralUnitsUserControl()
        {
            string methodName = "::GetOptionDetailsGeneralUnitsUserControl";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            if (HideOptionDetailsGeneralUnits)
            {
                return null;
            }
            return new OptionDetailsGeneralUnitsUserControl();
        }

        /// <summary>
        /// Same rule as the Units factory, keyed on HideOptionDetailsGeneralDirectInput.
        /// </summary>
        protected virtual OptionDetailsGeneralDirectInputUserControl GetOptionDetailsGeneralDirectInputUserControl()
        {
            string methodName = "::GetOptionDetailsGeneralDirectInputUserControl";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            if (HideOptionDetailsGeneralDirectInput)
            {
                return null;
            }
            return new OptionDetailsGeneralDirectInputUserControl();
        }

        /// <summary>
        /// Supplies the fallback page that AfterSelect shows for a node whose text equals its
        /// DefaultTitle.
        /// </summary>
        protected virtual OptionDetailsUserControl GetOptionDetailsUserControl()
        {
            string methodName = "::GetOptionDetailsUserControl";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            return new OptionDetailsUserControl();
        }

        protected virtual OptionsDetailsNormalizerGeneralUserControl GetOptionsDetailsNormalizerGeneralUserControl()
        {
            string methodName = "::GetOptionsDetailsNormalizerGeneralUserControl";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            return new OptionsDetailsNormalizerGeneralUserControl();
        }

        protected virtual OptionDetailsInformationServerUserControl GetOptionDetailsInformationServerUserControl()
        {
            string methodName = "::GetOptionDetailsInformationServerUserControl";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);
            
            return new OptionDetailsInformationServerUserControl();
        }

        /// <summary>
        /// Top-level Normalizer node, created lazily by the first AddDeviceNode call; AfterSelect
        /// uses it to recognise a click on the parent node itself.
        /// </summary>
        private TreeNode treeNodeNormalizer;

        /// <summary>
        /// Shows at most one page per selection: the panel is emptied, then the first branch whose
        /// title test matches the node's text adds its page docked to fill. A node whose text
        /// matches no branch leaves the panel empty. Because matching is by text, two pages with
        /// the same title resolve to whichever branch comes first.
        /// </summary>
        protected virtual void TreeViewOptions_AfterSelect(object sender, TreeViewEventArgs e)
        {
            string methodName = "::TreeViewOptions_AfterSelect";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            if (e.Node == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                                      Debugging.EventIdentifier.MethodError,
                                      className + methodName + ": e.Node == null");

                return;
            }
            // Suspending layout batches the Clear and the Add into one layout pass, finished by
            // the ResumeLayout and PerformLayout pair at the end.
            PanelOptionDetails.SuspendLayout();
            // Detaches the previous page without disposing it; the page object stays in its field
            // and can be added again on a later selection.
            PanelOptionDetails.Controls.Clear();
            // General node or Environment page show the Environment page when it exists; otherwise
            // they, and the Debug page, fall back to the Debug page. Because this branch matches
            // first, the Environment and Debug branches below are only reached when its conditions
            // fail.
            if (((optionDetailsGeneralEnvironmentUserControl != null)
                && (e.Node.Text == optionDetailsGeneralEnvironmentUserControl.Title))
                || ((optionDetailsGeneralDebugUserControl != null)
                && (e.Node.Text == optionDetailsGeneralDebugUserControl.Title)
                && (optionDetailsGeneralEnvironmentUserControl == null))
                || ((treeNodeEnvironment != null)
                    && e.Node.Text == treeNodeEnvironment.Text && e.Node.Parent == null))
            {
                // When both pages exist, the Environment page wins, so the General node and the
                // Environment node both land on it.
                if (optionDetailsGeneralEnvironmentUserControl != null)
                {
                    if (!PanelOptionDetails.Controls.Contains(optionDetailsGeneralEnvironmentUserControl))
                    {
                        optionDetailsGeneralEnvironmentUserControl.Dock = DockStyle.Fill;
                        PanelOptionDetails.Controls.Add(optionDetailsGeneralEnvironmentUserControl);
                    }
                }
                else if (optionDetailsGeneralDebugUserControl != null)
                {
                    optionDetailsGeneralDebugUserControl.Dock = DockStyle.Fill;
                    PanelOptionDetails.Controls.Add(optionDetailsGeneralDebugUserControl);
                }
            }
            else if ((optionDetailsGeneralEnvironmentUserControl != null)
               && (e.Node.Text == optionDetailsGeneralEnvironmentUserControl.Title))
            {
                if (!PanelOptionDetails.Controls.Contains(optionDetailsGeneralEnvironmentUserControl))
                {
                    optionDetailsGeneralEnvironmentUserControl.Dock = DockStyle.Fill;
                    PanelOptionDetails.Controls.Add(optionDetailsGeneralEnvironmentUserControl);
                }
            }
            else if ((optionDetailsGeneralDebugUserControl != null)
                && (e.Node.Text == optionDetailsGeneralDebugUserControl.Title))
            {
                if (!PanelOptionDetails.Controls.Contains(optionDetailsGeneralDebugUserControl))
                {
                    optionDetailsGeneralDebugUserControl.Dock = DockStyle.Fill;
                    PanelOptionDetails.Controls.Add(optionDetailsGeneralDebugUserControl);
                }
            }
            else if ((optionDetailsGeneralUnitsUserControl != null)
                     && (e.Node.Text == optionDetailsGeneralUnitsUserControl.Title))
            {
                // A hidden Units page can only match here if a subclass created it outside OnLoad;
                // the selection is then logged and nothing is shown.
                if (HideOptionDetailsGeneralUnits)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                                          Debugging.EventIdentifier.MethodParameterValidation,
                                          className + methodName + ": HideOptionDetailsGeneralUnits == true");
                }
                else
                {
                    if (!PanelOptionDetails.Controls.Contains(optionDetailsGeneralUnitsUserControl))
                    {
                        optionDetailsGeneralUnitsUserControl.Dock = DockStyle.Fill;
                        PanelOptionDetails.Controls.Add(optionDetailsGeneralUnitsUserControl);
                    }
                }
            }
            else if ((optionDetailsGeneralDirectInputUserControl != null)
                     && (e.Node.Text == optionDetailsGeneralDirectInputUserControl.Title))
            {
                // Mirrors the Units case: a hidden DirectInput page is never shown, only logged.
                if (HideOptionDetailsGeneralDirectInput)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                                          Debugging.EventIdentifier.MethodParameterValidation,
                                          className + methodName + ": HideOptionDetailsGeneralDirectInput == true");
                }
                else
                {
                    if (!PanelOptionDetails.Controls.Contains(optionDetailsGeneralDirectInputUserControl))
                    {
                        optionDetailsGeneralDirectInputUserControl.Dock = DockStyle.Fill;
                        PanelOptionDetails.Controls.Add(optionDetailsGeneralDirectInputUserControl);
                    }
                }
            }
            else if ((optionsDetailsNormalizerGeneralUserControl != null
                   && (e.Node.Text == optionsDetailsNormalizerGeneralUserControl.Title))
                   || ((treeNodeNormalizer != null)
                    && e.Node.Text == treeNodeNormalizer.Text && e.Node.Parent == null))
            {
                // Normalizer
                if (!PanelOptionDetails.Controls.Contains(optionsDetailsNormalizerGeneralUserControl))
                {
                    optionsDetailsNormalizerGeneralUserControl.Dock = DockStyle.Fill;
                    PanelOptionDetails.Controls.Add(optionsDetailsNormalizerGeneralUserControl);
                }
            }
            else if ((optionDetailsInformationServerUserControl != null)
                     && (e.Node.Text == optionDetailsInformationServerUserControl.Title))
            {
                if (!PanelOptionDetails.Controls.Contains(optionDetailsInformationServerUserControl))
                {
                    optionDetailsInformationServerUserControl.Dock = DockStyle.Fill;
                    PanelOptionDetails.Controls.Add(optionDetailsInformationServerUserControl);
                }
            }
            else if (e.Node.Text == "Normalizer" || (e.Node.Parent != null && e.Node.Parent.Text == "Normalizer"))
            {
                if ((optionsDetailsNormalizerGeneralUserControl != null)
                     && (e.Node.Text == optionsDetailsNormalizerGeneralUserControl.Title))
                {
                    if (!PanelOptionDetails.Controls.Contains(optionsDetailsNormalizerGeneralUserControl))
                    {
                        optionsDetailsNormalizerGeneralUserControl.Dock = DockStyle.Fill;
                        PanelOptionDetails.Controls.Add(optionsDetailsNormalizerGeneralUserControl);
                    }
                }
                else if ((optionsDetailsCompressorUserControl != null)
                    && (e.Node.Text == optionsDetailsCompressorUserControl.Title))
                {
                    if (!PanelOptionDetails.Controls.Contains(optionsDetailsCompressorUserControl))
                    {
                        optionsDetailsCompressorUserControl.Dock = DockStyle.Fill;
                        PanelOptionDetails.Controls.Add(optionsDetailsCompressorUserControl);
                    }
                }
                else if ((optionsDetailsFiltersUserControl != null)
                         && (e.Node.Text == optionsDetailsFiltersUserControl.Title))
                {
                    // The cutoff ceiling is synced only when the filter page is newly attached, so
                    // the page reflects the current output format each time the user opens it.
                    if (!PanelOptionDetails.Controls.Contains(optionsDetailsFiltersUserControl))
                    {
                        optionsDetailsFiltersUserControl.Dock = DockStyle.Fill;
                        PanelOptionDetails.Controls.Add(optionsDetailsFiltersUserControl);

                        if (optionsDetailsNormalizerGeneralUserControl != null
                            && optionsDetailsFiltersUserControl != null)
                        {
                            // The cast to int happens before the division, so the division is
                            // integer and truncates: an output rate of 44100 gives 22050, and
                            // 11025 gives 5512, half the sample rate as the Nyquist limit for a
                            // low-pass cutoff.
                            int sampleRate = (int)Normalizer.GetSampleRate(optionsDetailsNormalizerGeneralUserControl.OutputFormat) / 2;
                            if (optionsDetailsFiltersUserControl.LpfFilterCutoffFrequencyMaximum != sampleRate)
                            {
                                optionsDetailsFiltersUserControl.LpfFilterCutoffFrequencyMaximum = sampleRate;
                                optionsDetailsFiltersUserControl.Refresh();
                                // Both the filter page and this control are redrawn only when the
                                // maximum actually changed.
                                Refresh();
                            }
                        }
                    }
                }
            }
            else
            {
                // The fallback page appears only for a node whose text equals DefaultTitle; any
                // other unmatched node leaves the panel blank.
                if (e.Node.Text == optionDetailsUserControl.DefaultTitle)
                {
                    optionDetailsUserControl.Dock = DockStyle.Fill;
                    PanelOptionDetails.Controls.Add(optionDetailsUserControl);
                }
            }
            // ResumeLayout(false) skips the immediate pass so that PerformLayout runs exactly one
            // layout with the new page in place.
            PanelOptionDetails.ResumeLayout(false);
            PanelOptionDetails.PerformLayout();
        }

        /// <summary>
        /// Searches only two levels: with an empty or null parent text it looks at top-level nodes,
        /// otherwise at the children of each top-level node whose text equals parentNodeText. The
        /// first match becomes SelectedNode, which raises AfterSelect and shows its page; with no
        /// match the selection is left unchanged.
        /// </summary>
        protected void SelectNode(string parentNodeText, string selectedNodeText)
        {
            string methodName = "::SelectNode";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            if (parentNodeText == null || parentNodeText == string.Empty)
            {
                foreach (TreeNode treeNode in TreeViewOptions.Nodes)
                {
                    if (treeNode.Text == selectedNodeText)
                    {
                        TreeViewOptions.SelectedNode = treeNode;
                        return;
                    }
                }
            }
            else
            {
                foreach (TreeNode parentNode in TreeViewOptions.Nodes)
                {
                    if (parentNode.Text == parentNodeText)
                    {
                        foreach (TreeNode selectedNode in parentNode.Nodes)
                        {
                            if (selectedNode.Text == selectedNodeText)
                            {
                                TreeViewOptions.SelectedNode = selectedNode;
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks each registered page, in registration order, to load its stored settings into its
        /// controls; the fallback page is not included.
        /// </summary>
        protected void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            foreach (OptionDetailsUserControl oduc in optionDetailsUserControlList)
            {
                oduc.LoadOptionSettings();
            }
        }

        /// <summary>
        /// Called from the OK button; each registered page writes its controls back to its own
        /// settings store.
        /// </summary>
        protected void SaveOptionSettings()
        {
            string methodName = "::SaveOptionSettings";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            foreach (OptionDetailsUserControl oduc in optionDetailsUserControlList)
            {
                oduc.SaveOptionSettings();
            }
        }

        /// <summary>
        /// Resets every registered page to defaults while keeping the selected network device, the
        /// device list, the map index and the map properties, which are captured first and written
        /// back and saved afterwards.
        /// </summary>
        protected virtual void RestoreDefaultOptionSettings()
        {
            string methodName = "::RestoreDefaultOptionSettings";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            // Snapshot taken before any page restores, because a page's restore may overwrite this
            // value.
            int currentNetworkDeviceSelected = CommonLibrary.DataManager.Instance.SettingNetworkDeviceSelected;

            // Copied string by string into a new collection, so the snapshot does not depend on
            // the settings' own collection object, which a page's restore may alter or replace.
            System.Collections.Specialized.StringCollection currentDeviceList = new System.Collections.Specialized.StringCollection();
            foreach (string s in CommonLibrary.DataManager.Instance.SettingDeviceList)
            {
                currentDeviceList.Add(s);
            }

            // Same preservation for the map index and map properties held in the shared control
            // settings.
            int currentMapIndex = CommonControls.Properties.Settings.Default.SettingMapIndex;
            System.Collections.Specialized.StringCollection currentMapProperties = new System.Collections.Specialized.StringCollection();
            foreach (string s in CommonControls.Properties.Settings.Default.SettingMapProperties)
            {
                currentMapProperties.Add(s);
            }

            // Only the pages OnLoad registered are reset; the fallback page is not in the list.
            foreach (OptionDetailsUserControl oduc in optionDetailsUserControlList)
            {
                oduc.RestoreDefaultOptionSettings();
            }

            // Writing the snapshots back after the pages have run is what lets these values
            // survive the restore; Save then persists them.
            CommonLibrary.DataManager.Instance.SettingNetworkDeviceSelected = currentNetworkDeviceSelected;
            CommonLibrary.DataManager.Instance.SettingDeviceList = currentDeviceList;
            CommonLibrary.DataManager.Instance.Save();

            CommonControls.Properties.Settings.Default.SettingMapIndex = currentMapIndex;
            CommonControls.Properties.Settings.Default.SettingMapProperties = currentMapProperties;
            CommonControls.Properties.Settings.Default.Save();

            // Reapplies whatever splitter distance the settings hold after the restore.
            resetSplitterDistance();
        }

        /// <summary>
        /// No duplicate check: a page added twice is loaded, saved and restored twice.
        /// </summary>
        protected void AddOptionDetailsUserControlToList(OptionDetailsUserControl optionDetailsUserControl)
        {
            string methodName = "::AddOptionDetailsUserControlToList";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            optionDetailsUserControlList.Add(optionDetailsUserControl);
        }
        /// <summary>
        /// Creates the top-level Normalizer node on first use and appends the page's node beneath
        /// it, so children appear in call order. A null page still causes the parent node to be
        /// created.
        /// </summary>
        protected void AddDeviceNode(OptionDetailsUserControl optionDetails)
        {
            string methodName = "::AddDeviceNode";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            if (treeNodeNormalizer == null)
            {
                treeNodeNormalizer = new TreeNode("Normalizer");
                treeNodeNormalizer.Text = "Normalizer";
                TreeViewOptions.Nodes.Add(treeNodeNormalizer);
            }
            if (optionDetails != null)
            {
                treeNodeNormalizer.Nodes.Add(optionDetails.TreeNodeDetails);
            }
        }

        /// <summary>
        /// Keeps the split container ending just above the bottom buttons: with the designer's
        /// cancel-button Y of 373 and the default margins of 3 on both controls, the height is 373
        /// - (3 + 3) = 367, the designer's own value.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            string methodName = "::OnLayout";
            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            base.OnLayout(e);

            // Layout can run before InitializeComponent has created these controls, so the
            // calculation is skipped until both exist.
            if (splitContainer == null || buttonCancel == null)
            {
                return;
            }

            splitContainer.Height = buttonCancel.Location.Y - (buttonCancel.Margin.Top + splitContainer.Margin.Bottom);
        }

        /// <summary>
        /// Each page is created only while its field is still null, so pages that a subclass filled
        /// earlier are kept. Pages are registered for load and save in this order, then the tree is
        /// built from their nodes, and finally the filter cutoff ceiling is synced to the
        /// normalizer's output format.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            string methodName = "::OnLoad";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            base.OnLoad(e);

            if (optionDetailsGeneralEnvironmentUserControl == null)
            {
                optionDetailsGeneralEnvironmentUserControl = GetOptionDetailsGeneralEnvironmentUserControl();
                if (optionDetailsGeneralEnvironmentUserControl != null)
                {
                    optionDetailsGeneralEnvironmentUserControl.Name = "optionDetailsEnvironmentGeneralUserControl";
                    AddOptionDetailsUserControlToList(optionDetailsGeneralEnvironmentUserControl);
                }
            }
            if (optionDetailsGeneralDebugUserControl == null)
            {
                optionDetailsGeneralDebugUserControl = GetOptionDetailsGeneralDebugUserControl();
                if (optionDetailsGeneralDebugUserControl != null)
                {
                    optionDetailsGeneralDebugUserControl.Name = "optionDetailsGeneralDebugUserControl";
                    AddOptionDetailsUserControlToList(optionDetailsGeneralDebugUserControl);
                }
            }
            // The hide flag is tested here as well as inside the factory, so a subclass override
            // of the factory cannot bring back a hidden page.
            if (optionDetailsGeneralUnitsUserControl == null && !HideOptionDetailsGeneralUnits)
            {
                optionDetailsGeneralUnitsUserControl = GetOptionDetailsGeneralUnitsUserControl();
                if (optionDetailsGeneralUnitsUserControl != null)
                {
                    optionDetailsGeneralUnitsUserControl.Name = "optionDetailsGeneralUnitsUserControl";
                    AddOptionDetailsUserControlToList(optionDetailsGeneralUnitsUserControl);
                }
            }
            if (optionDetailsGeneralDirectInputUserControl == null && !HideOptionDetailsGeneralDirectInput)
            {
                optionDetailsGeneralDirectInputUserControl = GetOptionDetailsGeneralDirectInputUserControl();
                if (optionDetailsGeneralDirectInputUserControl != null)
                {
                    optionDetailsGeneralDirectInputUserControl.Name = "optionDetailsGeneralDirectInputUserControl";
                    AddOptionDetailsUserControlToList(optionDetailsGeneralDirectInputUserControl);
                }
            }
            if (optionsDetailsNormalizerGeneralUserControl == null)
            {
                optionsDetailsNormalizerGeneralUserControl = GetOptionsDetailsNormalizerGeneralUserControl();
                if (optionsDetailsNormalizerGeneralUserControl != null)
                {
                    // Subscribed before registration so later output-format changes keep the
                    // filter page's cutoff ceiling in step without the user opening that page.
                    optionsDetailsNormalizerGeneralUserControl.PropertyChanged += new PropertyChangedEventHandler(optionsDetailsNormalizerGeneralUserControl_PropertyChanged);

                    optionsDetailsNormalizerGeneralUserControl.Name = "optionsDetailsNormalizerGeneralUserControl";
                    AddOptionDetailsUserControlToList(optionsDetailsNormalizerGeneralUserControl);
                }
            }
            // The compressor and filter pages are created directly rather than through a virtual
            // factory, so subclasses cannot swap them.
            if (optionsDetailsCompressorUserControl == null)
            {
                optionsDetailsCompressorUserControl = new OptionsDetailsCompressorUserControl();
                if (optionsDetailsCompressorUserControl != null)
                {
                    optionsDetailsCompressorUserControl.Name = "optionsDetailsCompressorUserControl";
                    AddOptionDetailsUserControlToList(optionsDetailsCompressorUserControl);
                }
            }
            if (optionsDetailsFiltersUserControl == null)
            {
                optionsDetailsFiltersUserControl = new OptionsDetailsFiltersUserControl();
                if (optionsDetailsFiltersUserControl != null)
                {
                    optionsDetailsFiltersUserControl.Name = "optionsDetailsFiltersUserControl";
                    AddOptionDetailsUserControlToList(optionsDetailsFiltersUserControl);
                }
            }
            // Created and registered regardless of HideOptionDetailsInformationServer; that flag
            // is only consulted when the tree node is added below.
            if (optionDetailsInformationServerUserControl == null)
            {
                optionDetailsInformationServerUserControl = GetOptionDetailsInformationServerUserControl();
                if (optionDetailsInformationServerUserControl != null)
                {
                    optionDetailsInformationServerUserControl.Name = "optionDetailsInformationServerUserControl";
                    AddOptionDetailsUserControlToList(optionDetailsInformationServerUserControl);
                }
            }
            // The fallback page gets the system control colour and is deliberately not registered,
            // since it holds no settings of its own.
            if (optionDetailsUserControl == null)
            {
                optionDetailsUserControl = GetOptionDetailsUserControl();
                if (optionDetailsUserControl != null)
                {
                    optionDetailsUserControl.Name = "optionDetailsUserControl";
                    optionDetailsUserControl.BackColor = System.Drawing.SystemColors.Control;
                }
            }

            // The General node is built once with the Environment and Debug pages' nodes as
            // children; a missing page is simply left out of the child array.
            if (treeNodeEnvironment == null)
            {
                List<TreeNode> childNodeList = new List<TreeNode>();
                if (optionDetailsGeneralEnvironmentUserControl != null)
                {
                    childNodeList.Add(optionDetailsGeneralEnvironmentUserControl.TreeNodeDetails);
                }
                if (optionDetailsGeneralDebugUserControl != null)
                {
                    childNodeList.Add(optionDetailsGeneralDebugUserControl.TreeNodeDetails);
                }
                // The node's text comes from the string resources, and AfterSelect compares
                // against this same text to recognise the General node.
                treeNodeEnvironment = new TreeNode(StringResourceManager.Instance.General, childNodeList.ToArray());
                treeNodeEnvironment.Text = StringResourceManager.Instance.General;
                TreeViewOptions.Nodes.Add(treeNodeEnvironment);
            }
            // The optional pages appear as top-level nodes after General, in the order
            // DirectInput, Units, Information Server, and only when not hidden and actually
            // created.
            if (!HideOptionDetailsGeneralDirectInput && optionDetailsGeneralDirectInputUserControl != null)
            {
                TreeViewOptions.Nodes.Add(optionDetailsGeneralDirectInputUserControl.TreeNodeDetails);
            }
            if (!HideOptionDetailsGeneralUnits && optionDetailsGeneralUnitsUserControl != null)
            {
                TreeViewOptions.Nodes.Add(optionDetailsGeneralUnitsUserControl.TreeNodeDetails);
            }
            if (!HideOptionDetailsInformationServer && optionDetailsInformationServerUserControl != null)
            {
                TreeViewOptions.Nodes.Add(optionDetailsInformationServerUserControl.TreeNodeDetails);
            }

            // Order here fixes the order under the Normalizer node: general, compressor, filters.
            AddDeviceNode(optionsDetailsNormalizerGeneralUserControl);
            AddDeviceNode(optionsDetailsCompressorUserControl);
            AddDeviceNode(optionsDetailsFiltersUserControl);

            // Initial sync of the filter page's cutoff ceiling with the loaded output format,
            // using the same half-sample-rate rule as AfterSelect and the PropertyChanged handler.
            if (optionsDetailsNormalizerGeneralUserControl != null
                    && optionsDetailsFiltersUserControl != null)
            {
                int sampleRate = (int)Normalizer.GetSampleRate(optionsDetailsNormalizerGeneralUserControl.OutputFormat) / 2;
                if (optionsDetailsFiltersUserControl.LpfFilterCutoffFrequencyMaximum != sampleRate)
                {
                    optionsDetailsFiltersUserControl.LpfFilterCutoffFrequencyMaximum = sampleRate;
                    optionsDetailsFiltersUserControl.Refresh();
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Reapplies the saved splitter distance whenever visibility changes, so the layout is
        /// restored each time the control is shown.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            string methodName = "::OnVisibleChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            base.OnVisibleChanged(e);

            resetSplitterDistance();
        }

        /// <summary>
        /// Only OK saves; the button's DialogResult is OK, so a modal host form also closes. Cancel
        /// has no handler and leaves the stored settings untouched.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            string methodName = "::buttonOK_Click";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            SaveOptionSettings();
        }

        /// <summary>
        /// Restores defaults only when the user answers Yes in the warning dialog; No leaves every
        /// setting as it is.
        /// </summary>
        private void buttonRestoreDefaults_Click(object sender, EventArgs e)
        {
            string methodName = "::buttonRestoreDefaults_Click";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            string msg = "All application options will be restored to their factory default setting. Do you wish to continue?";
            string caption = "Warning";
            MessageBoxIcon icon = MessageBoxIcon.Warning;
            MessageBoxButtons buttons = MessageBoxButtons.YesNo;
            DialogResult result = ShowMessageDialog(msg, caption, buttons, icon);
            if (result == DialogResult.Yes)
            {
                RestoreDefaultOptionSettings();
            }
        }

        /// <summary>
        /// A stored distance of zero or less means none has been saved, so the designer's default
        /// of 265 is kept.
        /// </summary>
        private void resetSplitterDistance()
        {
            string methodName = "::resetSplitterDistance";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            if (splitContainer == null)
            {
                return;
            }
            int splitterDistance = CommonControls.Properties.Settings.Default.SettingOptionsSplitterDistance;
            if (splitterDistance <= 0)
            {
                return;
            }
            splitContainer.SplitterDistance = splitterDistance;
        }

        /// <summary>
        /// Keeps the filter page's cutoff ceiling at half the output sample rate whenever the
        /// normalizer general page reports an OutputFormat change; any other property change is
        /// ignored.
        /// </summary>
        private void optionsDetailsNormalizerGeneralUserControl_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            string methodName = "::optionsDetailsNormalizerGeneralUserControl_PropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

            // Filter page not created yet; OnLoad performs the same sync after creating it.
            if (optionsDetailsFiltersUserControl == null)
            {
                return;
            }
            if (e.PropertyName != "OutputFormat")
            {
                return;
            }

            // Same integer rule as elsewhere: 48000 becomes 24000. The value is assigned only when
            // it differs, and unlike the other two sync points no Refresh is requested here.
            int sampleRate = (int)Normalizer.GetSampleRate(optionsDetailsNormalizerGeneralUserControl.OutputFormat) / 2;
            if (optionsDetailsFiltersUserControl.LpfFilterCutoffFrequencyMaximum != sampleRate)
            {
                optionsDetailsFiltersUserControl.LpfFilterCutoffFrequencyMaximum = sampleRate;
            }
        }

        /// <summary>
        /// Persists the splitter position before base disposal, while the split container still
        /// holds the user's value; settings are saved only when the value changed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (splitContainer != null
                && CommonControls.Properties.Settings.Default.SettingOptionsSplitterDistance != splitContainer.SplitterDistance)
            {
                CommonControls.Properties.Settings.Default.SettingOptionsSplitterDistance = splitContainer.SplitterDistance;
                CommonControls.Properties.Settings.Default.Save();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Container for designer-managed components; it stays null here, so Dispose only disposes
        /// it if something has assigned it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Button buttonCancel;
        private Button buttonOK;
        /// <summary>
        /// Protected so subclasses can place pages in the detail panel and drive the tree, for
        /// example through SelectNode.
        /// </summary>
        protected Panel PanelOptionDetails;
        private Button buttonRestoreDefaults;
        protected System.Windows.Forms.TreeView TreeViewOptions;
        private SplitContainer splitContainer;

        /// <summary>
        /// Places the tree and the detail panel in the two halves of a top-docked split container,
        /// anchors OK and Cancel bottom-right and Restore Defaults bottom-left inside the base
        /// class's PanelMain, and wires the AfterSelect, OK and Restore Defaults handlers. The
        /// split container's height set here is later recomputed by OnLayout.
        /// </summary>
        private void InitializeComponent()
        {
            this.TreeViewOptions = new System.Windows.Forms.TreeView();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.PanelOptionDetails = new System.Windows.Forms.Panel();
            this.buttonRestoreDefaults = new System.Windows.Forms.Button();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.PanelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.splitContainer);
            this.PanelMain.Controls.Add(this.buttonOK);
            this.PanelMain.Controls.Add(this.buttonRestoreDefaults);
            this.PanelMain.Controls.Add(this.buttonCancel);
            this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelMain.Size = new System.Drawing.Size(744, 409);
            // 
            // TreeViewOptions
            // 
            this.TreeViewOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TreeViewOptions.Location = new System.Drawing.Point(10, 10);
            this.TreeViewOptions.Margin = new System.Windows.Forms.Padding(10);
            this.TreeViewOptions.Name = "TreeViewOptions";
            this.TreeViewOptions.Size = new System.Drawing.Size(245, 357);
            this.TreeViewOptions.TabIndex = 1;
            this.TreeViewOptions.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewOptions_AfterSelect);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(659, 373);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(578, 373);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // PanelOptionDetails
            // 
            this.PanelOptionDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelOptionDetails.Location = new System.Drawing.Point(10, 10);
            this.PanelOptionDetails.Margin = new System.Windows.Forms.Padding(10, 10, 10, 0);
            this.PanelOptionDetails.Name = "PanelOptionDetails";
            this.PanelOptionDetails.Size = new System.Drawing.Size(455, 357);
            this.PanelOptionDetails.TabIndex = 2;
            // 
            // buttonRestoreDefaults
            // 
            this.buttonRestoreDefaults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRestoreDefaults.AutoSize = true;
            this.buttonRestoreDefaults.Location = new System.Drawing.Point(10, 373);
            this.buttonRestoreDefaults.Name = "buttonRestoreDefaults";
            this.buttonRestoreDefaults.Size = new System.Drawing.Size(96, 23);
            this.buttonRestoreDefaults.TabIndex = 4;
            this.buttonRestoreDefaults.Text = "Restore Defaults";
            this.buttonRestoreDefaults.UseVisualStyleBackColor = true;
            this.buttonRestoreDefaults.Click += new System.EventHandler(this.buttonRestoreDefaults_Click);
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.TreeViewOptions);
            this.splitContainer.Panel1.Padding = new System.Windows.Forms.Padding(10, 10, 10, 0);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.PanelOptionDetails);
            this.splitContainer.Panel2.Padding = new System.Windows.Forms.Padding(10, 10, 10, 0);
            this.splitContainer.Size = new System.Drawing.Size(744, 367);
            this.splitContainer.SplitterDistance = 265;
            this.splitContainer.TabIndex = 1;
            // 
            // OptionsUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Name = "OptionsUserControl";
            this.Size = new System.Drawing.Size(744, 409);
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }

}
