/*
 * Static helpers around the Atalasoft imaging library for loading, merging and editing multi-page
 * TIFF files and for setting up its viewer controls. The loading methods check a file with a
 * TiffDecoder, rewind the stream, count its frames, and then either decode one frame or add one
 * thumbnail per frame. Multi-file loading first copies every frame into a new temporary TIFF and
 * shows that file instead. The page-editing methods read a whole TIFF into a TiffFile, change its
 * page list, save it to a uniquely named temp file and copy that over the original. Most methods
 * catch exceptions and report them rather than throwing, signalling failure through a false, null
 * or empty-string return where the method returns a value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Atalasoft.Annotate;
using Atalasoft.Annotate.UI;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.Codec.Tiff;
using Atalasoft.Imaging.ColorManagement;
using Atalasoft.Imaging.ImageProcessing;
using Atalasoft.Imaging.WinControls;
using BTUtilityComponents;


namespace BTAtalaSoftImageUtilitiesLite
{
    /// <summary>
    /// Holds no fields, so calls share no state other than files on disk; each call is given the
    /// controls and temp directory it works on.
    /// </summary>
    public class BTAtalaSoftImageUtilities
    {
        #region BTAtalasoftLoadImageFile

        /// <summary>
        /// Returns the decoded frame at the zero-based index iPageToRetreive, or null when the path
        /// is empty, the file is missing or not a TIFF, the index is too large, or an error occurs.
        /// For a 3-frame file, index 2 returns the last page and index 3 returns null.
        /// </summary>
        public static AtalaImage BTAtalasoftGetSingleImageFromFile(string sImageFilePath, int iPageToRetreive)
        {
            AtalaImage btImage = null;
            int iImageCount = 0;
            try
            {
                // An empty path returns null without a message; a null path throws on Length and
                // is reported by the catch below.
                if (sImageFilePath.Length > 0)
                {
                    if (File.Exists(sImageFilePath))
                    {

                        // Create the TIFF decoder
                        TiffDecoder tifDecoder = new TiffDecoder();
                        using (AtalaFileStream fs = new AtalaFileStream(sImageFilePath, FileMode.Open, FileAccess.Read))
                        {
                            if (fs == null)
                            {
                                return null;
                            }
                            //is it a valid format for our decoder
                            if (!tifDecoder.IsValidFormat(fs))
                            {
                                fs.Close();
                                return null;
                            }
                            // The position is reset to the start so the next decoder call reads
                            // the file from its header rather than from wherever the previous call
                            // left the stream.
                            fs.Seek(0, SeekOrigin.Begin);

                            //get the # of images in the stream
                            iImageCount = tifDecoder.GetFrameCount(fs);
                            fs.Seek(0, SeekOrigin.Begin);

                            //read the requested page
                            if (iImageCount > 0 && iImageCount > iPageToRetreive)
                            {
                                // Only reached when the index is below the frame count, so the
                                // decoder is never asked for a frame past the end.
                                btImage = tifDecoder.Read(fs, iPageToRetreive, null);
                            }

                            fs.Close();
                        }
                    }
                }
                return btImage;
            }
            catch (Exception ex)
            {
                // Failures come back as null, the same value as a missing file, so callers cannot
                // tell the two apart from the return value alone.
                BTUtilities.BTMessageBox("The following error occured in BTAtalasoftGetSingleImageFromFile(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in BTAtalasoftGetSingleImageFromFile()");
                return null;
            }
        }

        /// <summary>
        /// Fills the thumbnail viewer with one item per frame, each holding the file path and
        /// zero-based frame index and labelled with a one-based caption, so a 3-frame file shows
        /// "Page 1" to "Page 3". Returns false for a non-TIFF file or an error, and true for an
        /// empty path or missing file after only clearing the viewer.
        /// </summary>
        public static bool BTAtalasoftLoadImageFile(ThumbnailView tnViewer, string sImageFilePath)
        {
            try
            {
                // Cleared before any checks, so even a false return leaves no thumbnails from an
                // earlier file in the viewer.
                tnViewer.Items.Clear();
                int iImageCount = 0;
                if (sImageFilePath.Length > 0)
                {
                    if (File.Exists(sImageFilePath))
                    {
                        // Create the TIFF decoder
                        TiffDecoder tifDecoder = new TiffDecoder();
                        using (AtalaFileStream fs = new AtalaFileStream(sImageFilePath, FileMode.Open, FileAccess.Read))
                        {
                            if (fs == null)
                            {
                                return false;
                            }
                            //is it a valid format for our decoder
                            if (!tifDecoder.IsValidFormat(fs))
                            {
                                fs.Close();
                                return false;
                            }
                            fs.Seek(0, SeekOrigin.Begin);

                            //get the # of images in the stream
                            iImageCount = tifDecoder.GetFrameCount(fs);
                            // The stream here is only used to count frames; the items added below
                            // are given the path and frame index rather than decoded images.
                            fs.Seek(0, SeekOrigin.Begin);

                            //make the thumbnail viewer asyncronous
                            tnViewer.Asynchronous = true;

                            //read the images and put them into the thumbnail viewer's item collection
                            for (int i = 0; i < iImageCount; i++)
                                tnViewer.Items.Add(sImageFilePath, i, "Page " + (i + 1));

                            fs.Close();
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in BTAtalasoftLoadImageFile(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in BTAtalasoftLoadImageFile()");
                return false;
            }
        }

        /// <summary>
        /// Merges every frame of the comma-separated files, in list order and then frame order,
        /// into one new temp TIFF and loads that into the viewer, so the thumbnails point at the
        /// temp file rather than the sources. For "a.tif,b.tif" with 2 and 3 pages the viewer shows
        /// Page 1 to Page 5. Empty entries and missing files are skipped; one non-TIFF entry ends
        /// the call with false. The temp file is left on disk because the thumbnails refer to it.
        /// </summary>
        public static bool BTAtalasoftLoadMultipleImageFiles(ThumbnailView tnViewer, string sImageList, bool bAppend, string sTempDirectory)
        {
            int iImageCount;
            // Doubled or trailing commas give empty entries, which the Length check below skips.
            string[] sImageArray = sImageList.Split(',');
            TiffFile multiPageOutput = null;
            FileStream multiPageFile = null;
            //The first thing we need to do is merge the files in the list into one temp tif file, then load that into the viewer
            string sMultiFilePath = sTempDirectory + "BTAtalasoftLoadMultipleImageFiles" + Guid.NewGuid().ToString() + ".tif";
            try
            {
                //clear the thumbnail viewer 
                try
                {
                    // A failure while clearing is ignored so it does not stop the load.
                    tnViewer.Items.Clear();
                }
                catch (Exception)
                {
                }

                iImageCount = 0;

                //merge images in the list into one temp tif file
                try
                {
                    // The temp directory is joined to the file name without a separator, so
                    // sTempDirectory must already end with one; the Guid in the name gives each
                    // call its own file.
                    multiPageFile = new FileStream(sMultiFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                    multiPageOutput = new TiffFile();
                }
                catch (Exception ex)
                {
                    BTUtilities.BTMessageBox("The following error occured in BTAtalasoftLoadMultipleImageFiles(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                    BTLog.BTLogInstance.Error(ex, "The following error occured in BTAtalasoftLoadMultipleImageFiles()");
                    return false;
                }

                foreach (string sImage in sImageArray)
                {
                    if (sImage.Length > 0)
                    {
                        if (File.Exists(sImage))
                        {

                            // Create the TIFF decoder
                            TiffDecoder tifDecoder = new TiffDecoder();
                            using (AtalaFileStream fs = new AtalaFileStream(sImage, FileMode.Open, FileAccess.Read))
                            {
                                if (fs == null)
                                {
                                    // Any early return here leaves the merged pages unsaved; the
                                    // finally block still closes the temp stream, leaving an empty
                                    // temp file behind.
                                    return false;
                                }
                                //is it a valid format for our decoder
                                if (!tifDecoder.IsValidFormat(fs))
                                {
                                    fs.Close();
                                    return false;
                                }
                                fs.Seek(0, SeekOrigin.Begin);

                                //get the # of images in the stream
                                iImageCount = tifDecoder.GetFrameCount(fs);
                                fs.Seek(0, SeekOrigin.Begin);

                                //read the images and add them to the merged tif file
                                for (int i = 0; i < iImageCount; i++)
                                {
                                    AtalaImage img = tifDecoder.Read(fs, i, null);
                                    // Each decoded frame becomes a new directory appended to the
                                    // merge, so page order follows the list and then each file's
                                    // frame order.
                                    multiPageOutput.Images.Add(new TiffDirectory(img));
                                }

                                fs.Close();
                            }
                        }
                    }
                }
                //save the merged file
                if (multiPageOutput.Images.Count > 0)
                {
                    // If no frame was collected nothing is written, so the temp file stays empty.
                    multiPageOutput.Save(multiPageFile);
                }

                if (multiPageFile != null)
                {
                    // Closed here so the merged data is on disk before it is reopened below; the
                    // second Close in finally does no harm on a FileStream.
                    multiPageFile.Close();
                }

                //load the merged temp file into the thumbnail viewer
                TiffDecoder finalDecoder = new TiffDecoder();

                // The merged file is read back through a decoder, so the page count shown is what
                // was actually saved, not what was added.
                using (AtalaFileStream fs = new AtalaFileStream(sMultiFilePath, FileMode.Open, FileAccess.Read))
                {
                    if (fs == null)
                    {
                        return false;
                    }
                    //is it a valid format for our decoder
                    if (!finalDecoder.IsValidFormat(fs))
                    {
                        fs.Close();
                        return false;
                    }
                    fs.Seek(0, SeekOrigin.Begin);

                    //get the # of images in the stream
                    iImageCount = finalDecoder.GetFrameCount(fs);
                    fs.Seek(0, SeekOrigin.Begin);

                    //make the thumbnail viewer asyncronous
                    tnViewer.Asynchronous = true;

                    //read the images and put them into the thumbnail viewer's item collection
                    for (int i = 0; i < iImageCount; i++)
                        tnViewer.Items.Add(sMultiFilePath, i, "Page " + (i + 1));

                    fs.Close();
                }
                return true;

            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in BTAtalasoftLoadMultipleImageFiles(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in BTAtalasoftLoadMultipleImageFiles()");
                return false;
            }
            finally
            {
                // Closes the temp stream on every exit path, including the early returns and
                // exceptions above.
                if (multiPageFile != null)
                {
                    multiPageFile.Close();
                }
            }
        }

        /// <summary>
        /// Opens only the first non-empty entry in the list that exists on disk; later entries are
        /// checked for existence but never opened. Returns true even when no entry exists. Errors
        /// are shown in a message box but not logged, and both catch branches handle them the same
        /// way.
        /// </summary>
        public static bool BTAtalasoftLoadMultipleImageFilesDocAnnView(DocumentAnnotationViewer davViewer, string sImageList, bool bAppend, string sTempDirectory, bool customAnnotationProvider)
        {
            string[] sImageArray = sImageList.Split(',');
            bool isFirstImage = true;

            try
            {
                //clear the document annotation viewer 
                try
                {
                    // A failure while clearing is ignored so the new document can still be opened.
                    BTClearAtalasoftDocumentAnnotationViewer(davViewer);
                }
                catch (Exception)
                {
                }

                foreach (string sImage in sImageArray)
                {
                    if (sImage.Length > 0)
                    {
                        if (File.Exists(sImage))
                        {
                            // The flag is cleared only after Open returns, so every later entry is
                            // passed over once one file has been opened.
                            if (isFirstImage)
                            {
                                if(customAnnotationProvider)
                                {
                                    // The custom provider gets the file path and is assigned
                                    // before Open so it is in place when the viewer loads the
                                    // document.
                                    BTAtalasoftAnnotationUtilities.BTAnnotationDataProvider adp = new BTAtalasoftAnnotationUtilities.BTAnnotationDataProvider();
                                    adp.BTImageFile = sImage;
                                    davViewer.AnnotationDataProvider = adp;
                                }
                                davViewer.Open(sImage);
                                isFirstImage = false;
                            }
                        }
                    }
                }
                return true;
            }
            catch (Atalasoft.Imaging.Codec.ImageReadException ex)
            {
                BTUtilities.BTMessageBox("The following error occured in BTAtalasoftLoadMultipleImageFilesDocAnnView(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                return false;
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in BTAtalasoftLoadMultipleImageFilesDocAnnView(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                return false;
            }
        }
        #endregion BTAtalasoftLoadImageFile

        #region Atalasoft Control Setup
        /// <summary>
        /// Clears the viewer's pages and then its annotation layers and undo history, so no
        /// annotations or undo steps from the previous document carry over.
        /// </summary>
        public static void BTClearAtalasoftDocumentAnnotationViewer(DocumentAnnotationViewer danv)
        {
            danv.Clear();
            danv.Annotations.Layers.Clear();
            danv.Annotations.UndoManager.Clear();
        }

        #endregion

        #region Atalasoft Control Utilites
        /// <summary>
        /// selectedPage is a zero-based frame index, matching the frame indexes given to the
        /// thumbnails above; returns false after reporting when the open fails.
        /// </summary>
        public static bool BTAtalasoftThumbnailSelectedItemChanged(AnnotateViewer anViewer, int  selectedPage, string sSelectedPageFilePath)
        {
            try
            {
                anViewer.Open(sSelectedPageFilePath, selectedPage);
                return true;
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in BTAtalasoftThumbnailSelectedItemChanged(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in BTAtalasoftThumbnailSelectedItemChanged()");
                return false;
            }
        }

        /// <summary>
        /// Builds a new temp TIFF from the thumbnails in their current viewer order, using each
        /// item's FilePath and FrameIndex, so items from several files or in a changed order are
        /// combined. Three items pointing at frames 2 and 0 of a.tif and frame 1 of b.tif give a
        /// 3-page file in that order. Returns the new path, or an empty string when the viewer is
        /// empty or an error occurs.
        /// </summary>
        public static string BTAtalasoftCreateImageFromThumbnails(ThumbnailView tnViewer, string sTempDirectory)
        {
            if (tnViewer.Items.Count > 0)
            {
                // Source streams are kept in a list and closed only in finally, after Save, so
                // every source is still open while the pages taken from it are written out.
                List<AtalaFileStream> aImages = new List<AtalaFileStream>();
                try
                {
                    string sImageSavingTo = sTempDirectory + "BTCreateImageFromThumbnails" + Guid.NewGuid().ToString() + ".tif";
                    TiffFile saveImages = new TiffFile();
                    foreach (Thumbnail item in tnViewer.Items)
                    {
                        AtalaFileStream fileStreamObj = new AtalaFileStream(item.FilePath, FileMode.Open, FileAccess.Read);
                        aImages.Add(fileStreamObj);

                        TiffFile tiffFile = new TiffFile();
                        // Reading with the item's frame index leaves that single page at position
                        // 0 of this TiffFile, which is the page appended below.
                        tiffFile.Read(fileStreamObj, item.FrameIndex);

                        saveImages.Images.Add(tiffFile.Images[0]);
                    }

                    saveImages.Save(sImageSavingTo);

                    return sImageSavingTo;
                }
                catch (Exception ex)
                {
                    BTUtilities.BTMessageBox("The following error occured in BTAtalasoftCreateImageFromThumbnails(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                    BTLog.BTLogInstance.Error(ex, "The following error occured in BTAtalasoftCreateImageFromThumbnails()");
                    return String.Empty;
                }
                finally
                {
                    // Runs on success, on error and after a loop that stopped part way, closing
                    // each stream that was opened.
                    foreach (AtalaFileStream fileStreamObj in aImages)
                    {
                        fileStreamObj.Close();
                    }
                }
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Clears both controls; exceptions from clearing are logged without a message box, and the
        /// outer catch is only reached if that logging itself throws. Returns true on every path.
        /// </summary>
        public static bool BTAtalasoftResetImageControls(ThumbnailView tnViewer, AnnotateViewer anViewer)
        {
            try
            {
                try
                {
                    tnViewer.Items.Clear();
                    anViewer.Images.Clear();
                }
                catch (Exception ex)
                {
                    BTLog.BTLogInstance.Error(ex, "The following error occured in BTAtalasoftResetImageControls(): These are due to bug in Atalasoft Control");
                }
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in BTAtalasoftResetImageControls(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in BTAtalasoftResetImageControls()");
            }
            return true;
        }
        #endregion BTAtalasoftUtilites

        #region Atalasoft Byte Aligning Image
        /// <summary>
        /// If any frame's width is not a multiple of 8, copies the source to btByteAlignFile,
        /// resamples each such frame in the copy to the next multiple of 8 with the same height,
        /// and saves the copy. A 1700-pixel-wide frame has remainder 4, padding 4, and becomes 1704
        /// wide. If all frames are aligned, btByteAlignFile is not written. Returns false only for
        /// a non-TIFF source, returns true for a missing one, and lets exceptions propagate.
        /// </summary>
        public static bool BTByteAlignImage(String sSourceFileName, String btByteAlignFile)
        {
            if (File.Exists(sSourceFileName))
            {
                TiffDecoder tifDecoder = new TiffDecoder();
                int iWidthPadding = 0;
                int imageCount = 0;
                using (AtalaFileStream fs = new AtalaFileStream(sSourceFileName, FileMode.Open, FileAccess.Read))
                {
                    if (fs == null)
                    {
                        return false;
                    }
                    //is it a valid format for our decoder
                    if (!tifDecoder.IsValidFormat(fs))
                    {
                        fs.Close();
                        return false;
                    }
                    fs.Seek(0, SeekOrigin.Begin);
                    //get the # of images in the stream
                    imageCount = tifDecoder.GetFrameCount(fs);
                    fs.Seek(0, SeekOrigin.Begin);

                    for (int imageIndex = 0; imageIndex < imageCount; imageIndex++)
                    {
                        AtalaImage img = tifDecoder.Read(fs, imageIndex, null);

                        // The first unaligned frame starts the whole conversion; the workspace
                        // then checks every page of the copy and the break ends the decoder loop.
                        if (img.Width % 8 != 0)
                        {
                            BTUtilities.BTCopyTemporaryFile(sSourceFileName, btByteAlignFile);
                            Workspace workspace = new Workspace();
                            workspace.Open(btByteAlignFile);
                            for (int loop = iWidthPadding; loop < workspace.Images.Count; loop++)
                            {

                                if (workspace.Images[loop].Width % 8 != 0)
                                {
                                    iWidthPadding = 8 - workspace.Images[loop].Width % 8;

                                    // The frame is made current so ApplyCommand resamples that
                                    // page rather than another one.
                                    workspace.Images.Current = workspace.Images[loop];
                                    workspace.ApplyCommand(new ResampleCommand(new Size(workspace.Images[loop].Width + iWidthPadding, workspace.Images[loop].Height)));
                                }
                            }

                            // Every page of the copy is saved with Group 3 fax compression,
                            // whatever compression the source used, overwriting the copy made
                            // above.
                            TiffEncoder tiffEncoder = new TiffEncoder(TiffCompression.Group3FaxEncoding);
                            workspace.Save(btByteAlignFile, tiffEncoder);
                            workspace.Dispose();
                            break;
                        }
                    }

                    fs.Close();
                }
            }
            return true;
        }
        #endregion Atalasoft Byte Aligning Image

        #region Atalasoft Annotation Control Utilities
        /// <summary>
        /// Applies fixed display settings to an annotate viewer: fit-to-width zoom, annotations
        /// clipped to the document, zero undo levels and synchronous loading. MultipageAnnotateMode
        /// is assigned twice, and the later false is the value that remains.
        /// </summary>
        public static void BTInitializeAtalasoftAnnotationView(AnnotateViewer anv)
        {
            anv.Name = "anv1";
            anv.Dock = DockStyle.Fill;
            anv.BackColor = Color.WhiteSmoke;
            anv.MultipageAnnotateMode = true;
            anv.Annotations.ClipToDocument = true;
            anv.Selection = null;
            anv.UndoManager.Levels = 0;
            anv.Annotations.DefaultSecurity = null;
            anv.DisplayProfile = null;
            anv.OutputProfile = null;
            anv.RotationSnapInterval = 10.0F;
            anv.RotationSnapThreshold = 2.0F;
            anv.MultipageAnnotateMode = false;
            anv.Asynchronous = false;
            anv.AutoZoom = AutoZoomMode.FitToWidth;
        }

        /// <summary>
        /// Sets 150x150 thumbnails loaded on a thread, with multi-extended selection; Asynchronous
        /// starts false here, and the loading methods above switch it to true before adding items.
        /// </summary>
        public static void BTInitializeAtalasoftThumbnailView(ThumbnailView tnv)
        {
            tnv.Name = "tnw1";
            tnv.Dock = DockStyle.Fill;
            tnv.BackColor = Color.WhiteSmoke;
            tnv.ThumbnailSize = new Size(150, 150);
            tnv.HighlightBackgroundColor = SystemColors.GradientActiveCaption;
            tnv.LoadMethod = ThumbLoadMethod.ByThread;
            tnv.SelectionMode = ThumbnailSelectionMode.MultiExtended;
            tnv.Asynchronous = false;
        }

        /// <summary>
        /// Sets up the combined document viewer: best-fit zoom on the image pane, 150x150
        /// thumbnails loaded immediately with single selection, first page selected on open, and a
        /// collapsing separator at least 160 wide.
        /// </summary>
        public static void BTInitializeAtalasoftDocumentAnnotationViewer(DocumentAnnotationViewer danv)
        {
            danv.Name = "danv1";
            danv.Dock = DockStyle.Fill;
            danv.ImageControl.BackColor = Color.WhiteSmoke;
            danv.Annotations.ClipToDocument = true;
            danv.ImageControl.Selection = null;
            danv.ImageControl.DisplayProfile = null;
            danv.ImageControl.OutputProfile = null;
            danv.ImageControl.AutoZoom = Atalasoft.Imaging.WinControls.AutoZoomMode.BestFit;
            danv.BackColor = Color.WhiteSmoke;
            danv.Annotations.DefaultSecurity = null;
            danv.Asynchronous = false;

            danv.ThumbnailControl.ThumbnailSize = new Size(150, 150);
            danv.ThumbnailControl.HighlightBackgroundColor = SystemColors.GradientActiveCaption;
            danv.ThumbnailControl.LoadMethod = ThumbLoadMethod.Immediate;
            danv.ThumbnailControl.SelectionMode = ThumbnailSelectionMode.Single;

            danv.SelectFirstPageOnOpen = true;
            
            // Annotation saving is routed through BTAnnotationSaveOptionsHandler, which supplies
            // the save options when the viewer saves annotations.
            danv.AnnotationSaveOptionsHandler = new AnnotationSaveOptionsHandler(BTAtalasoftAnnotationUtilities.BTAnnotationSaveOptionsHandler);

            danv.Annotations.ClipToDocument = true;
            danv.Separator.BackColor = Color.FromKnownColor(KnownColor.ActiveCaption);
            danv.Separator.Mode = ControlSeparator.Collapse;
            danv.Separator.MinSize = 160;
        }
        #endregion Atalasoft Annotation Control Utilities

        #region Atalasoft Image Viewing Utilites
        /// <summary>
        /// Replaces the zero-based page of filePath with image: the whole file is read, that page
        /// is swapped, the result is saved to a temp file, and the temp file is copied over the
        /// original. For a page index past the end the assignment throws before anything is saved,
        /// so the original stays unchanged and the error is reported.
        /// </summary>
        public static void BTUpdateAtalasoftImage(string filePath, AtalaImage image, int page, string sTempDirectory)
        {
            try
            {
                string savingPath = sTempDirectory + "BTUpdateAtalasoftImage" + Guid.NewGuid().ToString() + ".tif";
                TiffFile tiffFile = new TiffFile();

                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite))
                {
                    tiffFile.Read(fs);
                    // The new page is encoded with a TiffEncoder using its default settings, not
                    // the settings of the page it replaces.
                    tiffFile.Images[page] = new TiffDirectory(image, new TiffEncoder());

                    using (FileStream newfs = new FileStream(savingPath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                    {
                        tiffFile.Save(newfs);
                    }
                    fs.Close();
                }
                // The copy runs after both using blocks have closed their streams, so the original
                // is no longer open when it is overwritten.
                File.Copy(savingPath, filePath, true);
                File.Delete(savingPath);
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in BTUpdateAtalasoftImage(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in BTUpdateAtalasoftImage()");
            }
        }

        /// <summary>
        /// Removes the zero-based page from filePath by rewriting it through a temp file; removing
        /// page 1 from a 4-page file leaves the old pages 0, 2 and 3 as a 3-page file. An index out
        /// of range throws before saving, so the original is left as it was.
        /// </summary>
        public static void BTDeleteImagePage(string filePath, int page, string sTempDirectory)
        {
            try
            {
                string savingPath = sTempDirectory + "BTDeleteImagePage" + Guid.NewGuid().ToString() + ".tif";
                TiffFile tiffFile = new TiffFile();

                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite))
                {
                    tiffFile.Read(fs);
                    tiffFile.Images.RemoveAt(page);

                    using (FileStream newfs = new FileStream(savingPath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                    {
                        tiffFile.Save(newfs);
                    }
                    fs.Close();
                }
                File.Copy(savingPath, filePath, true);
                File.Delete(savingPath);
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in BTDeleteImagePage(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in BTDeleteImagePage()");
            }
        }

        /// <summary>
        /// Inserts every frame of sImageBeingInserted into the main TIFF, starting at
        /// pageToInsertAt, and rewrites the main file through a temp file. If the inserted file is
        /// missing, not a TIFF or has no frames, nothing is saved and the main file is unchanged.
        /// </summary>
        public static void BTInsertImage(string imageToBeAddedTo, int pageToInsertAt, string sImageBeingInserted, string sTempDirectory)
        {
            string savingPath;
            int imageCount;
            bool isInsertionImageValid = false;

            try
            {
                savingPath = sTempDirectory + "BTInsertImage" + Guid.NewGuid().ToString() + ".tif";
                TiffFile mainImage = new TiffFile();

                using (FileStream fs = new FileStream(imageToBeAddedTo, FileMode.Open, FileAccess.ReadWrite))
                {
                    mainImage.Read(fs);

                    if (File.Exists(sImageBeingInserted))
                    {
                        // Create the TIFF decoder
                        TiffDecoder tifDecoder = new TiffDecoder();
                        using (AtalaFileStream fsImage = new AtalaFileStream(sImageBeingInserted, FileMode.Open, FileAccess.Read))
                        {
                            if (fsImage != null)
                            {
                                //is it a valid format for our decoder
                                if (tifDecoder.IsValidFormat(fsImage))
                                {
                                    fsImage.Seek(0, SeekOrigin.Begin);

                                    //get the # of images in the stream
                                    imageCount = tifDecoder.GetFrameCount(fsImage);
                                    fsImage.Seek(0, SeekOrigin.Begin);

                                    //read the images and insert them into the main image
                                    for (int i = 0; i < imageCount; i++)
                                    {
                                        AtalaImage img = tifDecoder.Read(fsImage, i, null);
                                        // The index moves forward after each insert so the frames
                                        // keep their order: inserting frames X1 and X2 at 1 into
                                        // pages A, B, C gives A, X1, X2, B, C.
                                        mainImage.Images.Insert(pageToInsertAt, new TiffDirectory(img));
                                        pageToInsertAt++;
                                        isInsertionImageValid = true;
                                    }
                                }
                                fsImage.Close();
                            }

                        }

                    }

                    // Only saves when at least one frame was inserted, so an unchanged file is
                    // never rewritten.
                    if (isInsertionImageValid)
                    {
                        using (FileStream newfs = new FileStream(savingPath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                        {
                            mainImage.Save(newfs);
                        }
                        fs.Close();
                    }

                }
                // The copy runs after the using block has closed the main file's stream, so the
                // original can be overwritten.
                if (isInsertionImageValid)
                {
                    File.Copy(savingPath, imageToBeAddedTo, true);
                    File.Delete(savingPath);
                }
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in BTInsertImage(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in BTInsertImage()");
            }
        }
        #endregion
    }
}
