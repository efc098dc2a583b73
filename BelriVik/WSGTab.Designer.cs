namespace BelriVik
{
    partial class WSGTab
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WSGTab));
            this.btnWSGRefreshEventList = new System.Windows.Forms.Button();
            this.lbWSGEvents = new System.Windows.Forms.ListBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnWSGManualTaskLoad = new System.Windows.Forms.Button();
            this.optWSGManual = new System.Windows.Forms.RadioButton();
            this.optWSGNone = new System.Windows.Forms.RadioButton();
            this.btnWSGDownloadAndSet = new System.Windows.Forms.Button();
            this.btnWSGCleanup = new System.Windows.Forms.Button();
            this.pnlWSGManualTask = new System.Windows.Forms.Panel();
            this.txtWSGTaskID = new System.Windows.Forms.TextBox();
            this.lblWSGTaskFetchMessage = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.pbWSGTaskSelectedStatus = new System.Windows.Forms.PictureBox();
            this.lblWSGTaskDetails = new System.Windows.Forms.TextBox();
            this.pnlWSGManualTask.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbWSGTaskSelectedStatus)).BeginInit();
            this.SuspendLayout();
            // 
            // btnWSGRefreshEventList
            // 
            this.btnWSGRefreshEventList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnWSGRefreshEventList.Location = new System.Drawing.Point(648, -1);
            this.btnWSGRefreshEventList.Margin = new System.Windows.Forms.Padding(4);
            this.btnWSGRefreshEventList.Name = "btnWSGRefreshEventList";
            this.btnWSGRefreshEventList.Size = new System.Drawing.Size(128, 35);
            this.btnWSGRefreshEventList.TabIndex = 1;
            this.btnWSGRefreshEventList.Text = "Refresh";
            this.toolTip1.SetToolTip(this.btnWSGRefreshEventList, "Click to refresh the list of group events from WeSimGlide.org");
            this.btnWSGRefreshEventList.UseVisualStyleBackColor = true;
            this.btnWSGRefreshEventList.Click += new System.EventHandler(this.btnWSGRefreshEventList_Click);
            // 
            // lbWSGEvents
            // 
            this.lbWSGEvents.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbWSGEvents.FormattingEnabled = true;
            this.lbWSGEvents.IntegralHeight = false;
            this.lbWSGEvents.ItemHeight = 17;
            this.lbWSGEvents.Location = new System.Drawing.Point(0, 0);
            this.lbWSGEvents.Margin = new System.Windows.Forms.Padding(4);
            this.lbWSGEvents.Name = "lbWSGEvents";
            this.lbWSGEvents.Size = new System.Drawing.Size(640, 118);
            this.lbWSGEvents.TabIndex = 0;
            this.toolTip1.SetToolTip(this.lbWSGEvents, "This is the list of group events published on WeSimGlide.org");
            this.lbWSGEvents.SelectedIndexChanged += new System.EventHandler(this.lbWSGEvents_SelectedIndexChanged);
            // 
            // btnWSGManualTaskLoad
            // 
            this.btnWSGManualTaskLoad.Location = new System.Drawing.Point(82, 1);
            this.btnWSGManualTaskLoad.Margin = new System.Windows.Forms.Padding(4);
            this.btnWSGManualTaskLoad.Name = "btnWSGManualTaskLoad";
            this.btnWSGManualTaskLoad.Size = new System.Drawing.Size(91, 26);
            this.btnWSGManualTaskLoad.TabIndex = 1;
            this.btnWSGManualTaskLoad.Text = "Get Info";
            this.toolTip1.SetToolTip(this.btnWSGManualTaskLoad, "Click to retrieve the task info from WeSimGlide.org");
            this.btnWSGManualTaskLoad.UseVisualStyleBackColor = true;
            this.btnWSGManualTaskLoad.Click += new System.EventHandler(this.btnWSGManualTaskLoad_Click);
            // 
            // optWSGManual
            // 
            this.optWSGManual.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.optWSGManual.Appearance = System.Windows.Forms.Appearance.Button;
            this.optWSGManual.Location = new System.Drawing.Point(648, 41);
            this.optWSGManual.Name = "optWSGManual";
            this.optWSGManual.Size = new System.Drawing.Size(128, 35);
            this.optWSGManual.TabIndex = 2;
            this.optWSGManual.TabStop = true;
            this.optWSGManual.Text = "Manual";
            this.optWSGManual.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.optWSGManual, "Click to manually enter the WeSimGlide.org task ID you wish to load");
            this.optWSGManual.UseVisualStyleBackColor = true;
            this.optWSGManual.CheckedChanged += new System.EventHandler(this.optWSGManual_CheckedChanged);
            // 
            // optWSGNone
            // 
            this.optWSGNone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.optWSGNone.Appearance = System.Windows.Forms.Appearance.Button;
            this.optWSGNone.Location = new System.Drawing.Point(648, 82);
            this.optWSGNone.Name = "optWSGNone";
            this.optWSGNone.Size = new System.Drawing.Size(128, 35);
            this.optWSGNone.TabIndex = 3;
            this.optWSGNone.TabStop = true;
            this.optWSGNone.Text = "None";
            this.optWSGNone.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.optWSGNone, "Click to deselect any WeSimGlide.org event or manually selected task");
            this.optWSGNone.UseVisualStyleBackColor = true;
            this.optWSGNone.CheckedChanged += new System.EventHandler(this.optWSGNone_CheckedChanged);
            // 
            // btnWSGDownloadAndSet
            // 
            this.btnWSGDownloadAndSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnWSGDownloadAndSet.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.btnWSGDownloadAndSet.Location = new System.Drawing.Point(648, 134);
            this.btnWSGDownloadAndSet.Margin = new System.Windows.Forms.Padding(4);
            this.btnWSGDownloadAndSet.Name = "btnWSGDownloadAndSet";
            this.btnWSGDownloadAndSet.Size = new System.Drawing.Size(128, 35);
            this.btnWSGDownloadAndSet.TabIndex = 5;
            this.btnWSGDownloadAndSet.Text = "Select";
            this.toolTip1.SetToolTip(this.btnWSGDownloadAndSet, "Click to download the task and set the tracker");
            this.btnWSGDownloadAndSet.UseVisualStyleBackColor = true;
            this.btnWSGDownloadAndSet.Click += new System.EventHandler(this.btnWSGDownloadAndSet_Click);
            // 
            // btnWSGCleanup
            // 
            this.btnWSGCleanup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnWSGCleanup.Location = new System.Drawing.Point(648, 227);
            this.btnWSGCleanup.Margin = new System.Windows.Forms.Padding(4);
            this.btnWSGCleanup.Name = "btnWSGCleanup";
            this.btnWSGCleanup.Size = new System.Drawing.Size(128, 35);
            this.btnWSGCleanup.TabIndex = 6;
            this.btnWSGCleanup.Text = "Cleanup";
            this.toolTip1.SetToolTip(this.btnWSGCleanup, "Click to delete all temporary files (DPHX and extracted files)");
            this.btnWSGCleanup.UseVisualStyleBackColor = true;
            this.btnWSGCleanup.Click += new System.EventHandler(this.btnWSGCleanup_Click);
            // 
            // pnlWSGManualTask
            // 
            this.pnlWSGManualTask.Controls.Add(this.btnWSGManualTaskLoad);
            this.pnlWSGManualTask.Controls.Add(this.txtWSGTaskID);
            this.pnlWSGManualTask.Location = new System.Drawing.Point(103, 122);
            this.pnlWSGManualTask.Name = "pnlWSGManualTask";
            this.pnlWSGManualTask.Size = new System.Drawing.Size(182, 30);
            this.pnlWSGManualTask.TabIndex = 10;
            // 
            // txtWSGTaskID
            // 
            this.txtWSGTaskID.Location = new System.Drawing.Point(0, 2);
            this.txtWSGTaskID.Name = "txtWSGTaskID";
            this.txtWSGTaskID.Size = new System.Drawing.Size(75, 23);
            this.txtWSGTaskID.TabIndex = 0;
            this.txtWSGTaskID.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtWSGTaskID.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtWSGTaskID_KeyPress);
            // 
            // lblWSGTaskFetchMessage
            // 
            this.lblWSGTaskFetchMessage.AutoSize = true;
            this.lblWSGTaskFetchMessage.Location = new System.Drawing.Point(291, 128);
            this.lblWSGTaskFetchMessage.Name = "lblWSGTaskFetchMessage";
            this.lblWSGTaskFetchMessage.Size = new System.Drawing.Size(0, 17);
            this.lblWSGTaskFetchMessage.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 127);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(97, 17);
            this.label1.TabIndex = 4;
            this.label1.Text = "WSG Task ID:";
            // 
            // pbWSGTaskSelectedStatus
            // 
            this.pbWSGTaskSelectedStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pbWSGTaskSelectedStatus.ErrorImage = null;
            this.pbWSGTaskSelectedStatus.Image = ((System.Drawing.Image)(resources.GetObject("pbWSGTaskSelectedStatus.Image")));
            this.pbWSGTaskSelectedStatus.Location = new System.Drawing.Point(685, 173);
            this.pbWSGTaskSelectedStatus.Margin = new System.Windows.Forms.Padding(4);
            this.pbWSGTaskSelectedStatus.Name = "pbWSGTaskSelectedStatus";
            this.pbWSGTaskSelectedStatus.Size = new System.Drawing.Size(50, 50);
            this.pbWSGTaskSelectedStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbWSGTaskSelectedStatus.TabIndex = 17;
            this.pbWSGTaskSelectedStatus.TabStop = false;
            // 
            // lblWSGTaskDetails
            // 
            this.lblWSGTaskDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblWSGTaskDetails.Location = new System.Drawing.Point(0, 149);
            this.lblWSGTaskDetails.Multiline = true;
            this.lblWSGTaskDetails.Name = "lblWSGTaskDetails";
            this.lblWSGTaskDetails.ReadOnly = true;
            this.lblWSGTaskDetails.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.lblWSGTaskDetails.Size = new System.Drawing.Size(640, 115);
            this.lblWSGTaskDetails.TabIndex = 18;
            // 
            // WSGTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblWSGTaskDetails);
            this.Controls.Add(this.lblWSGTaskFetchMessage);
            this.Controls.Add(this.btnWSGCleanup);
            this.Controls.Add(this.pbWSGTaskSelectedStatus);
            this.Controls.Add(this.btnWSGDownloadAndSet);
            this.Controls.Add(this.optWSGNone);
            this.Controls.Add(this.optWSGManual);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pnlWSGManualTask);
            this.Controls.Add(this.btnWSGRefreshEventList);
            this.Controls.Add(this.lbWSGEvents);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "WSGTab";
            this.Size = new System.Drawing.Size(776, 264);
            this.Load += new System.EventHandler(this.WSGTab_Load);
            this.pnlWSGManualTask.ResumeLayout(false);
            this.pnlWSGManualTask.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbWSGTaskSelectedStatus)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnWSGRefreshEventList;
        private System.Windows.Forms.ListBox lbWSGEvents;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Panel pnlWSGManualTask;
        private System.Windows.Forms.Button btnWSGManualTaskLoad;
        private System.Windows.Forms.TextBox txtWSGTaskID;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton optWSGManual;
        private System.Windows.Forms.RadioButton optWSGNone;
        private System.Windows.Forms.Button btnWSGDownloadAndSet;
        private System.Windows.Forms.PictureBox pbWSGTaskSelectedStatus;
        private System.Windows.Forms.Label lblWSGTaskFetchMessage;
        private System.Windows.Forms.Button btnWSGCleanup;
        private System.Windows.Forms.TextBox lblWSGTaskDetails;
    }
}
