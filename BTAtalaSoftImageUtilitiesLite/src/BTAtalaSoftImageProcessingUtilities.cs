/*
 * Keeps a fixed catalog of Atalasoft image-processing commands keyed by display name, and applies
 * them to multipage TIFF files or to images in a viewer. Four parallel static lists (names,
 * descriptions, command instances, configurable flags) are joined by position into filter-info
 * objects the first time AvailableImageFilters is read. A saved filter selection is a
 * colon-separated string of names. For each name, BTCreateImageCommand gives a fresh command,
 * which is replaced by a binary-serialized command from the configuration folder under the startup
 * path when BTSaveImageFilters has written one. The file-processing methods open a Workspace,
 * select each page in turn and apply commands to it. They then save a new TIFF with a GUID in its
 * name into the given temp directory and return that path, or an empty string when the input is
 * missing or an error occurs.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using Atalasoft.Imaging;
using Atalasoft.Imaging.WinControls;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.ImageProcessing;
using Atalasoft.Imaging.ImageProcessing.Transforms;
using Atalasoft.Imaging.ImageProcessing.Color;
using Atalasoft.Imaging.ImageProcessing.Channels;
using Atalasoft.Imaging.ImageProcessing.Document;
using Atalasoft.Annotate;
using Atalasoft.Annotate.UI;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace BTAtalaSoftImageUtilitiesLite
{
    public class BTAtalaSoftImageProcessingUtilities
    {
        /// <summary>
        /// The order of these values differs from lImageFilterNames, so a value here is not a
        /// position in the catalog lists.
        /// </summary>
        public enum BTImageFilterImageIndexes
        {
            Threshold,
            BackgroundDropout,
            BarcodeDetection,
            BinaryDiliation,
            BinaryErosion,
            BinaryScaling,
            BinaryBorderRemoval,
            BinaryCrop,
            BinaryDeskew,
            BinaryHalftoneRemoval,
            BinaryHoleRemoval,
            BinaryInvert,
            BinaryPatchcodeDetection,
            BinarySkeleton,
            BinarySmoothing,
            BlackOverscanRemoval,
            BlankPageDetection,
            ColorAutoDetection,
            ColorCodeDetection,
            ColorContentDetection,
            ColorDropOut,
            Crop,
            Deskew,
            DigitalStamp,
            LineRemoval,
            NoiseRemoval,
            Rotation
        }

        /// <summary>
        /// Describes one filter: Name is the key used for catalog lookups and for the saved
        /// configuration file name, DisplayName is what list controls show, and FilterCommand is
        /// the Atalasoft command instance that gets applied.
        /// </summary>
        public class BTAtalasoftImageFilterInfo
        {
            private string name;
            private string display;
            private string description;
            private ImageCommand filterCommand;
            private bool bFilterConfigurable;

            public BTAtalasoftImageFilterInfo()
            {
            }

            /// <summary>
            /// Copies field by field; FilterCommand is a reference, so a clone and its source share
            /// one command object and settings changed through either are seen by both.
            /// </summary>
            private BTAtalasoftImageFilterInfo(BTAtalasoftImageFilterInfo other)
            {
                name = other.Name;
                display = other.DisplayName;
                bFilterConfigurable = other.FilterConfigurable;
                description = other.Description;
                filterCommand = other.FilterCommand;
            }

            public string Name { get { return name; } set { name = value; } }

            public string DisplayName { get { return display; } set { display = value; } }

            public string Description { get { return description; } set { description = value; } }

            public ImageCommand FilterCommand { get { return filterCommand; } set { filterCommand = value; } }

            public bool FilterConfigurable { get { return bFilterConfigurable; } set { bFilterConfigurable = value; } }

            /// <summary>
            /// Returning DisplayName makes list controls such as a ListBox show the readable filter
            /// name for each item.
            /// </summary>
            public override string ToString()
            {
                return DisplayName;
            }

            public BTAtalasoftImageFilterInfo Clone()
            {
                return new BTAtalasoftImageFilterInfo(this);
            }
        }

        /// <summary>
        /// Static, yet set through the instance property BlankPageDetectionDenoise, so setting it
        /// on any instance changes it for all.
        /// </summary>
        private static bool bBlankPageDenoise = false;
        /// <summary>
        /// Folder under Application.StartupPath where each filter's command is stored as
        /// "&lt;Name&gt;.bin", shared by the save and load methods.
        /// </summary>
        private const string Filter_Configuration_Path = "AtalasoftFilterConfiguration";

        public bool BlankPageDetectionDenoise { set { bBlankPageDenoise = value; } }

        /// <summary>
        /// Built once on first read and then returned as the same list instance each time, so a
        /// caller that changes the list or its items changes them for every later reader.
        /// </summary>
        public static List<BTAtalasoftImageFilterInfo> AvailableImageFilters
        {
            get
            {
                if (availableImageFilters == null)
                {
                    BTLoadAvailableImageFilters();
                }

                return availableImageFilters;
            }
        }
        //declarations for image filters
        static List<string> lImageFilterNames = new List<string>() { "Crop","Black Border Crop","Blank Page Detection","Border Removal",
            "White Margin Crop", "Deskew","Dialation",
            "Erosion","Halftone Removal","Hole Punch Removal","Line Removal","Noise Removal",
            "Rotation","Threshold","Despeckle","Dithering","Invert Text" };
        /// <summary>
        /// Entries line up by position with lImageFilterNames. Adding a filter means adding an
        /// entry at the same position here, in lImageFilterCommands and in
        /// lImageFilterCommandConfiguration, plus a matching case in BTCreateImageCommand.
        /// </summary>
        static List<string> lImageFilterDescriptions = new List<string>() { "Creates a new image from a rectangular section in the source image",
            "Crops black borders from the edges of a bi-tonal image",
            "Detect whether a given image (or a region of interest in the image) is blank",
            "Removes solid borders from document images","Crops excess white borders from a bi-tonal image",
            "Automatically deskews a binary image","Applies a Morphological Dilation to a grayscale image",
            "Applies a Morphological Erosion to a grayscale image",
            "Detects and removes shaded regions from bi-tonal images",
            "Removes circular hole punch artifacts from an image",
            "Removes horizontal and/or vertical lines in a bi-tonal image","Will smooth out the image and remove dots and noise",
            "Rotate an image clockwise by the specified number of degrees",
            "Converts a multi-bit image (color or grayscale) to a single bit black and white image.",
            "Cleans the image by removing stray pixel spikes (speckles)",
            "Converts color or gray images to black and white using halftoning techniques to simulate gray in the final image",
            "Automatically inverts regions of text that are inverted (white on black) on a bi-tonal image"};
        /// <summary>
        /// These instances are created once and shared: every filter-info built from
        /// AvailableImageFilters points at them, whereas BTCreateImageCommand returns a new
        /// instance on each call. Dilation and erosion are the same command type in different
        /// modes.
        /// </summary>
        static List<ImageCommand> lImageFilterCommands = new List<ImageCommand>() { new CropCommand(),new AutoBorderCropCommand(),
            new BlankPageDetectionCommand(),new BorderRemovalCommand(),new MarginCropCommand(),new AutoDeskewCommand(),
            new MorphoDocumentCommand(MorphoDocumentMode.Dilation),new MorphoDocumentCommand(MorphoDocumentMode.Erosion),
            new HalftoneRemovalCommand(),new HolePunchRemovalCommand(),new LineRemovalCommand(),new DocumentMedianCommand(),
            new RotateCommand(),new DynamicThresholdCommand(),new DocumentDespeckleCommand(),new DitherCommand(),
            new AutoInvertTextCommand() };
        /// <summary>
        /// Marks which filters offer user settings; only the entries in the Dialation and Erosion
        /// positions are false.
        /// </summary>
        static List<bool> lImageFilterCommandConfiguration = new List<bool>() { true, true, true, true, true, true, false, false, true, true, true,
            true, true, true, true, true, true };

        private static List<BTAtalasoftImageFilterInfo> availableImageFilters;

        /// <summary>
        /// Each name is looked up again with IndexOf, which returns the first match, so names must
        /// stay unique. For example, "Deskew" is at position 5 and gets the deskew description, an
        /// AutoDeskewCommand and a configurable flag of true.
        /// </summary>
        private static void BTLoadAvailableImageFilters()
        {
            if (availableImageFilters == null)
            {
                availableImageFilters = new List<BTAtalasoftImageFilterInfo>();

                foreach (string s in lImageFilterNames)
                {
                    BTAtalasoftImageFilterInfo filterInfo = new BTAtalasoftImageFilterInfo();
                    filterInfo.Name = s;
                    filterInfo.DisplayName = s;
                    filterInfo.Description = lImageFilterDescriptions[lImageFilterNames.IndexOf(s)];
                    filterInfo.FilterCommand = lImageFilterCommands[lImageFilterNames.IndexOf(s)];
                    filterInfo.FilterConfigurable = lImageFilterCommandConfiguration[lImageFilterNames.IndexOf(s)];

                    availableImageFilters.Add(filterInfo);
                }
            }
        }

        /// <summary>
        /// Rebuilds the user's filter chain from a colon-separated name string, keeping the given
        /// order. For example, "Crop::Deskew" splits into "Crop", "" and "Deskew", and the empty
        /// piece is skipped. A null string throws from Split, since the split is outside any try.
        /// </summary>
        public static List<BTAtalasoftImageFilterInfo> BTGetSavedImageFilters(string sSavedFilters)
        {
            IFormatter bformatter = new BinaryFormatter();
            List<BTAtalasoftImageFilterInfo> result = new List<BTAtalasoftImageFilterInfo>();
            FileStream fs = null;

            List<string> lsSavedFilters = new List<string>(sSavedFilters.Split(':'));

            if (lsSavedFilters.Count > 0)
            {
                foreach (string filter in lsSavedFilters)
                {
                    if (filter != string.Empty)
                    {
                        BTAtalasoftImageFilterInfo f = new BTAtalasoftImageFilterInfo();
                        // A name that BTCreateImageCommand does not know yields a null command
                        // here; such an entry is still added, with a null command unless a saved
                        // file supplies one.
                        ImageCommand ic = BTCreateImageCommand(filter);

                        // A saved configuration overrides the default command, so settings a user
                        // changed persist. The path built here must match the one
                        // BTSaveImageFilters writes.
                        if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\" + Filter_Configuration_Path + "\\" + filter + ".bin"))
                        {
                            using (fs = new FileStream(System.Windows.Forms.Application.StartupPath + "\\" + Filter_Configuration_Path + "\\" + filter + ".bin", FileMode.Open))
                            {
                                ic = (ImageCommand)bformatter.Deserialize(fs);
                            }
                        }

                        f.FilterCommand = ic;
                        f.Name = filter;
                        f.DisplayName = filter;

                        // Names outside the catalog give -1, which leaves Description null and
                        // FilterConfigurable false.
                        int filterIndex = lImageFilterNames.IndexOf(filter);

                        if (filterIndex > -1)
                        {
                            f.Description = lImageFilterDescriptions[filterIndex];
                            f.FilterConfigurable = lImageFilterCommandConfiguration[filterIndex];
                        }

                        result.Add(f);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Writes each listed filter's command to "&lt;Name&gt;.bin" in the configuration folder,
        /// overwriting any existing file through FileMode.Create. Only the commands are stored; the
        /// order and selection of filters must be kept separately, e.g. as the name string that
        /// BTGetSavedImageFilters reads. Every item in the collection must be a
        /// BTAtalasoftImageFilterInfo, or the foreach cast throws.
        /// </summary>
        public static void BTSaveImageFilters(System.Windows.Forms.ListBox.ObjectCollection filters)
        {
            IFormatter bformatter = new BinaryFormatter();

            if (filters.Count > 0)
            {
                foreach (BTAtalasoftImageFilterInfo f in filters)
                {
                    if (f.Name != string.Empty)
                    {
                        // The folder is created on first need, so the first save on a new install
                        // works.
                        if (!Directory.Exists(System.Windows.Forms.Application.StartupPath + "\\" + Filter_Configuration_Path + "\\"))
                        {
                            Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + "\\" + Filter_Configuration_Path + "\\");
                        }

                        using (FileStream fs = new FileStream(System.Windows.Forms.Application.StartupPath + "\\" + Filter_Configuration_Path + "\\" + f.Name + ".bin", FileMode.Create))
                        {
                            bformatter.Serialize(fs, f.FilterCommand);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by Name with case-sensitive, ordinal string equality, e.g. "deskew" does not
        /// match "Deskew". A null list gives false.
        /// </summary>
        public static bool BTCheckImageFilterExists(string imageFilter, List<BTAtalasoftImageFilterInfo> btAtalasoftImageFilters)
        {
            bool result = false;

            if(btAtalasoftImageFilters != null)
            {
                foreach (BTAtalasoftImageFilterInfo f in btAtalasoftImageFilters)
                {
                    if(f.Name.Equals(imageFilter))
                    {
                        result = true;
                        break;
                    }
                }
            }
            
            return result;
        }

        /// <summary>
        /// Maps a catalog name to a new command with default settings. The strings must match
        /// lImageFilterNames exactly, including the "Dialation" spelling; any other string returns
        /// null.
        /// </summary>
        public static ImageCommand BTCreateImageCommand(string type)
        {
            ImageCommand ic = null;

            switch(type)
            {
                case "Crop":
                    ic = new CropCommand();
                    break;
                case "Black Border Crop":
                    ic = new AutoBorderCropCommand();
                    break;
                case "Blank Page Detection":
                    ic = new BlankPageDetectionCommand();
                    break;
                case "Border Removal":
                    ic = new BorderRemovalCommand();
                    break;
                case "White Margin Crop":
                    ic = new MarginCropCommand();
                    break;
                case "Deskew":
                    ic = new AutoDeskewCommand();
                    break;
                case "Dialation":
                    ic = new MorphoDocumentCommand(MorphoDocumentMode.Dilation);
                    break;
                case "Erosion":
                    ic = new MorphoDocumentCommand(MorphoDocumentMode.Erosion);
                    break;
                case "Halftone Removal":
                    ic = new HalftoneRemovalCommand();
                    break;
                case "Hole Punch Removal":
                    ic = new HolePunchRemovalCommand();
                    break;
                case "Line Removal":
                    ic = new LineRemovalCommand();
                    break;
                case "Noise Removal":
                    ic = new DocumentMedianCommand();
                    break;
                case "Rotation":
                    ic = new RotateCommand();
                    break;
                case "Threshold":
                    ic = new DynamicThresholdCommand();
                    break;
                case "Despeckle":
                    ic = new DocumentDespeckleCommand();
                    break;
                case "Dithering":
                    ic = new DitherCommand();
                    break;
                case "Invert Text":
                    ic = new AutoInvertTextCommand();
                    break;
            }

            return ic;
        }

        /// <summary>
        /// Applies the rotation to the viewer's current image only when the command supports that
        /// pixel format; otherwise nothing happens and nothing is reported. Any exception is shown
        /// in a message box and logged, not rethrown.
        /// </summary>
        public static void BTProcessImageRotation(AnnotateViewer anv1, RotateCommand rc)
        {
            try
            {
                if (anv1 != null)
                {
                    if (rc.IsPixelFormatSupported(anv1.Image.PixelFormat))
                    {
                        anv1.ApplyCommand(rc);
                    }
                }
            }
            catch (Exception ex)
            {
                BTUtilityComponents.BTUtilities.BTMessageBox("The following error occured in BTProcessImageRotation(): \r\n\r\n\t" + ex.Message, System.Windows.Forms.MessageBoxButtons.OK);
                BTUtilityComponents.BTLog.BTLogInstance.Error(ex, "The following error occured in BTProcessImageRotation()");
            }
        }

        /// <summary>
        /// Returns the rotated image taken from the command's results rather than changing the
        /// viewer. The result is null for a null image, an unsupported pixel format, a null result
        /// or an error.
        /// </summary>
        public static Atalasoft.Imaging.AtalaImage BTProcessImageRotation(Atalasoft.Imaging.AtalaImage image, RotateCommand rc)
        {
            ImageResults ir = null;
            Atalasoft.Imaging.AtalaImage result = null;

            try
            {
                if (image != null)
                {
                    if (rc.IsPixelFormatSupported(image.PixelFormat))
                    {
                        ir = rc.Apply(image);

                        if(ir != null)
                        {
                            result = ir.Image;
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                BTUtilityComponents.BTUtilities.BTMessageBox("The following error occured in BTProcessImageRotation(): \r\n\r\n\t" + ex.Message, System.Windows.Forms.MessageBoxButtons.OK);
                BTUtilityComponents.BTLog.BTLogInstance.Error(ex, "The following error occured in BTProcessImageRotation()");
                return null;
            }
        }

        #region Image Processing

        /// <summary>
        /// Image processing command that rotates the pages of an image 180 degrees
        /// and saves the result as a new tiff in the temp directory
        /// if the image does not exist return an empty string
        /// </summary>
        /// <param name="imageFilePath"></param>
        /// <param name="sTempDirectory"></param>
        /// <param name="iPagesToRotate">0 rotates all pages, 1 the odd pages, any other value the even pages</param>
        /// <returns></returns>
        public static string BTAtalasoftScanRotateImage180(string imageFilePath, string sTempDirectory, int iPagesToRotate)
        {
            string rotatedImageFilePath = string.Empty;
            Workspace atalaSoftWorkspace = new Workspace();
            bool bApplyRotation = false;

            BTAtalasoftImageFilterInfo atalaSoftImageFilter = new BTAtalasoftImageFilterInfo();
            atalaSoftImageFilter.Name = "Rotation";
            atalaSoftImageFilter.DisplayName = "Rotation";
            atalaSoftImageFilter.Description = "Rotate an image clockwise by the specified number of degrees";
            // The angle is fixed at 180 degrees, so this filter-info is built locally instead of
            // taken from the shared catalog command.
            atalaSoftImageFilter.FilterCommand = new RotateCommand(180);
                       
            try
            {
                if (File.Exists(imageFilePath))
                {                    
                    // The temp directory is joined by plain concatenation, so it must end with a
                    // path separator.
                    rotatedImageFilePath = sTempDirectory + "BTAtalasoftScanRotateImage180" + Guid.NewGuid().ToString() + ".tif";

                    atalaSoftWorkspace.Open(imageFilePath);

                    for (int i = 0; i < atalaSoftWorkspace.Images.Count; i++)
                    {
                        bApplyRotation = false;

                        // i is zero-based, so the page number is i + 1. With iPagesToRotate 1, i =
                        // 0 is page 1 (odd) and is rotated, while i = 1 is page 2 and is skipped.
                        // Any value other than 0 or 1, such as 2 or -1, selects the even pages.
                        if (iPagesToRotate == 0)    //rotate all pages
                        {
                            bApplyRotation = true;
                        }
                        else
                        {
                            if(iPagesToRotate == 1) //rotate odd pages (1, 3, 5, etc.)
                            {
                                if((i + 1) % 2 == 0)
                                {
                                    bApplyRotation = false;
                                }
                                else
                                {
                                    bApplyRotation = true;
                                }
                            }
                            else    //rotate even pages
                            {
                                if((i + 1) % 2 == 0)
                                {
                                    bApplyRotation = true;
                                }
                                else
                                {
                                    bApplyRotation = false;
                                }
                            }
                        }

                        if(bApplyRotation)
                        {
                            // Setting Workspace.Image selects the page, so that ApplyCommand works
                            // on this page.
                            atalaSoftWorkspace.Image = atalaSoftWorkspace.Images[i];

                            atalaSoftWorkspace.ApplyCommand(atalaSoftImageFilter.FilterCommand);
                        }
                    }

                    // All pages are written out, both rotated and untouched ones, so the output
                    // keeps the input's page count.
                    atalaSoftWorkspace.Save(rotatedImageFilePath, new TiffEncoder());
                }

                // When the input file does not exist, the empty path is returned and no file is
                // created.
                return rotatedImageFilePath;
            }
            catch (Exception ex)
            {
                BTUtilityComponents.BTUtilities.BTMessageBox("The following error occured in BTAtalasoftScanRotateImage180(): \r\n\r\n\t" + ex.Message, System.Windows.Forms.MessageBoxButtons.OK);
                BTUtilityComponents.BTLog.BTLogInstance.Error(ex, "The following error occured in BTAtalasoftScanRotateImage180()");
                return string.Empty;
            }
            finally
            {
                // Runs on every exit path, including the returns inside try and catch, so the
                // workspace is always released.
                atalaSoftWorkspace.Dispose();
            }
        }

        /// <summary>
        /// Image processing command that removes blank images from a given image with many tiff pages
        /// If the image does not exist, then return an empty string
        /// </summary>
        /// <param name="imageFilePath"></param>
        /// <param name="sTempDirectory"></param>
        /// <returns></returns>
        public static string BTRemoveBlankPages(string imageFilePath, string sTempDirectory)
        {
            string noBlankPagesImgFilePath = string.Empty;
            Workspace originalImagesWorkspace = new Workspace();
            // Receives only the pages judged not blank, in their original order.
            Workspace noBlankPagesWorkspace = new Workspace();
            List<int> blankPagesIndex = new List<int>();

            BTAtalasoftImageFilterInfo blankPageFilter = new BTAtalasoftImageFilterInfo();
            blankPageFilter.Name = "Blank Page Detection";
            blankPageFilter.DisplayName = "Blank Page Detection";
            blankPageFilter.Description = "Detect whether a given image (or a region of interest in the image) is blank";
            blankPageFilter.FilterCommand = new BlankPageDetectionCommand();

            try
            {
                if (File.Exists(imageFilePath))
                {
                    noBlankPagesImgFilePath = sTempDirectory + "BTRemoveBlankPages" + Guid.NewGuid().ToString() + ".tif";

                    originalImagesWorkspace.Open(imageFilePath);

                    for (int i = 0; i < originalImagesWorkspace.Images.Count; i++)
                    {
                        originalImagesWorkspace.Image = originalImagesWorkspace.Images[i];

                        AtalaImage image;

                        // When the command works in place, detection runs on a clone so the
                        // workspace page is left unchanged; in that case the clone is the object
                        // added to the output.
                        if (blankPageFilter.FilterCommand.InPlaceProcessing)
                        {
                            image = (AtalaImage)originalImagesWorkspace.Image.Clone();
                        }
                        else
                        {
                            image = originalImagesWorkspace.Image;
                        }

                        ImageResults results = blankPageFilter.FilterCommand.Apply(image);
                        // The cast relies on BlankPageDetectionCommand returning
                        // BlankPageDetectionResults; any other result type throws and is handled
                        // by the catch.
                        BlankPageDetectionResults blankResults = (BlankPageDetectionResults)results;

                        if (blankResults.IsImageBlank)
                        {
                            blankPagesIndex.Add(i);
                        }
                        else
                        {
                            noBlankPagesWorkspace.Images.Add(image);
                        }
                    }

                    // The blank indexes serve only as a count here. When no page was blank, the
                    // original workspace is saved instead, so callers still get a new file holding
                    // all pages.
                    if (blankPagesIndex.Count > 0)
                    {
                        noBlankPagesWorkspace.Save(noBlankPagesImgFilePath, new TiffEncoder());
                    }
                    else
                    {
                        originalImagesWorkspace.Save(noBlankPagesImgFilePath, new TiffEncoder());
                    }
                }

                return noBlankPagesImgFilePath;
            }
            catch (Exception ex)
            {
                BTUtilityComponents.BTUtilities.BTMessageBox("The following error occured in BTRemoveBlankPages(): \r\n\r\n\t" + ex.Message, System.Windows.Forms.MessageBoxButtons.OK);
                BTUtilityComponents.BTLog.BTLogInstance.Error(ex, "The following error occured in BTRemoveBlankPages()");
                return string.Empty;
            }
            finally
            {
                originalImagesWorkspace.Dispose();
                noBlankPagesWorkspace.Dispose();
            }
        }

        /// <summary>
        /// Applies every filter in list order to each page, so the order matters; for example,
        /// Deskew then Crop differs from Crop then Deskew. A missing file or an empty list returns
        /// an empty string and writes nothing.
        /// </summary>
        public static string BTAtalasoftApplyImageProcessingCommand(string imageFilePath, List<BTAtalasoftImageFilterInfo> filters, string sTempDirectory)
        {
            string outputImageFilePath = string.Empty;
            Workspace originalImagesWorkspace = new Workspace();
            List<int> blankPagesIndex = new List<int>();

            try
            { 

                if (File.Exists(imageFilePath) && filters.Count > 0)
                {
                    outputImageFilePath = sTempDirectory + "BTAtalasoftApplyImageProcessing" + Guid.NewGuid().ToString() + ".tif";

                    originalImagesWorkspace.Open(imageFilePath);

                    for (int i = 0; i < originalImagesWorkspace.Images.Count; i++)
                    {
                        originalImagesWorkspace.Image = originalImagesWorkspace.Images[i];

                        foreach (BTAtalasoftImageFilterInfo command in filters)
                        {
                            // Each command acts on the page selected just above, so later filters
                            // see the output of earlier ones on the same page.
                            originalImagesWorkspace.ApplyCommand(command.FilterCommand);
                        }
                    }

                    // Every page has been processed before this single save, so the output file
                    // holds the whole document.
                    originalImagesWorkspace.Save(outputImageFilePath, new TiffEncoder());
                }

                return outputImageFilePath;
            }
            catch (Exception ex)
            {
                BTUtilityComponents.BTUtilities.BTMessageBox("The following error occured in BTAtalasoftApplyImageProcessingCommand(): \r\n\r\n\t" + ex.Message, System.Windows.Forms.MessageBoxButtons.OK);
                BTUtilityComponents.BTLog.BTLogInstance.Error(ex, "The following error occured in BTAtalasoftApplyImageProcessingCommand()");
                return string.Empty;
            }
            finally
            {
                originalImagesWorkspace.Dispose();
            }
        }

        #endregion

        public static int BTGetImageFilterImageIndex(string imageFilter)
        {
            int iResult = -1;

            return iResult;
        }

    }
}
