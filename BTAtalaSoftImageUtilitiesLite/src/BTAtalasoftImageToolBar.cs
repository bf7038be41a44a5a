/*
 * A toolbar user control that drives an AnnotateViewer and a ThumbnailView supplied by the host,
 * both assigned through properties before the strip is used. All main-strip button clicks go
 * through one ItemClicked handler, which dispatches on the clicked item's Text. The zoom-mode menu
 * items call SetZoomMode, which sets the viewer's AutoZoom and then checks exactly one menu item
 * by its index. Rotation loads each affected frame into the viewer, rotates it, writes it back to
 * its file through the temp path, refreshes its thumbnail, and finally raises ImageChanged once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Atalasoft.Annotate;
using Atalasoft.Annotate.UI;
using Atalasoft.Imaging;
using Atalasoft.Imaging.ImageProcessing.Transforms;
using Atalasoft.Imaging.WinControls;
using BTUtilityComponents;

namespace BTAtalaSoftImageUtilitiesLite
{
    public partial class BTAtalasoftImageToolBar : UserControl
    {
        /// <summary>
        /// Every zoom, selection and rotation handler reads this viewer without a null check, so
        /// BTAnnotationViewer must be set before the toolbar is enabled.
        /// </summary>
        AnnotateViewer anv1;
        /// <summary>
        /// Supplies the file path and frame index of each page that rotateImage reloads, saves and
        /// refreshes.
        /// </summary>
        ThumbnailView tnv1;
        /// <summary>
        /// Rotation scope: 0 rotates only the selected thumbnails when there is more than one item,
        /// and any other value rotates every item.
        /// </summary>
        int iImageRotationOption = 0;
        /// <summary>
        /// Read and written through BTCurrentZoomMode. SetZoomMode sets it to the mode it gives
        /// the viewer.
        /// </summary>
        AutoZoomMode currentZoomMode = AutoZoomMode.FitToWidth;
        int iCurrentVisiblePage = 1;
        /// <summary>
        /// Passed to BTUpdateAtalasoftImage each time a rotated frame is written back to its file.
        /// </summary>
        string btSystemTempPath = String.Empty;

        public BTAtalasoftImageToolBar()
        {
            InitializeComponent();
            // The designer also starts the strip hidden, so a host must set both ToolbarEnabled
            // and ToolbarVisible to true after wiring the viewers.
            toolStripAtalasoftImageMain.Enabled = false;
        }

        #region publicprops
        /// <summary>
        /// Backs iImageRotationOption. Only the value 0 selects the selected-thumbnails behaviour
        /// in rotateImage.
        /// </summary>
        public int RotationOption
        {
            get
            {
                return iImageRotationOption;
            }
            set
            {
                iImageRotationOption = value;
            }
        }
        /// <summary>
        /// Gets and sets the AnnotateViewer to be used by the BTAtalasoftImageToolBar.
        /// </summary>
        public AnnotateViewer BTAnnotationViewer
        {
            get
            {
                return anv1;
            }
            set
            {
                anv1 = value;
            }
        }
        /// <summary>
        /// Gets and sets the ThumbnailView to be used by the BTAtalasoftImageToolBar.
        /// </summary>
        public ThumbnailView BTThumbnailViewer
        {
            get
            {
                return tnv1;
            }
            set
            {
                tnv1 = value;
            }
        }
        /// <summary>
        /// Gets and sets the string value for the system temp path.
        /// </summary>
        public string BTSystemTempPath
        {
            get
            {
                return btSystemTempPath;
            }
            set
            {
                btSystemTempPath = value;
            }
        }
        /// <summary>
        /// Gets and sets the int value for the current visible page.
        /// </summary>
        public int BTCurrentVisiblePage
        {
            get
            {
                return iCurrentVisiblePage;
            }
            set
            {
                iCurrentVisiblePage = value;
            }
        }
        /// <summary>
        /// Gets and sets the AutoZoomMode to be used by the BTAtalasoftImageToolBar.
        /// </summary>
        public AutoZoomMode BTCurrentZoomMode
        {
            get
            {
                return currentZoomMode;
            }
            set
            {
                currentZoomMode = value;
            }
        }
        /// <summary>
        /// Gets and sets whether the Atalasoft BTAtalasoftImageToolBar is enabled.
        /// </summary>
        public bool ToolbarEnabled
        {
            get
            {
                return toolStripAtalasoftImageMain.Enabled;
            }
            set
            {
                toolStripAtalasoftImageMain.Enabled = value;
            }
        }
        /// <summary>
        /// Gets and sets whether the Atalasoft compact toolbar is visible.
        /// </summary>
        public bool ToolbarVisible
        {
            get
            {
                return toolStripAtalasoftImageMain.Visible;
            }
            set
            {
                toolStripAtalasoftImageMain.Visible = value;
            }
        }
        /// <summary>
        /// Sets whether the zoom buttons for the Atalasoft compact toolbar are enabled.
        /// </summary>
        public bool ZoomButtonsEnabled
        {
            // Write-only. SetZoomMode(None) turns both zoom buttons back on, whatever was set
            // here.
            set
            {
                toolStripZoomIn.Enabled = value;
                toolStripZoomOut.Enabled = value;
            }
        }
        /// <summary>
        /// Sets whether the rotate buttons for the Atalasoft compact toolbar are enabled
        /// </summary>
        public bool RotateButtonsEnabled
        {
            set
            {
                toolStripRotate180.Enabled = value;
                toolStripRotateLeft.Enabled = value;
                toolStripRotateRight.Enabled = value;
            }
        }
        #endregion
        #region publicmethods
        /// <summary>
        /// A wrapper method for SetZoomMode
        /// </summary>
        public void SetZoom(AutoZoomMode mode)
        {
            // Gives the host the same path as the menu items, so the menu check marks stay in step
            // with a mode set from code.
            SetZoomMode(mode);
        }
        #endregion
        #region events
        /// <summary>
        /// Raised once after each completed rotation pass, with a new object as sender rather than
        /// this control.
        /// </summary>
        public event EventHandler ImageChanged;
        public event EventHandler ImageZoomModeChanged;
        #endregion
        #region toolstrip_click_events
        /// <summary>
        /// A common on click method for all buttons in the Atalasoft image tool-bar.  This handles zoom in/out and rotation.
        /// </summary>
        private void toolStripAtalasoftImageMain_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Cases match the designer's Text values, so renaming a button's Text stops its case
            // from running. Clicking the "Zoom Mode:" drop-down matches no case, and its menu
            // items use their own Click handlers.
            switch (e.ClickedItem.Text)
            {
                // Pointer and Selection Tool do nothing here; the designer hides and disables both
                // buttons.
                case "Pointer":
                    {
                        break;
                    }
                case "Selection Tool":
                    {
                        break;
                    }
                case "Zoom In":
                    {
                        // Leaving an auto mode goes through SetZoomMode(None), which keeps the
                        // factor shown. From Fit to Width at, say, 0.63, the first Zoom In
                        // therefore gives 0.73.
                        if (anv1.AutoZoom != AutoZoomMode.None)
                        {
                            SetZoomMode(AutoZoomMode.None);
                        }
                        anv1.Zoom += .1;
                        break;
                    }
                case "Zoom Out":
                    {
                        if (anv1.AutoZoom != AutoZoomMode.None)
                        {
                            SetZoomMode(AutoZoomMode.None);
                        }
                        // Each click lowers the factor by 0.1 from its current value, so from 1.0
                        // it goes to 0.9, then 0.8, and no lower than 0.1.
                        if (anv1.Zoom > .1)
                        {
                            anv1.Zoom = Math.Max(anv1.Zoom - .1, .1);
                        }
                        break;
                    }
                case "Rotate Left":
                    {
                        // Each rotate button builds a RotateCommand with its angle, and
                        // rotateImage applies that same command to every affected frame.
                        rotateImage(new RotateCommand(-90));
                        break;
                    }
                case "Rotate Right":
                    {
                        rotateImage(new RotateCommand(90));
                        break;
                    }
                case "Rotate 180":
                    {
                        rotateImage(new RotateCommand(180));
                        break;
                    }
            }
        }
        /// <summary>
        /// ToolStrip button to set the AutoZoom property to None on the Atalasoft AnnotateviewControl to act as our default zoom mode. 
        /// </summary>
        private void noneToolStripZoom_Click(object sender, EventArgs e)
        {
            SetZoomMode(AutoZoomMode.None);
        }
        /// <summary>
        /// Sets the AutoZoom property on the Atalasoft Annotateviewer control and then resets the appropriate toolstrip button depending on the mode set. 
        /// This allows user to access the AutoZoom mode through the toolbars too.
        /// </summary>
        private void SetZoomMode(AutoZoomMode mode)
        {
            // The viewer's mode is set before any check marks change. The five indices must follow
            // the designer order None, Best Fit, Best Fit Shrink Only, Fit to Width, Fit to
            // Height. Inserting any non-menu item, such as a separator, makes the casts throw.
            anv1.AutoZoom = mode;
            currentZoomMode = mode;
            ToolStripMenuItem tsi;

            tsi = (ToolStripMenuItem)toolStripDropDownButton2.DropDownItems[0];
            tsi.CheckState = CheckState.Unchecked;
            tsi = (ToolStripMenuItem)toolStripDropDownButton2.DropDownItems[1];
            tsi.CheckState = CheckState.Unchecked;
            tsi = (ToolStripMenuItem)toolStripDropDownButton2.DropDownItems[2];
            tsi.CheckState = CheckState.Unchecked;
            tsi = (ToolStripMenuItem)toolStripDropDownButton2.DropDownItems[3];
            tsi.CheckState = CheckState.Unchecked;
            tsi = (ToolStripMenuItem)toolStripDropDownButton2.DropDownItems[4];
            tsi.CheckState = CheckState.Unchecked;


            // Only None re-enables the zoom buttons, keeping the factor shown. The other modes
            // leave the zoom buttons as they were.
            if (mode == AutoZoomMode.None)
            {
                toolStripZoomIn.Enabled = true;
                toolStripZoomOut.Enabled = true;

                tsi = (ToolStripMenuItem)toolStripDropDownButton2.DropDownItems[0];
                tsi.CheckState = CheckState.Checked;
            }
            else
            {
                // Each of the five listed modes checks exactly one item. Any other AutoZoomMode
                // value leaves all five unchecked. Best Fit Shrink Only is hidden in the designer
                // but is still checked when it is set through SetZoom.
                if (mode == AutoZoomMode.BestFit)
                {
                    tsi = (ToolStripMenuItem)toolStripDropDownButton2.DropDownItems[1];
                    tsi.CheckState = CheckState.Checked;
                }
                if (mode == AutoZoomMode.BestFitShrinkOnly)
                {
                    tsi = (ToolStripMenuItem)toolStripDropDownButton2.DropDownItems[2];
                    tsi.CheckState = CheckState.Checked;
                }
                if (mode == AutoZoomMode.FitToWidth)
                {
                    tsi = (ToolStripMenuItem)toolStripDropDownButton2.DropDownItems[3];
                    tsi.CheckState = CheckState.Checked;
                }
                if (mode == AutoZoomMode.FitToHeight)
                {
                    tsi = (ToolStripMenuItem)toolStripDropDownButton2.DropDownItems[4];
                    tsi.CheckState = CheckState.Checked;
                }
            }
            raiseImageZoomModeChangedEvent();
        }
        /// <summary>
        /// ToolStrip button to set the AutoZoom property to BestFit on the Atalasoft AnnotateviewControl. 
        /// </summary>
        private void bestFitToolStripZoom_Click(object sender, EventArgs e)
        {
            SetZoomMode(AutoZoomMode.BestFit);
        }

        /// <summary>
        /// ToolStrip button to set the AutoZoom property to BestFitShrinkOnly on the Atalasoft AnnotateviewControl. 
        /// </summary>
        private void bestFitShrinkOnlyToolStripZoom_Click(object sender, EventArgs e)
        {
            SetZoomMode(AutoZoomMode.BestFitShrinkOnly);
        }

        /// <summary>
        /// ToolStrip button to set the AutoZoom property to FitToWidth on the Atalasoft AnnotateviewControl.
        /// </summary>
        private void fitToWidthToolStripZoom_Click(object sender, EventArgs e)
        {
            SetZoomMode(AutoZoomMode.FitToWidth);
        }

        /// <summary>
        /// ToolStrip button to set the AutoZoom property to FitToHeight on the Atalasoft AnnotateviewControl. 
        /// </summary>
        private void fitToHeightToolStripZoom_Click(object sender, EventArgs e)
        {
            SetZoomMode(AutoZoomMode.FitToHeight);
        }
        #endregion
        #region methods_for_imageviewer_methods
        /// <summary>
        /// This method is used for switching Atalasoft annotation toolbar buttons between AuthorMode, selection rectangle mode, pointer mode.
        /// </summary>
        private void SwitchAnnotationAuthorMode(bool authoring)
        {
            // true switches the mouse to annotation authoring on selected annotations. false
            // switches to the rubberband selection tool with annotation interaction off.
            if (authoring)
            {
                anv1.MouseTool = MouseToolType.None;
                anv1.Annotations.InteractMode = AnnotateInteractMode.AuthorSelected;
            }
            else
            {
                anv1.Annotations.InteractMode = AnnotateInteractMode.None;
                // Nullness is tested before MouseTool is assigned, and the Changed handler is
                // attached only in that case, so repeated calls don't subscribe it twice. The
                // lines after this one rely on Selection being non-null once the mouse tool is
                // Selection.
                bool newSelection = (anv1.Selection == null);
                anv1.MouseTool = MouseToolType.Selection;
                if (newSelection)
                {
                    anv1.Selection.Changed += new RubberbandEventHandler(anv1_SelectionRectangleChanged);
                    anv1.Selection.ClickLock = false;
                }
                // Clears any rectangle left from the previous selection before the new one is
                // drawn.
                anv1.Selection.SetDisplayBounds(RectangleF.Empty);
            }
            // Runs in both branches, so Selection must already exist when authoring is true.
            anv1.Selection.Visible = !authoring;
            toolStripSelection.Checked = !authoring;
            toolStripPointer.Checked = authoring;

        }
        /// <summary>
        /// Fires when the user changes the rubberband rectangle.
        /// </summary>
        private void anv1_SelectionRectangleChanged(object sender, RubberbandEventArgs e)
        {
            Rectangle r = anv1.Selection.Bounds;
            RectangleF newBounds = new RectangleF(r.X, r.Y, r.Width, r.Height);
            // The switch to authoring comes before SelectFromBounds, so annotations inside the
            // rectangle are selected while InteractMode is AuthorSelected.
            SwitchAnnotationAuthorMode(true);
            anv1.Annotations.SelectFromBounds(newBounds, true);                
        }
        #endregion
        #region methods_for_imageutilities
        /// <summary>
        /// Rotate images by the rotate factor in the RotateCommand argument, save each modified image back to the file system and update the BTAtalasoftThumbnailViewer.
        /// If iImageRotationOption is 0 and the BTAtalasoftThumbnailViewer holds more than one item, only the selected Thumbnail items are rotated; otherwise all items are rotated.
        /// </summary>
        private void rotateImage(RotateCommand rc)
        {
            try
            {
                // With only one thumbnail, the else branch always runs, even when the option is 0,
                // so a single page rotates whether or not it is selected. With several items but
                // none selected, nothing rotates and no event is raised.
                if (iImageRotationOption == 0 && tnv1.Items.Count > 1)
                {
                    if (tnv1.SelectedItems.Count > 0)
                    {
                        foreach (Thumbnail t in tnv1.SelectedItems)
                        {
                            // Clearing first leaves the viewer holding only the frame being
                            // processed. When the loop ends, the viewer shows the last rotated
                            // frame rather than the page it showed before.
                            anv1.Images.Clear();
                            anv1.Open(t.FilePath, t.FrameIndex);
                            BTAtalaSoftImageProcessingUtilities.BTProcessImageRotation(anv1, rc);
                            // The rotated image is saved to the same frame index of its file. The
                            // thumbnail is then refreshed from the in-memory image, so it matches
                            // without rereading the file.
                            BTAtalaSoftImageUtilities.BTUpdateAtalasoftImage(t.FilePath, anv1.Image, t.FrameIndex, btSystemTempPath);
                            tnv1.Items.Update(t, anv1.Image);
                        }
                        // Raised once per pass, after all selected pages are saved, not once per
                        // page.
                        raiseItemChangedEvent();
                    }
                }
                else
                {
                    // Same steps as the selected branch, applied to every thumbnail in list order.
                    foreach (Thumbnail t in tnv1.Items)
                    {
                        anv1.Images.Clear();
                        anv1.Open(t.FilePath, t.FrameIndex);
                        BTAtalaSoftImageProcessingUtilities.BTProcessImageRotation(anv1, rc);
                        BTAtalaSoftImageUtilities.BTUpdateAtalasoftImage(t.FilePath, anv1.Image, t.FrameIndex, btSystemTempPath);
                        tnv1.Items.Update(t, anv1.Image);
                    }
                    raiseItemChangedEvent();
                }
            }
            catch (Exception ex)
            {
                // An exception ends the pass. Frames already saved stay rotated, later frames are
                // left as they were, and ImageChanged is not raised.
                BTLog.BTLogInstance.Error(ex, "The following error occured in rotateImage()");
            }
        }
        private void raiseItemChangedEvent()
        {
            // Subscribers receive a new object as sender and empty EventArgs, so they cannot
            // identify this toolbar or the changed pages from the arguments.
            if (ImageChanged != null)
                ImageChanged(new object(), new EventArgs());
        }
        private void raiseImageZoomModeChangedEvent()
        {
            if (ImageZoomModeChanged != null)
                ImageZoomModeChanged(new object(), new EventArgs());
        }
        #endregion
    }
}
