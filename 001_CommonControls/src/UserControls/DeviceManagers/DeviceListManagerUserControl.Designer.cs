using System.Windows.Forms;
using System.ComponentModel;
using System;

namespace CommonControls.UserControls.DeviceManagers
{
    partial class DeviceListManagerUserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelDeviceList = new System.Windows.Forms.Label();
            this.labelDiscoveredDevices = new System.Windows.Forms.Label();
            this.listBoxDeviceList = new System.Windows.Forms.ListBox();
            this.buttonDown = new System.Windows.Forms.Button();
            this.buttonUp = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.listBoxDiscoveryResponses = new System.Windows.Forms.ListBox();
            this.buttonSearchForDevices = new System.Windows.Forms.Button();
            this.buttonAddNewDevice = new System.Windows.Forms.Button();
            this.labelProperties = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.networkDevicePropertiesDiscoveryResponse = new UserControlNetworkDevicePropertiesReadOnly();
            this.networkDevicePropertiesDeviceList = new UserControlNetworkDevicePropertiesReadOnly();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.buttonOk);
            this.PanelMain.Controls.Add(this.buttonCancel);
            this.PanelMain.Controls.Add(this.networkDevicePropertiesDeviceList);
            this.PanelMain.Controls.Add(this.networkDevicePropertiesDiscoveryResponse);
            this.PanelMain.Controls.Add(this.label1);
            this.PanelMain.Controls.Add(this.buttonAddNewDevice);
            this.PanelMain.Controls.Add(this.labelProperties);
            this.PanelMain.Controls.Add(this.buttonSearchForDevices);
            this.PanelMain.Controls.Add(this.labelDeviceList);
            this.PanelMain.Controls.Add(this.labelDiscoveredDevices);
            this.PanelMain.Controls.Add(this.listBoxDeviceList);
            this.PanelMain.Controls.Add(this.buttonDown);
            this.PanelMain.Controls.Add(this.buttonUp);
            this.PanelMain.Controls.Add(this.buttonRemove);
            this.PanelMain.Controls.Add(this.buttonAdd);
            this.PanelMain.Controls.Add(this.listBoxDiscoveryResponses);
            this.PanelMain.Margin = new System.Windows.Forms.Padding(5);
            this.PanelMain.Padding = new System.Windows.Forms.Padding(2);
            this.PanelMain.Size = new System.Drawing.Size(691, 261);
            // 
            // labelDeviceList
            // 
            this.labelDeviceList.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.labelDeviceList.AutoSize = true;
            this.labelDeviceList.Location = new System.Drawing.Point(345, 5);
            this.labelDeviceList.Margin = new System.Windows.Forms.Padding(3);
            this.labelDeviceList.Name = "labelDeviceList";
            this.labelDeviceList.Size = new System.Drawing.Size(60, 13);
            this.labelDeviceList.TabIndex = 20;
            this.labelDeviceList.Text = CommonControls.StringResourceManager.Instance.DeviceList;
            // 
            // labelDiscoveredDevices
            // 
            this.labelDiscoveredDevices.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.labelDiscoveredDevices.AutoSize = true;
            this.labelDiscoveredDevices.Location = new System.Drawing.Point(157, 5);
            this.labelDiscoveredDevices.Margin = new System.Windows.Forms.Padding(3);
            this.labelDiscoveredDevices.Name = "labelDiscoveredDevices";
            this.labelDiscoveredDevices.Size = new System.Drawing.Size(103, 13);
            this.labelDiscoveredDevices.TabIndex = 19;
            this.labelDiscoveredDevices.Text = CommonControls.StringResourceManager.Instance.DiscoveredDevices;
            // 
            // listBoxDeviceList
            // 
            this.listBoxDeviceList.AllowDrop = true;
            this.listBoxDeviceList.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.listBoxDeviceList.FormattingEnabled = true;
            this.listBoxDeviceList.Location = new System.Drawing.Point(348, 22);
            this.listBoxDeviceList.Name = "listBoxDeviceList";
            this.listBoxDeviceList.Size = new System.Drawing.Size(146, 199);
            this.listBoxDeviceList.TabIndex = 18;
            this.listBoxDeviceList.Click += new System.EventHandler(this.listBoxDeviceList_SelectedIndexChanged);
            this.listBoxDeviceList.SelectedIndexChanged += new System.EventHandler(this.listBoxDeviceList_SelectedIndexChanged);
            this.listBoxDeviceList.DragDrop += new System.Windows.Forms.DragEventHandler(this.listBoxDeviceList_DragDrop);
            this.listBoxDeviceList.DragOver += new System.Windows.Forms.DragEventHandler(this.listBoxDeviceList_DragOver);
            this.listBoxDeviceList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBoxDeviceList_MouseDoubleClick);
            this.listBoxDeviceList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBoxDeviceList_MouseDown);
            this.listBoxDeviceList.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listBoxDeviceList_MouseUp);
            this.listBoxDeviceList.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listBoxDeviceList_MouseMove);
            // 
            // buttonDown
            // 
            this.buttonDown.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonDown.Image = global::CommonControls.Properties.Resources.down_orange;
            this.buttonDown.Location = new System.Drawing.Point(500, 125);
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new System.Drawing.Size(30, 30);
            this.buttonDown.TabIndex = 17;
            this.buttonDown.UseVisualStyleBackColor = true;
            this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
            // 
            // buttonUp
            // 
            this.buttonUp.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonUp.Image = global::CommonControls.Properties.Resources.up_orange;
            this.buttonUp.Location = new System.Drawing.Point(500, 90);
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new System.Drawing.Size(30, 30);
            this.buttonUp.TabIndex = 16;
            this.buttonUp.UseVisualStyleBackColor = true;
            this.buttonUp.Click += new System.EventHandler(this.buttonUp_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonRemove.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonRemove.Location = new System.Drawing.Point(424, 229);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(70, 23);
            this.buttonRemove.TabIndex = 15;
            this.buttonRemove.Text = CommonControls.StringResourceManager.Instance.Remove;
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonAdd.Image = global::CommonControls.Properties.Resources.right_blue;
            this.buttonAdd.Location = new System.Drawing.Point(312, 109);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(30, 30);
            this.buttonAdd.TabIndex = 14;
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // listBoxDiscoveryResponses
            // 
            this.listBoxDiscoveryResponses.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.listBoxDiscoveryResponses.FormattingEnabled = true;
            this.listBoxDiscoveryResponses.Location = new System.Drawing.Point(160, 24);
            this.listBoxDiscoveryResponses.Name = "listBoxDiscoveryResponses";
            this.listBoxDiscoveryResponses.Size = new System.Drawing.Size(146, 199);
            this.listBoxDiscoveryResponses.TabIndex = 13;
            this.listBoxDiscoveryResponses.SelectedIndexChanged += new System.EventHandler(this.listBoxDiscoveryResponses_SelectedIndexChanged);
            this.listBoxDiscoveryResponses.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBoxDiscoveryResponses_MouseDoubleClick);
            // 
            // buttonSearchForDevices
            // 
            this.buttonSearchForDevices.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonSearchForDevices.AutoSize = true;
            this.buttonSearchForDevices.Location = new System.Drawing.Point(177, 229);
            this.buttonSearchForDevices.Name = "buttonSearchForDevices";
            this.buttonSearchForDevices.Size = new System.Drawing.Size(111, 23);
            this.buttonSearchForDevices.TabIndex = 21;
            this.buttonSearchForDevices.Text = CommonControls.StringResourceManager.Instance.Search;
            this.buttonSearchForDevices.UseVisualStyleBackColor = true;
            this.buttonSearchForDevices.Click += new System.EventHandler(this.buttonSearchForDevices_Click);
            // 
            // buttonAddNewDevice
            // 
            this.buttonAddNewDevice.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonAddNewDevice.AutoSize = true;
            this.buttonAddNewDevice.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonAddNewDevice.Location = new System.Drawing.Point(348, 229);
            this.buttonAddNewDevice.Name = "buttonAddNewDevice";
            this.buttonAddNewDevice.Size = new System.Drawing.Size(70, 23);
            this.buttonAddNewDevice.TabIndex = 22;
            this.buttonAddNewDevice.Text = CommonControls.StringResourceManager.Instance.AddNew;
            this.buttonAddNewDevice.UseVisualStyleBackColor = true;
            this.buttonAddNewDevice.Click += new System.EventHandler(this.buttonAddNewDevice_Click);
            // 
            // labelProperties
            // 
            this.labelProperties.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.labelProperties.AutoSize = true;
            this.labelProperties.Location = new System.Drawing.Point(534, 5);
            this.labelProperties.Margin = new System.Windows.Forms.Padding(3);
            this.labelProperties.Name = "labelProperties";
            this.labelProperties.Size = new System.Drawing.Size(54, 13);
            this.labelProperties.TabIndex = 15;
            this.labelProperties.Text = CommonControls.StringResourceManager.Instance.Properties;
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 5);
            this.label1.Margin = new System.Windows.Forms.Padding(3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(54, 13);
            this.label1.TabIndex = 23;
            this.label1.Text = CommonControls.StringResourceManager.Instance.Properties;
            // 
            // networkDevicePropertiesDiscoveryResponse
            // 
            this.networkDevicePropertiesDiscoveryResponse.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.networkDevicePropertiesDiscoveryResponse.BackColor = System.Drawing.Color.Transparent;
            this.networkDevicePropertiesDiscoveryResponse.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.networkDevicePropertiesDiscoveryResponse.Location = new System.Drawing.Point(8, 24);
            this.networkDevicePropertiesDiscoveryResponse.Margin = new System.Windows.Forms.Padding(1);
            this.networkDevicePropertiesDiscoveryResponse.Name = "networkDevicePropertiesDiscoveryResponse";
            this.networkDevicePropertiesDiscoveryResponse.Size = new System.Drawing.Size(146, 199);
            this.networkDevicePropertiesDiscoveryResponse.TabIndex = 24;
            // 
            // networkDevicePropertiesDeviceList
            // 
            this.networkDevicePropertiesDeviceList.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.networkDevicePropertiesDeviceList.BackColor = System.Drawing.Color.Transparent;
            this.networkDevicePropertiesDeviceList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.networkDevicePropertiesDeviceList.Location = new System.Drawing.Point(536, 22);
            this.networkDevicePropertiesDeviceList.Margin = new System.Windows.Forms.Padding(1);
            this.networkDevicePropertiesDeviceList.Name = "networkDevicePropertiesDeviceList";
            this.networkDevicePropertiesDeviceList.Size = new System.Drawing.Size(146, 199);
            this.networkDevicePropertiesDeviceList.TabIndex = 25;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonOk.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(536, 229);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(70, 23);
            this.buttonOk.TabIndex = 27;
            this.buttonOk.Text = CommonControls.StringResourceManager.Instance.OK;
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.buttonCancel.Location = new System.Drawing.Point(612, 229);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(70, 23);
            this.buttonCancel.TabIndex = 26;
            this.buttonCancel.Text = CommonControls.StringResourceManager.Instance.Cancel;
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // DeviceListManagerUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = className;
            this.Size = new System.Drawing.Size(691, 261);
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The label used to describe the device list.
        /// </summary>
        private Label labelDeviceList;

        /// <summary>
        /// The label used to describe the discovered devices.
        /// </summary>
        private Label labelDiscoveredDevices;

        /// <summary>
        /// The listbox containing the device list.
        /// </summary>
        protected ListBox listBoxDeviceList;

        /// <summary>
        /// The button used to move a component down.
        /// </summary>
        private Button buttonDown;

        /// <summary>
        /// The button used to move a component up.
        /// </summary>
        private Button buttonUp;

        /// <summary>
        /// The button used to remove a component.
        /// </summary>
        private Button buttonRemove;

        /// <summary>
        /// The button used to add a component.
        /// </summary>
        private Button buttonAdd;

        /// <summary>
        /// The listbox containing the discovery responses.
        /// </summary>
        protected ListBox listBoxDiscoveryResponses;

        /// <summary>
        /// The button used to search for devices.
        /// </summary>
        private Button buttonSearchForDevices;

        /// <summary>
        /// The button used to add a new device.
        /// </summary>
        private Button buttonAddNewDevice;

        /// <summary>
        /// The label used to describe the properties.
        /// </summary>
        private Label labelProperties;

        /// <summary>
        /// The label used to describe the properties.
        /// </summary>
        private Label label1;

        /// <summary>
        /// The properties of the selected discovery response.
        /// </summary>
        protected UserControlNetworkDevicePropertiesReadOnly networkDevicePropertiesDiscoveryResponse;

        /// <summary>
        /// The properties of the selected device list device.
        /// </summary>
        protected UserControlNetworkDevicePropertiesReadOnly networkDevicePropertiesDeviceList;

        Button buttonOk;

        Button buttonCancel;

    }
}
