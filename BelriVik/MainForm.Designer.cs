namespace BelriVik
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabs = new System.Windows.Forms.TabControl();
            this.tabGroup = new System.Windows.Forms.TabPage();
            this.tabTask = new System.Windows.Forms.TabPage();
            this.tabWSG = new System.Windows.Forms.TabPage();
            this.tabSettings = new System.Windows.Forms.TabPage();
            this.lvGroup = new System.Windows.Forms.ListView();
            this.btnTaskOpen = new System.Windows.Forms.Button();
            this.btnTaskSimbrief = new System.Windows.Forms.Button();
            this.btnServerCheck = new System.Windows.Forms.Button();
            this.btnTaskDownload = new System.Windows.Forms.Button();
            this.chkTaskForce = new System.Windows.Forms.CheckBox();
            this.btnTaskB21 = new System.Windows.Forms.Button();
            this.txtTask = new System.Windows.Forms.TextBox();
            this.lbTaskEvents = new System.Windows.Forms.ListBox();
            this.lblUploadPln = new System.Windows.Forms.Label();
            this.txtUploadPln = new System.Windows.Forms.TextBox();
            this.btnUploadPln = new System.Windows.Forms.Button();
            this.lblUploadWpr = new System.Windows.Forms.Label();
            this.txtUploadWpr = new System.Windows.Forms.TextBox();
            this.btnUploadWpr = new System.Windows.Forms.Button();
            this.chkUploadInfo = new System.Windows.Forms.CheckBox();
            this.btnUpload = new System.Windows.Forms.Button();
            this.lblUpload = new System.Windows.Forms.Label();
            this.lnkWSGEvent = new System.Windows.Forms.LinkLabel();
            this.lblPilotName = new System.Windows.Forms.Label();
            this.txtPilotName = new System.Windows.Forms.TextBox();
            this.lblPilotID = new System.Windows.Forms.Label();
            this.txtPilotID = new System.Windows.Forms.TextBox();
            this.lblGroup = new System.Windows.Forms.Label();
            this.txtGroup = new System.Windows.Forms.TextBox();
            this.lblGroupSecret = new System.Windows.Forms.Label();
            this.txtSecret = new System.Windows.Forms.TextBox();
            this.lblServerURL = new System.Windows.Forms.Label();
            this.txtServerURL = new System.Windows.Forms.TextBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.lblTaskFolder = new System.Windows.Forms.Label();
            this.txtTaskFolder = new System.Windows.Forms.TextBox();
            this.lblSimbriefId = new System.Windows.Forms.Label();
            this.txtSimbriefId = new System.Windows.Forms.TextBox();
            this.lblSimbriefURL = new System.Windows.Forms.Label();
            this.txtSimbriefURL = new System.Windows.Forms.TextBox();
            this.lblWSGURL = new System.Windows.Forms.Label();
            this.txtWSGURL = new System.Windows.Forms.TextBox();
            this.btnSetSecret = new System.Windows.Forms.Button();
            this.lblSecretResult = new System.Windows.Forms.Label();
            this.chkAltitudeImperial = new System.Windows.Forms.CheckBox();
            this.chkDistanceImperial = new System.Windows.Forms.CheckBox();
            this.chkSpeedImperial = new System.Windows.Forms.CheckBox();
            this.chkClimbImperial = new System.Windows.Forms.CheckBox();
            this.chkNoTactical = new System.Windows.Forms.CheckBox();
            this.chkCopyToSim = new System.Windows.Forms.CheckBox();
            this.chkRecorder = new System.Windows.Forms.CheckBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colAircraft = new System.Windows.Forms.ColumnHeader();
            this.colDistance = new System.Windows.Forms.ColumnHeader();
            this.colAltitude = new System.Windows.Forms.ColumnHeader();
            this.colSpeed = new System.Windows.Forms.ColumnHeader();
            this.colClimb = new System.Windows.Forms.ColumnHeader();
            this.simTimer = new System.Windows.Forms.Timer(this.components);
            this.sendTimer = new System.Windows.Forms.Timer(this.components);
            this.tabs.SuspendLayout();
            this.tabGroup.SuspendLayout();
            this.tabTask.SuspendLayout();
            this.tabWSG.SuspendLayout();
            this.tabSettings.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabs
            // 
            this.tabs.Controls.Add(this.tabGroup);
            this.tabs.Controls.Add(this.tabTask);
            this.tabs.Controls.Add(this.tabWSG);
            this.tabs.Controls.Add(this.tabSettings);
            this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndexChanged += new System.EventHandler(this.tabs_SelectedIndexChanged);
            // 
            // tabGroup
            // 
            this.tabGroup.Controls.Add(this.lvGroup);
            this.tabGroup.Text = "Group";
            this.tabGroup.UseVisualStyleBackColor = true;
            this.tabGroup.Name = "tabGroup";
            // 
            // tabTask
            // 
            this.tabTask.Controls.Add(this.btnTaskOpen);
            this.tabTask.Controls.Add(this.btnTaskSimbrief);
            this.tabTask.Controls.Add(this.btnServerCheck);
            this.tabTask.Controls.Add(this.btnTaskDownload);
            this.tabTask.Controls.Add(this.chkTaskForce);
            this.tabTask.Controls.Add(this.btnTaskB21);
            this.tabTask.Controls.Add(this.txtTask);
            this.tabTask.Controls.Add(this.lbTaskEvents);
            this.tabTask.Controls.Add(this.lblUploadPln);
            this.tabTask.Controls.Add(this.txtUploadPln);
            this.tabTask.Controls.Add(this.btnUploadPln);
            this.tabTask.Controls.Add(this.lblUploadWpr);
            this.tabTask.Controls.Add(this.txtUploadWpr);
            this.tabTask.Controls.Add(this.btnUploadWpr);
            this.tabTask.Controls.Add(this.chkUploadInfo);
            this.tabTask.Controls.Add(this.btnUpload);
            this.tabTask.Controls.Add(this.lblUpload);
            this.tabTask.Text = "Task";
            this.tabTask.UseVisualStyleBackColor = true;
            this.tabTask.Name = "tabTask";
            // 
            // tabWSG
            // 
            this.tabWSG.Controls.Add(this.lnkWSGEvent);
            this.tabWSG.Text = "WSG";
            this.tabWSG.UseVisualStyleBackColor = true;
            this.tabWSG.Name = "tabWSG";
            // 
            // tabSettings
            // 
            this.tabSettings.Controls.Add(this.lblPilotName);
            this.tabSettings.Controls.Add(this.txtPilotName);
            this.tabSettings.Controls.Add(this.lblPilotID);
            this.tabSettings.Controls.Add(this.txtPilotID);
            this.tabSettings.Controls.Add(this.lblGroup);
            this.tabSettings.Controls.Add(this.txtGroup);
            this.tabSettings.Controls.Add(this.lblGroupSecret);
            this.tabSettings.Controls.Add(this.txtSecret);
            this.tabSettings.Controls.Add(this.lblServerURL);
            this.tabSettings.Controls.Add(this.txtServerURL);
            this.tabSettings.Controls.Add(this.lblPort);
            this.tabSettings.Controls.Add(this.txtPort);
            this.tabSettings.Controls.Add(this.lblTaskFolder);
            this.tabSettings.Controls.Add(this.txtTaskFolder);
            this.tabSettings.Controls.Add(this.lblSimbriefId);
            this.tabSettings.Controls.Add(this.txtSimbriefId);
            this.tabSettings.Controls.Add(this.lblSimbriefURL);
            this.tabSettings.Controls.Add(this.txtSimbriefURL);
            this.tabSettings.Controls.Add(this.lblWSGURL);
            this.tabSettings.Controls.Add(this.txtWSGURL);
            this.tabSettings.Controls.Add(this.btnSetSecret);
            this.tabSettings.Controls.Add(this.lblSecretResult);
            this.tabSettings.Controls.Add(this.chkAltitudeImperial);
            this.tabSettings.Controls.Add(this.chkDistanceImperial);
            this.tabSettings.Controls.Add(this.chkSpeedImperial);
            this.tabSettings.Controls.Add(this.chkClimbImperial);
            this.tabSettings.Controls.Add(this.chkNoTactical);
            this.tabSettings.Controls.Add(this.chkCopyToSim);
            this.tabSettings.Controls.Add(this.chkRecorder);
            this.tabSettings.Controls.Add(this.btnSave);
            this.tabSettings.Text = "Settings";
            this.tabSettings.UseVisualStyleBackColor = true;
            this.tabSettings.Name = "tabSettings";
            // 
            // lvGroup
            // 
            this.lvGroup.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colAircraft,
            this.colDistance,
            this.colAltitude,
            this.colSpeed,
            this.colClimb});
            this.lvGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvGroup.FullRowSelect = true;
            this.lvGroup.View = System.Windows.Forms.View.Details;
            this.lvGroup.Name = "lvGroup";
            // 
            // btnTaskOpen
            // 
            this.btnTaskOpen.Location = new System.Drawing.Point(8, 8);
            this.btnTaskOpen.Size = new System.Drawing.Size(100, 27);
            this.btnTaskOpen.Text = "Open .pln";
            this.btnTaskOpen.UseVisualStyleBackColor = true;
            this.btnTaskOpen.Name = "btnTaskOpen";
            this.btnTaskOpen.Click += new System.EventHandler(this.btnTaskOpen_Click);
            // 
            // btnTaskSimbrief
            // 
            this.btnTaskSimbrief.Location = new System.Drawing.Point(114, 8);
            this.btnTaskSimbrief.Size = new System.Drawing.Size(100, 27);
            this.btnTaskSimbrief.Text = "Simbrief";
            this.btnTaskSimbrief.UseVisualStyleBackColor = true;
            this.btnTaskSimbrief.Name = "btnTaskSimbrief";
            this.btnTaskSimbrief.Click += new System.EventHandler(this.btnTaskSimbrief_Click);
            // 
            // btnServerCheck
            // 
            this.btnServerCheck.Location = new System.Drawing.Point(220, 8);
            this.btnServerCheck.Size = new System.Drawing.Size(110, 27);
            this.btnServerCheck.Text = "Check server";
            this.btnServerCheck.UseVisualStyleBackColor = true;
            this.btnServerCheck.Name = "btnServerCheck";
            this.btnServerCheck.Click += new System.EventHandler(this.btnServerCheck_Click);
            // 
            // btnTaskDownload
            // 
            this.btnTaskDownload.Location = new System.Drawing.Point(336, 8);
            this.btnTaskDownload.Size = new System.Drawing.Size(150, 27);
            this.btnTaskDownload.Text = "Download group task";
            this.btnTaskDownload.UseVisualStyleBackColor = true;
            this.btnTaskDownload.Name = "btnTaskDownload";
            this.btnTaskDownload.Click += new System.EventHandler(this.btnTaskDownload_Click);
            // 
            // chkTaskForce
            // 
            this.chkTaskForce.AutoSize = true;
            this.chkTaskForce.Location = new System.Drawing.Point(492, 12);
            this.chkTaskForce.Text = "Force";
            this.chkTaskForce.UseVisualStyleBackColor = true;
            this.chkTaskForce.Name = "chkTaskForce";
            // 
            // btnTaskB21
            // 
            this.btnTaskB21.Location = new System.Drawing.Point(560, 8);
            this.btnTaskB21.Size = new System.Drawing.Size(160, 27);
            this.btnTaskB21.Text = "Open in B21 planner";
            this.btnTaskB21.UseVisualStyleBackColor = true;
            this.btnTaskB21.Name = "btnTaskB21";
            this.btnTaskB21.Click += new System.EventHandler(this.btnTaskB21_Click);
            // 
            // txtTask
            // 
            this.txtTask.Location = new System.Drawing.Point(8, 42);
            this.txtTask.Multiline = true;
            this.txtTask.ReadOnly = true;
            this.txtTask.Size = new System.Drawing.Size(360, 150);
            this.txtTask.Name = "txtTask";
            // 
            // lbTaskEvents
            // 
            this.lbTaskEvents.IntegralHeight = false;
            this.lbTaskEvents.Location = new System.Drawing.Point(374, 42);
            this.lbTaskEvents.Size = new System.Drawing.Size(380, 150);
            this.lbTaskEvents.Name = "lbTaskEvents";
            // 
            // lblUploadPln
            // 
            this.lblUploadPln.AutoSize = true;
            this.lblUploadPln.Location = new System.Drawing.Point(8, 205);
            this.lblUploadPln.Text = "Task .pln";
            this.lblUploadPln.Name = "lblUploadPln";
            // 
            // txtUploadPln
            // 
            this.txtUploadPln.Location = new System.Drawing.Point(110, 202);
            this.txtUploadPln.Size = new System.Drawing.Size(400, 23);
            this.txtUploadPln.Name = "txtUploadPln";
            // 
            // btnUploadPln
            // 
            this.btnUploadPln.Location = new System.Drawing.Point(516, 200);
            this.btnUploadPln.Size = new System.Drawing.Size(40, 27);
            this.btnUploadPln.Text = "...";
            this.btnUploadPln.UseVisualStyleBackColor = true;
            this.btnUploadPln.Name = "btnUploadPln";
            this.btnUploadPln.Click += new System.EventHandler(this.btnUploadPln_Click);
            // 
            // lblUploadWpr
            // 
            this.lblUploadWpr.AutoSize = true;
            this.lblUploadWpr.Location = new System.Drawing.Point(8, 235);
            this.lblUploadWpr.Text = "Weather .wpr";
            this.lblUploadWpr.Name = "lblUploadWpr";
            // 
            // txtUploadWpr
            // 
            this.txtUploadWpr.Location = new System.Drawing.Point(110, 232);
            this.txtUploadWpr.Size = new System.Drawing.Size(400, 23);
            this.txtUploadWpr.Name = "txtUploadWpr";
            // 
            // btnUploadWpr
            // 
            this.btnUploadWpr.Location = new System.Drawing.Point(516, 230);
            this.btnUploadWpr.Size = new System.Drawing.Size(40, 27);
            this.btnUploadWpr.Text = "...";
            this.btnUploadWpr.UseVisualStyleBackColor = true;
            this.btnUploadWpr.Name = "btnUploadWpr";
            this.btnUploadWpr.Click += new System.EventHandler(this.btnUploadWpr_Click);
            // 
            // chkUploadInfo
            // 
            this.chkUploadInfo.AutoSize = true;
            this.chkUploadInfo.Location = new System.Drawing.Point(110, 264);
            this.chkUploadInfo.Text = "with task info (.txt)";
            this.chkUploadInfo.UseVisualStyleBackColor = true;
            this.chkUploadInfo.Name = "chkUploadInfo";
            // 
            // btnUpload
            // 
            this.btnUpload.Location = new System.Drawing.Point(300, 260);
            this.btnUpload.Size = new System.Drawing.Size(150, 27);
            this.btnUpload.Text = "Upload to group";
            this.btnUpload.UseVisualStyleBackColor = true;
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
            // 
            // lblUpload
            // 
            this.lblUpload.AutoSize = true;
            this.lblUpload.Location = new System.Drawing.Point(460, 266);
            this.lblUpload.Text = "";
            this.lblUpload.Name = "lblUpload";
            // 
            // lnkWSGEvent
            // 
            this.lnkWSGEvent.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lnkWSGEvent.Size = new System.Drawing.Size(760, 23);
            this.lnkWSGEvent.Name = "lnkWSGEvent";
            this.lnkWSGEvent.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkWSGEvent_LinkClicked);
            // 
            // lblPilotName
            // 
            this.lblPilotName.AutoSize = true;
            this.lblPilotName.Location = new System.Drawing.Point(8, 13);
            this.lblPilotName.Text = "Pilot name";
            this.lblPilotName.Name = "lblPilotName";
            // 
            // txtPilotName
            // 
            this.txtPilotName.Location = new System.Drawing.Point(130, 10);
            this.txtPilotName.Size = new System.Drawing.Size(200, 23);
            this.txtPilotName.Name = "txtPilotName";
            // 
            // lblPilotID
            // 
            this.lblPilotID.AutoSize = true;
            this.lblPilotID.Location = new System.Drawing.Point(8, 43);
            this.lblPilotID.Text = "Pilot ID";
            this.lblPilotID.Name = "lblPilotID";
            // 
            // txtPilotID
            // 
            this.txtPilotID.Location = new System.Drawing.Point(130, 40);
            this.txtPilotID.Size = new System.Drawing.Size(200, 23);
            this.txtPilotID.Name = "txtPilotID";
            // 
            // lblGroup
            // 
            this.lblGroup.AutoSize = true;
            this.lblGroup.Location = new System.Drawing.Point(8, 73);
            this.lblGroup.Text = "Group";
            this.lblGroup.Name = "lblGroup";
            // 
            // txtGroup
            // 
            this.txtGroup.Location = new System.Drawing.Point(130, 70);
            this.txtGroup.Size = new System.Drawing.Size(200, 23);
            this.txtGroup.Name = "txtGroup";
            this.txtGroup.TextChanged += new System.EventHandler(this.txtGroup_TextChanged);
            // 
            // lblGroupSecret
            // 
            this.lblGroupSecret.AutoSize = true;
            this.lblGroupSecret.Location = new System.Drawing.Point(8, 103);
            this.lblGroupSecret.Text = "Group secret";
            this.lblGroupSecret.Name = "lblGroupSecret";
            // 
            // txtSecret
            // 
            this.txtSecret.Location = new System.Drawing.Point(130, 100);
            this.txtSecret.Size = new System.Drawing.Size(200, 23);
            this.txtSecret.Name = "txtSecret";
            // 
            // lblServerURL
            // 
            this.lblServerURL.AutoSize = true;
            this.lblServerURL.Location = new System.Drawing.Point(8, 133);
            this.lblServerURL.Text = "Server URL";
            this.lblServerURL.Name = "lblServerURL";
            // 
            // txtServerURL
            // 
            this.txtServerURL.Location = new System.Drawing.Point(130, 130);
            this.txtServerURL.Size = new System.Drawing.Size(300, 23);
            this.txtServerURL.Name = "txtServerURL";
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new System.Drawing.Point(8, 163);
            this.lblPort.Text = "Web port";
            this.lblPort.Name = "lblPort";
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(130, 160);
            this.txtPort.Size = new System.Drawing.Size(80, 23);
            this.txtPort.Name = "txtPort";
            // 
            // lblTaskFolder
            // 
            this.lblTaskFolder.AutoSize = true;
            this.lblTaskFolder.Location = new System.Drawing.Point(8, 193);
            this.lblTaskFolder.Text = "Task folder";
            this.lblTaskFolder.Name = "lblTaskFolder";
            // 
            // txtTaskFolder
            // 
            this.txtTaskFolder.Location = new System.Drawing.Point(130, 190);
            this.txtTaskFolder.Size = new System.Drawing.Size(300, 23);
            this.txtTaskFolder.Name = "txtTaskFolder";
            // 
            // lblSimbriefId
            // 
            this.lblSimbriefId.AutoSize = true;
            this.lblSimbriefId.Location = new System.Drawing.Point(8, 223);
            this.lblSimbriefId.Text = "Simbrief ID";
            this.lblSimbriefId.Name = "lblSimbriefId";
            // 
            // txtSimbriefId
            // 
            this.txtSimbriefId.Location = new System.Drawing.Point(130, 220);
            this.txtSimbriefId.Size = new System.Drawing.Size(200, 23);
            this.txtSimbriefId.Name = "txtSimbriefId";
            // 
            // lblSimbriefURL
            // 
            this.lblSimbriefURL.AutoSize = true;
            this.lblSimbriefURL.Location = new System.Drawing.Point(8, 253);
            this.lblSimbriefURL.Text = "Simbrief URL";
            this.lblSimbriefURL.Name = "lblSimbriefURL";
            // 
            // txtSimbriefURL
            // 
            this.txtSimbriefURL.Location = new System.Drawing.Point(130, 250);
            this.txtSimbriefURL.Size = new System.Drawing.Size(300, 23);
            this.txtSimbriefURL.Name = "txtSimbriefURL";
            // 
            // lblWSGURL
            // 
            this.lblWSGURL.AutoSize = true;
            this.lblWSGURL.Location = new System.Drawing.Point(8, 283);
            this.lblWSGURL.Text = "WeSimGlide URL";
            this.lblWSGURL.Name = "lblWSGURL";
            // 
            // txtWSGURL
            // 
            this.txtWSGURL.Location = new System.Drawing.Point(130, 280);
            this.txtWSGURL.Size = new System.Drawing.Size(300, 23);
            this.txtWSGURL.Name = "txtWSGURL";
            // 
            // btnSetSecret
            // 
            this.btnSetSecret.Location = new System.Drawing.Point(336, 98);
            this.btnSetSecret.Size = new System.Drawing.Size(100, 27);
            this.btnSetSecret.Text = "Set secret";
            this.btnSetSecret.UseVisualStyleBackColor = true;
            this.btnSetSecret.Name = "btnSetSecret";
            this.btnSetSecret.Click += new System.EventHandler(this.btnSetSecret_Click);
            // 
            // lblSecretResult
            // 
            this.lblSecretResult.AutoSize = true;
            this.lblSecretResult.Location = new System.Drawing.Point(442, 104);
            this.lblSecretResult.Text = "";
            this.lblSecretResult.Name = "lblSecretResult";
            // 
            // chkAltitudeImperial
            // 
            this.chkAltitudeImperial.AutoSize = true;
            this.chkAltitudeImperial.Location = new System.Drawing.Point(460, 134);
            this.chkAltitudeImperial.Text = "Altitude in feet";
            this.chkAltitudeImperial.UseVisualStyleBackColor = true;
            this.chkAltitudeImperial.Name = "chkAltitudeImperial";
            // 
            // chkDistanceImperial
            // 
            this.chkDistanceImperial.AutoSize = true;
            this.chkDistanceImperial.Location = new System.Drawing.Point(460, 156);
            this.chkDistanceImperial.Text = "Distance in nm";
            this.chkDistanceImperial.UseVisualStyleBackColor = true;
            this.chkDistanceImperial.Name = "chkDistanceImperial";
            // 
            // chkSpeedImperial
            // 
            this.chkSpeedImperial.AutoSize = true;
            this.chkSpeedImperial.Location = new System.Drawing.Point(460, 178);
            this.chkSpeedImperial.Text = "Speed in knots";
            this.chkSpeedImperial.UseVisualStyleBackColor = true;
            this.chkSpeedImperial.Name = "chkSpeedImperial";
            // 
            // chkClimbImperial
            // 
            this.chkClimbImperial.AutoSize = true;
            this.chkClimbImperial.Location = new System.Drawing.Point(460, 200);
            this.chkClimbImperial.Text = "Climb in knots";
            this.chkClimbImperial.UseVisualStyleBackColor = true;
            this.chkClimbImperial.Name = "chkClimbImperial";
            // 
            // chkNoTactical
            // 
            this.chkNoTactical.AutoSize = true;
            this.chkNoTactical.Location = new System.Drawing.Point(460, 222);
            this.chkNoTactical.Text = "No tactical data";
            this.chkNoTactical.UseVisualStyleBackColor = true;
            this.chkNoTactical.Name = "chkNoTactical";
            // 
            // chkCopyToSim
            // 
            this.chkCopyToSim.AutoSize = true;
            this.chkCopyToSim.Location = new System.Drawing.Point(460, 244);
            this.chkCopyToSim.Text = "Copy task files to the sim folders";
            this.chkCopyToSim.UseVisualStyleBackColor = true;
            this.chkCopyToSim.Name = "chkCopyToSim";
            // 
            // chkRecorder
            // 
            this.chkRecorder.AutoSize = true;
            this.chkRecorder.Location = new System.Drawing.Point(460, 266);
            this.chkRecorder.Text = "Flight recorder";
            this.chkRecorder.UseVisualStyleBackColor = true;
            this.chkRecorder.Name = "chkRecorder";
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(130, 310);
            this.btnSave.Size = new System.Drawing.Size(100, 27);
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Name = "btnSave";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus});
            this.statusStrip.Name = "statusStrip";
            // 
            // lblStatus
            // 
            this.lblStatus.Spring = true;
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblStatus.Name = "lblStatus";
            // 
            // colName
            // 
            this.colName.Text = "Name";
            this.colName.Width = 150;
            // 
            // colAircraft
            // 
            this.colAircraft.Text = "Aircraft";
            this.colAircraft.Width = 160;
            // 
            // colDistance
            // 
            this.colDistance.Text = "Distance";
            this.colDistance.Width = 90;
            // 
            // colAltitude
            // 
            this.colAltitude.Text = "Altitude";
            this.colAltitude.Width = 90;
            // 
            // colSpeed
            // 
            this.colSpeed.Text = "Speed";
            this.colSpeed.Width = 80;
            // 
            // colClimb
            // 
            this.colClimb.Text = "Climb";
            this.colClimb.Width = 80;
            // 
            // simTimer
            // 
            this.simTimer.Tick += new System.EventHandler(this.simTimer_Tick);
            // 
            // sendTimer
            // 
            this.sendTimer.Interval = 1000;
            this.sendTimer.Tick += new System.EventHandler(this.sendTimer_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 451);
            this.Controls.Add(this.tabs);
            this.Controls.Add(this.statusStrip);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "MainForm";
            this.Text = "BelriVik";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.tabs.ResumeLayout(false);
            this.tabGroup.ResumeLayout(false);
            this.tabTask.ResumeLayout(false);
            this.tabTask.PerformLayout();
            this.tabWSG.ResumeLayout(false);
            this.tabSettings.ResumeLayout(false);
            this.tabSettings.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TabControl tabs;
        private System.Windows.Forms.TabPage tabGroup;
        private System.Windows.Forms.TabPage tabTask;
        private System.Windows.Forms.TabPage tabWSG;
        private System.Windows.Forms.TabPage tabSettings;
        private System.Windows.Forms.ListView lvGroup;
        private System.Windows.Forms.Button btnTaskOpen;
        private System.Windows.Forms.Button btnTaskSimbrief;
        private System.Windows.Forms.Button btnServerCheck;
        private System.Windows.Forms.Button btnTaskDownload;
        private System.Windows.Forms.CheckBox chkTaskForce;
        private System.Windows.Forms.Button btnTaskB21;
        private System.Windows.Forms.TextBox txtTask;
        private System.Windows.Forms.ListBox lbTaskEvents;
        private System.Windows.Forms.Label lblUploadPln;
        private System.Windows.Forms.TextBox txtUploadPln;
        private System.Windows.Forms.Button btnUploadPln;
        private System.Windows.Forms.Label lblUploadWpr;
        private System.Windows.Forms.TextBox txtUploadWpr;
        private System.Windows.Forms.Button btnUploadWpr;
        private System.Windows.Forms.CheckBox chkUploadInfo;
        private System.Windows.Forms.Button btnUpload;
        private System.Windows.Forms.Label lblUpload;
        private System.Windows.Forms.LinkLabel lnkWSGEvent;
        private System.Windows.Forms.Label lblPilotName;
        private System.Windows.Forms.TextBox txtPilotName;
        private System.Windows.Forms.Label lblPilotID;
        private System.Windows.Forms.TextBox txtPilotID;
        private System.Windows.Forms.Label lblGroup;
        private System.Windows.Forms.TextBox txtGroup;
        private System.Windows.Forms.Label lblGroupSecret;
        private System.Windows.Forms.TextBox txtSecret;
        private System.Windows.Forms.Label lblServerURL;
        private System.Windows.Forms.TextBox txtServerURL;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.Label lblTaskFolder;
        private System.Windows.Forms.TextBox txtTaskFolder;
        private System.Windows.Forms.Label lblSimbriefId;
        private System.Windows.Forms.TextBox txtSimbriefId;
        private System.Windows.Forms.Label lblSimbriefURL;
        private System.Windows.Forms.TextBox txtSimbriefURL;
        private System.Windows.Forms.Label lblWSGURL;
        private System.Windows.Forms.TextBox txtWSGURL;
        private System.Windows.Forms.Button btnSetSecret;
        private System.Windows.Forms.Label lblSecretResult;
        private System.Windows.Forms.CheckBox chkAltitudeImperial;
        private System.Windows.Forms.CheckBox chkDistanceImperial;
        private System.Windows.Forms.CheckBox chkSpeedImperial;
        private System.Windows.Forms.CheckBox chkClimbImperial;
        private System.Windows.Forms.CheckBox chkNoTactical;
        private System.Windows.Forms.CheckBox chkCopyToSim;
        private System.Windows.Forms.CheckBox chkRecorder;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel lblStatus;
        private System.Windows.Forms.ColumnHeader colName;
        private System.Windows.Forms.ColumnHeader colAircraft;
        private System.Windows.Forms.ColumnHeader colDistance;
        private System.Windows.Forms.ColumnHeader colAltitude;
        private System.Windows.Forms.ColumnHeader colSpeed;
        private System.Windows.Forms.ColumnHeader colClimb;
        private System.Windows.Forms.Timer simTimer;
        private System.Windows.Forms.Timer sendTimer;
    }
}
