namespace SellaTix
{
    partial class TifViewer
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
                bStopMemClear = true;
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
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.timerImageDownload = new System.Windows.Forms.Timer(this.components);
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.ultraStatusBarPluginStatus = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.checkBoxPrintDialog = new System.Windows.Forms.CheckBox();
            this.buttonContinue = new System.Windows.Forms.Button();
            this.comboBoxPrinters = new System.Windows.Forms.ComboBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraStatusBarPluginStatus)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // timerImageDownload
            // 
            this.timerImageDownload.Enabled = true;
            this.timerImageDownload.Interval = 1000;
            this.timerImageDownload.Tick += new System.EventHandler(this.timerImageDownload_Tick);
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer3.IsSplitterFixed = true;
            this.splitContainer3.Location = new System.Drawing.Point(0, 0);
            this.splitContainer3.Margin = new System.Windows.Forms.Padding(6);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.Controls.Add(this.ultraStatusBarPluginStatus);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.panel1);
            this.splitContainer3.Panel2.Controls.Add(this.splitContainer1);
            this.splitContainer3.Size = new System.Drawing.Size(1312, 752);
            this.splitContainer3.SplitterDistance = 25;
            this.splitContainer3.SplitterWidth = 2;
            this.splitContainer3.TabIndex = 5;
            // 
            // ultraStatusBarPluginStatus
            // 
            appearance1.BackColor = System.Drawing.Color.Sienna;
            appearance1.FontData.BoldAsString = "True";
            appearance1.FontData.Name = "Arial";
            appearance1.FontData.SizeInPoints = 9F;
            appearance1.ForeColor = System.Drawing.Color.White;
            this.ultraStatusBarPluginStatus.Appearance = appearance1;
            this.ultraStatusBarPluginStatus.Dock = System.Windows.Forms.DockStyle.Top;
            this.ultraStatusBarPluginStatus.Location = new System.Drawing.Point(0, 0);
            this.ultraStatusBarPluginStatus.Margin = new System.Windows.Forms.Padding(6);
            this.ultraStatusBarPluginStatus.Name = "ultraStatusBarPluginStatus";
            this.ultraStatusBarPluginStatus.Size = new System.Drawing.Size(1312, 44);
            this.ultraStatusBarPluginStatus.SizeGripVisible = Infragistics.Win.DefaultableBoolean.False;
            this.ultraStatusBarPluginStatus.TabIndex = 5;
            this.ultraStatusBarPluginStatus.WrapText = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.checkBoxPrintDialog);
            this.panel1.Controls.Add(this.buttonContinue);
            this.panel1.Controls.Add(this.comboBoxPrinters);
            this.panel1.Location = new System.Drawing.Point(78, 19);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(656, 213);
            this.panel1.TabIndex = 10;
            this.panel1.Visible = false;
            // 
            // checkBoxPrintDialog
            // 
            this.checkBoxPrintDialog.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.checkBoxPrintDialog.AutoSize = true;
            this.checkBoxPrintDialog.Location = new System.Drawing.Point(193, 30);
            this.checkBoxPrintDialog.Margin = new System.Windows.Forms.Padding(6);
            this.checkBoxPrintDialog.Name = "checkBoxPrintDialog";
            this.checkBoxPrintDialog.Size = new System.Drawing.Size(270, 29);
            this.checkBoxPrintDialog.TabIndex = 10;
            this.checkBoxPrintDialog.Text = "&Show Printer Properties";
            this.checkBoxPrintDialog.UseVisualStyleBackColor = true;
            this.checkBoxPrintDialog.Visible = false;
            // 
            // buttonContinue
            // 
            this.buttonContinue.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonContinue.AutoSize = true;
            this.buttonContinue.BackColor = System.Drawing.SystemColors.Control;
            this.buttonContinue.Location = new System.Drawing.Point(245, 144);
            this.buttonContinue.Margin = new System.Windows.Forms.Padding(6);
            this.buttonContinue.Name = "buttonContinue";
            this.buttonContinue.Size = new System.Drawing.Size(161, 47);
            this.buttonContinue.TabIndex = 12;
            this.buttonContinue.Text = "&Continue";
            this.buttonContinue.UseVisualStyleBackColor = false;
            this.buttonContinue.Visible = false;
            this.buttonContinue.Click += new System.EventHandler(this.buttonContinue_Click);
            // 
            // comboBoxPrinters
            // 
            this.comboBoxPrinters.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.comboBoxPrinters.FormattingEnabled = true;
            this.comboBoxPrinters.Location = new System.Drawing.Point(92, 85);
            this.comboBoxPrinters.Margin = new System.Windows.Forms.Padding(6);
            this.comboBoxPrinters.Name = "comboBoxPrinters";
            this.comboBoxPrinters.Size = new System.Drawing.Size(493, 33);
            this.comboBoxPrinters.TabIndex = 11;
            this.comboBoxPrinters.Visible = false;
            // 
            // splitContainer1
            // 
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(34, 173);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(6);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1MinSize = 155;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(830, 462);
            this.splitContainer1.SplitterDistance = 155;
            this.splitContainer1.SplitterWidth = 8;
            this.splitContainer1.TabIndex = 0;
            this.splitContainer1.Visible = false;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer2.IsSplitterFixed = true;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Margin = new System.Windows.Forms.Padding(6);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer2.Panel1MinSize = 31;
            this.splitContainer2.Size = new System.Drawing.Size(667, 462);
            this.splitContainer2.SplitterDistance = 32;
            this.splitContainer2.SplitterWidth = 8;
            this.splitContainer2.TabIndex = 0;
            this.splitContainer2.Visible = false;
            // 
            // TifViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.splitContainer3);
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "TifViewer";
            this.Size = new System.Drawing.Size(1312, 752);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TifViewer_KeyDown);
            this.Resize += new System.EventHandler(this.TifViewer_Resize);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraStatusBarPluginStatus)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Timer timerImageDownload;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar ultraStatusBarPluginStatus;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox checkBoxPrintDialog;
        private System.Windows.Forms.Button buttonContinue;
        private System.Windows.Forms.ComboBox comboBoxPrinters;
    }
}
