using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BTAtalaSoftImageUtilitiesLite
{
    partial class BTAtalasoftImageToolBar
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BTAtalasoftImageToolBar));
            this.toolStripAtalasoftImageMain = new System.Windows.Forms.ToolStrip();
            this.toolStripPointer = new System.Windows.Forms.ToolStripButton();
            this.toolStripSelection = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripZoomOut = new System.Windows.Forms.ToolStripButton();
            this.toolStripZoomIn = new System.Windows.Forms.ToolStripButton();
            this.toolStripDropDownButton2 = new System.Windows.Forms.ToolStripDropDownButton();
            this.noneToolStripZoom = new System.Windows.Forms.ToolStripMenuItem();
            this.bestFitToolStripZoom = new System.Windows.Forms.ToolStripMenuItem();
            this.bestFitShrinkOnlyToolStripZoom = new System.Windows.Forms.ToolStripMenuItem();
            this.fitToWidthToolStripZoom = new System.Windows.Forms.ToolStripMenuItem();
            this.fitToHeightToolStripZoom = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripRotateLeft = new System.Windows.Forms.ToolStripButton();
            this.toolStripRotateRight = new System.Windows.Forms.ToolStripButton();
            this.toolStripRotate180 = new System.Windows.Forms.ToolStripButton();
            this.toolStripAtalasoftImageMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripAtalasoftImageMain
            // 
            this.toolStripAtalasoftImageMain.BackColor = System.Drawing.Color.WhiteSmoke;
            this.toolStripAtalasoftImageMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripAtalasoftImageMain.Enabled = false;
            this.toolStripAtalasoftImageMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripAtalasoftImageMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPointer,
            this.toolStripSelection,
            this.toolStripSeparator1,
            this.toolStripDropDownButton2,
            this.toolStripZoomOut,
            this.toolStripZoomIn,
            this.toolStripSeparator3,
            this.toolStripRotateLeft,
            this.toolStripRotateRight,
            this.toolStripRotate180});
            this.toolStripAtalasoftImageMain.Location = new System.Drawing.Point(0, 0);
            this.toolStripAtalasoftImageMain.Name = "toolStripAtalasoftImageMain";
            this.toolStripAtalasoftImageMain.Size = new System.Drawing.Size(336, 25);
            this.toolStripAtalasoftImageMain.TabIndex = 3;
            this.toolStripAtalasoftImageMain.Visible = false;
            this.toolStripAtalasoftImageMain.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripAtalasoftImageMain_ItemClicked);
            // 
            // toolStripPointer
            // 
            this.toolStripPointer.Checked = true;
            this.toolStripPointer.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripPointer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripPointer.Enabled = false;
            this.toolStripPointer.Image = ((System.Drawing.Image)(BTAtalaSoftUtilities.Properties.Resources.ControlInteractiveButton));
            this.toolStripPointer.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripPointer.Name = "toolStripPointer";
            this.toolStripPointer.Size = new System.Drawing.Size(28, 29);
            this.toolStripPointer.Text = "Pointer";
            this.toolStripPointer.Visible = false;
            // 
            // toolStripSelection
            // 
            this.toolStripSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripSelection.Enabled = false;
            this.toolStripSelection.Image = ((System.Drawing.Image)(BTAtalaSoftUtilities.Properties.Resources.RectangleSelection));
            this.toolStripSelection.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSelection.Name = "toolStripSelection";
            this.toolStripSelection.Size = new System.Drawing.Size(28, 29);
            this.toolStripSelection.Text = "Selection Tool";
            this.toolStripSelection.Visible = false;
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 32);
            this.toolStripSeparator1.Visible = false;
            // 
            // toolStripZoomOut
            // 
            this.toolStripZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripZoomOut.Image = ((System.Drawing.Image)(BTAtalaSoftUtilities.Properties.Resources.Zoom_Out));
            this.toolStripZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripZoomOut.Name = "toolStripZoomOut";
            this.toolStripZoomOut.Size = new System.Drawing.Size(28, 29);
            this.toolStripZoomOut.Text = "Zoom Out";
            // 
            // toolStripZoomIn
            // 
            this.toolStripZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripZoomIn.Image = ((System.Drawing.Image)(BTAtalaSoftUtilities.Properties.Resources.Zoom_In));
            this.toolStripZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripZoomIn.Name = "toolStripZoomIn";
            this.toolStripZoomIn.Size = new System.Drawing.Size(28, 29);
            this.toolStripZoomIn.Text = "Zoom In";
            // 
            // toolStripDropDownButton2
            // 
            this.toolStripDropDownButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButton2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.noneToolStripZoom,
            this.bestFitToolStripZoom,
            this.bestFitShrinkOnlyToolStripZoom,
            this.fitToWidthToolStripZoom,
            this.fitToHeightToolStripZoom});
            this.toolStripDropDownButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton2.Image")));
            this.toolStripDropDownButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton2.Name = "toolStripDropDownButton2";
            this.toolStripDropDownButton2.Size = new System.Drawing.Size(89, 22);
            this.toolStripDropDownButton2.Text = "Zoom Mode:";
            // 
            // noneToolStripZoom
            // 
            this.noneToolStripZoom.Name = "noneToolStripZoom";
            this.noneToolStripZoom.Size = new System.Drawing.Size(176, 22);
            this.noneToolStripZoom.Text = "None";
            this.noneToolStripZoom.Click += new System.EventHandler(this.noneToolStripZoom_Click);
            // 
            // bestFitToolStripZoom
            // 
            this.bestFitToolStripZoom.Name = "bestFitToolStripZoom";
            this.bestFitToolStripZoom.Size = new System.Drawing.Size(176, 22);
            this.bestFitToolStripZoom.Text = "Best Fit";
            this.bestFitToolStripZoom.Click += new System.EventHandler(this.bestFitToolStripZoom_Click);
            // 
            // bestFitShrinkOnlyToolStripZoom
            // 
            this.bestFitShrinkOnlyToolStripZoom.Name = "bestFitShrinkOnlyToolStripZoom";
            this.bestFitShrinkOnlyToolStripZoom.Size = new System.Drawing.Size(176, 22);
            this.bestFitShrinkOnlyToolStripZoom.Text = "Best Fit Shrink Only";
            this.bestFitShrinkOnlyToolStripZoom.ToolTipText = "Best Fit Shrink Only";
            this.bestFitShrinkOnlyToolStripZoom.Visible = false;
            this.bestFitShrinkOnlyToolStripZoom.Click += new System.EventHandler(this.bestFitShrinkOnlyToolStripZoom_Click);
            // 
            // fitToWidthToolStripZoom
            // 
            this.fitToWidthToolStripZoom.Name = "fitToWidthToolStripZoom";
            this.fitToWidthToolStripZoom.Size = new System.Drawing.Size(176, 22);
            this.fitToWidthToolStripZoom.Text = "Fit to Width";
            this.fitToWidthToolStripZoom.Click += new System.EventHandler(this.fitToWidthToolStripZoom_Click);
            // 
            // fitToHeightToolStripZoom
            // 
            this.fitToHeightToolStripZoom.Name = "fitToHeightToolStripZoom";
            this.fitToHeightToolStripZoom.Size = new System.Drawing.Size(176, 22);
            this.fitToHeightToolStripZoom.Text = "Fit to Height";
            this.fitToHeightToolStripZoom.Click += new System.EventHandler(this.fitToHeightToolStripZoom_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 32);
            // 
            // toolStripRotateLeft
            // 
            this.toolStripRotateLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripRotateLeft.Image = ((System.Drawing.Image)(resources.GetObject("toolStripRotateLeft.Image")));
            this.toolStripRotateLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripRotateLeft.Name = "toolStripRotateLeft";
            this.toolStripRotateLeft.Size = new System.Drawing.Size(28, 29);
            this.toolStripRotateLeft.Text = "Rotate Left";
            // 
            // toolStripRotateRight
            // 
            this.toolStripRotateRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripRotateRight.Image = ((System.Drawing.Image)(resources.GetObject("toolStripRotateRight.Image")));
            this.toolStripRotateRight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripRotateRight.Name = "toolStripRotateRight";
            this.toolStripRotateRight.Size = new System.Drawing.Size(28, 29);
            this.toolStripRotateRight.Text = "Rotate Right";
            // 
            // toolStripRotate180
            // 
            this.toolStripRotate180.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripRotate180.Image = ((System.Drawing.Image)(resources.GetObject("toolStripRotate180.Image")));
            this.toolStripRotate180.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripRotate180.Name = "toolStripRotate180";
            this.toolStripRotate180.Size = new System.Drawing.Size(28, 29);
            this.toolStripRotate180.Text = "Rotate 180";
            // 
            // BTAtalasoftImageToolBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripAtalasoftImageMain);
            this.Name = "BTAtalasoftImageToolBar";
            this.Size = new System.Drawing.Size(336, 25);
            this.toolStripAtalasoftImageMain.ResumeLayout(false);
            this.toolStripAtalasoftImageMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ToolStrip toolStripAtalasoftImageMain;
        private ToolStripButton toolStripPointer;
        private ToolStripButton toolStripSelection;
        private ToolStripButton toolStripZoomOut;
        private ToolStripButton toolStripZoomIn;
        private ToolStripDropDownButton toolStripDropDownButton2;
        private ToolStripMenuItem noneToolStripZoom;
        private ToolStripMenuItem bestFitToolStripZoom;
        private ToolStripMenuItem fitToWidthToolStripZoom;
        private ToolStripMenuItem fitToHeightToolStripZoom;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton toolStripRotateLeft;
        private ToolStripButton toolStripRotateRight;
        private ToolStripButton toolStripRotate180;
        private ToolStripMenuItem bestFitShrinkOnlyToolStripZoom;
    }
}
