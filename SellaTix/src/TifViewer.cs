/*
 * Hosts a COM-visible Windows Forms control that downloads TIF images over HTTP and shows them in
 * an Atalasoft annotation viewer with a thumbnail strip and toolbar. It also runs a print cart
 * that loads a semicolon-separated document list in a hidden browser, downloads each entry, and
 * prints TIFs through an ImagePrintDocument or PDFs through Adobe Reader. Setting imageSrc starts
 * the view worker, while doPrintCart and the Continue button start the print path. The shared flag
 * bStopMemClear gates a one-second clipboard-clearing timer and stays true while downloads run.
 * OnLoad must run first, because it sets the temporary folder and places and wires the viewers.
 */
namespace SellaTix
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;    
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Windows.Forms;
    using Atalasoft.Annotate;
    using Atalasoft.Annotate.Formatters;
    using Atalasoft.Annotate.UI;
    using Atalasoft.Imaging;
    using Atalasoft.Imaging.Codec;
    using Atalasoft.Imaging.ImageProcessing.Transforms;
    using Atalasoft.Imaging.Metadata;
    using Atalasoft.Imaging.WinControls;
    using Atalasoft.Licensing;
    using BTAtalaSoftImageUtilitiesLite;
    using BTUtilityComponents;
    using Infragistics.Win.UltraWinStatusBar;
    using mshtml;
    using NLog;
    using Microsoft.Win32;

    /// <summary>
    /// Component integrating Atalasoft DotImage focused on the display and print of Multi-Page TIF images.
    /// Provides functionality to zoom, rotate, annotate and save changes to image(s).  
    /// Component UI has four sections.  
    /// 1)  A Toolbar that allows the user to perform several functions upon the image loaded.
    /// 2)  A Thumbnail Viewer that allows the user to visually browse through multiple images in a Multi-Page TIF image.
    /// 3)  An AnnotationViewer that allows the user to display the image.
    /// 4)  A Print Panel that allows the user to see a list of retrieved files to be printed, list of installed Printers on the user machine
    ///     and the ability to print the provided list of images.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(ITifViewer))]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ProgIdAttribute("SellaTix.TifViewer")]
    [System.Runtime.InteropServices.GuidAttribute("A0E1A488-044D-4DA4-B60F-8CA2A0BA74CA")]
    public partial class TifViewer : UserControl, SellaTix.ITifViewer, IObjectSafety, IOleClientSite
    {
        //-------------------------------------------
        // Private variables
        //-------------------------------------------
        private bool bDesignMode;
        // Plugin properties that can be determined at runtime
        private string sVersion = "3.03";
        /// <summary>
        /// Used as the prefix of every status bar message and error box. After each view or print
        /// run, the status bar goes back to this name plus sVersion.
        /// </summary>
        private string sApplicationName = "Peltefen Image Plugin";
        // Plugin properties that MUST be set
        private string sImageSource = string.Empty;
        private bool bOverLayPrint = false;
        private bool bOverLayView = false;
        private bool bDebugMode = true;
        /// <summary>
        /// Backs ShowPrintDialog. Its setter also ticks checkBoxPrintDialog, and PrintTIF and
        /// PrintDESC read the checkbox, not this field.
        /// </summary>
        private bool bShowPrintDialog = false;
        private bool bAllowPrint = false;
        // Plugin Private variables that are set at the plugin level
        private bool bStopMemClear = true; // Download and Image Clipboard Clearing switch
        /// <summary>
        /// True from StartPrintCart until the print worker completes or a download fails for good.
        /// ResizePrintControls positions the print panel controls only while it is true.
        /// </summary>
        private bool bIsPrintcart = false;
        /// <summary>
        /// Holds the temporary folder built in OnLoad below the known-folder path. Every downloaded
        /// PDF or TIF is written here under a GUID name, and the folder's files are deleted at
        /// load.
        /// </summary>
        private string BTSpecialFolderLocalApplicationData = string.Empty;
        /// <summary>
        /// Holds the result of BTGetKnownFolderPath, computed in OnLoad. It is an empty string when
        /// that lookup reported an error.
        /// </summary>
        private string BTLocalLowFolderLocation = string.Empty;
        /// <summary>
        /// Set in OnLoad from whether the App Paths registry entry yielded a path. PDF entries of
        /// the print cart are sent to Reader only when it is true.
        /// </summary>
        private bool bIsAdobeReaderInstalled = false;
        /// <summary>
        /// Filled in BTPrintRetrievedDocuments by splitting the list text on ';'. bwPrint_DoWork
        /// reads it on the worker thread and expects each entry as url,type.
        /// </summary>
        private string[] arrImageList = null;
        /// <summary>
        /// Page that the hosting window is navigated to once the print worker has completed.
        /// doPrintCart sets it.
        /// </summary>
        private string sConfirmURL = "";
        /// <summary>
        /// Address of the document list. StartPrintCart loads it in the hidden WebBrowser, and the
        /// status bar shows it when no list is generated.
        /// </summary>
        private string sURL = "";
        /// <summary>
        /// Default value of the AcroRd32.exe App Paths key, read in OnLoad. It stays empty when the
        /// key is absent.
        /// </summary>
        private string sAdobeReaderPath = string.Empty;
        /// <summary>
        /// Copied from the combo box when Continue is clicked. PrintPDF passes it to Reader's /t
        /// switch, and the print status messages show it.
        /// </summary>
        private string sSelectedPrinter = string.Empty;
        private string sImageFileList = string.Empty;
        private bool bImageListRetrieved = false;
        /// <summary>
        /// Path of the last TIF that setImage saved. imageSrc clears it before each download, so a
        /// failed run hands an empty path to bwView_RunWorkerCompleted, which then loads nothing.
        /// </summary>
        private string sCurrentDownloadedFile = string.Empty;
        /// <summary>
        /// Set in OnLoad when the process token reports the low mandatory level.
        /// BTGetKnownFolderPath then asks for the local instead of the roaming application data
        /// folder.
        /// </summary>
        private bool bIntegrityModeLow = false;
        /// <summary>
        /// Main image viewer. It is created with the control, but only OnLoad places it in
        /// splitContainer2.Panel2, and only outside design mode.
        /// </summary>
        Atalasoft.Annotate.UI.AnnotateViewer anv1 = new Atalasoft.Annotate.UI.AnnotateViewer();
        /// <summary>
        /// Thumbnail strip placed in splitContainer1.Panel1 by OnLoad. Its Items list drives which
        /// page the viewer opens and which pages rotateImage touches.
        /// </summary>
        Atalasoft.Imaging.WinControls.ThumbnailView tnw1 = new Atalasoft.Imaging.WinControls.ThumbnailView();
        /// <summary>
        /// Toolbar placed in splitContainer2.Panel1 by OnLoad. There it is given references to both
        /// viewers and the temporary folder.
        /// </summary>
        BTAtalasoftImageToolBar tbImage = new BTAtalasoftImageToolBar();
        /// <summary>
        /// rotateImage turns only the selected thumbnails when this is 0 and more than one page is
        /// loaded. Otherwise it turns every page.
        /// </summary>
        int iImageRotationOption = 0;  // 0 is Page or 1 for all pages
        /// <summary>
        /// Attempt cap for retryable web errors, read through maxRetries. With 10, a download that
        /// keeps failing with ConnectFailure is attempted ten times before the error is shown.
        /// </summary>
        int iMaxRetries = 10;
        /// <summary>
        /// Frame index of the last clicked thumbnail. It is also used as the index into tnw1.Items.
        /// </summary>
        int ilastClickedThumbnail = 0;
        /// <summary>
        /// Holds the zoom mode from the settings, or FitToWidth when parsing the setting fails.
        /// BTLoadPixImages reapplies it through the toolbar after every load.
        /// </summary>
        Atalasoft.Imaging.WinControls.AutoZoomMode currentDefaultZoomMode;

        /// <summary>
        /// Hosting HTML document and its window, both taken from the OLE client site in OnLoad.
        /// Both stay null when the control has no client site, and then no confirmation navigation
        /// follows a print run.
        /// </summary>
        IHTMLDocument2 pDoc2 = null;
        IHTMLWindow2 win2 = null;

        // WebForm Controls
        WebBrowser wb = new WebBrowser();
        /// <summary>
        /// Created on first use and reused for every later run. RunWorkerAsync throws
        /// InvalidOperationException while a previous run is still busy, and the caller's catch
        /// block reports it.
        /// </summary>
        BackgroundWorker bwPrint = null;
        /// <summary>
        /// Same create-once pattern as bwPrint, but for downloads started by imageSrc. Its handlers
        /// are attached in the imageSrc setter.
        /// </summary>
        BackgroundWorker bwView = null;

        // Atalasoft Class references
        PrintScaleMode psm = PrintScaleMode.FitToEdges;
        /// <summary>
        /// Print document of the PrintTIF call in progress. PrintTIF disposes it and sets the field
        /// back to null in its finally block.
        /// </summary>
        ImagePrintDocument ipd = null;

        /// <summary>
        /// Default Constructor
        /// </summary> 
        public TifViewer()
        {
            BTLog.BTLogInstance.Trace("TifViewer()::Default Constructor was fired.");
            // Builds only the designer layout of split containers, status bar and print panel. The
            // Atalasoft viewers and the toolbar are added later in OnLoad.
            InitializeComponent();
        }

        /// <summary>
        /// Runs once per AppDomain, before the first instance is built, and registers the Atalasoft
        /// assembly license. A failure is shown in a message box instead of being rethrown, so the
        /// type still loads.
        /// </summary>
        static TifViewer()
        {
            BTLog.BTLogInstance.Trace("TifViewer()::Static Constructor was fired.");
            try

            {
                AtalaLicense.SetAssemblyLicense("<ATALASOFT_LICENSE_XML_PLACEHOLDER>");
                BTLog.BTLogInstance.Trace("TifViewer()::Static Constructor::Licensing Successful.");
            }
            catch (Exception ex)
            {
                MessageBox.Show("TifViewer()::Static Constructor - The following exception occurred:" + ex.Message);
            }
        }

        #region ActiveX/COM Specific Code

        /// <summary>
        /// Flag values of the IObjectSafety contract. They combine bitwise, so the first two
        /// together give 0x3.
        /// </summary>
        public enum BTObjectSafetyOptions
        {
            INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001,
            INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002,
            INTERFACE_USES_DISPEX = 0x00000004,
            INTERFACE_USES_SECURITY_MANAGER = 0x00000008,
        }

        /// <summary>
        /// For any interface id, reports the untrusted-caller and untrusted-data flags (0x1 | 0x2 =
        /// 3) as both supported and enabled, and returns S_OK (0).
        /// </summary>
        public int GetInterfaceSafetyOptions(ref System.Guid riid, out int pdwSupportedOptions, out int pdwEnabledOptions)
        {

            BTObjectSafetyOptions objSafety = BTObjectSafetyOptions.INTERFACESAFE_FOR_UNTRUSTED_CALLER | BTObjectSafetyOptions.INTERFACESAFE_FOR_UNTRUSTED_DATA;
            pdwSupportedOptions = (int)objSafety;
            pdwEnabledOptions = (int)objSafety;
            return 0;
        }
        /// <summary>
        /// Returns S_OK for any requested mask without storing or checking it.
        /// GetInterfaceSafetyOptions keeps reporting the same fixed value afterwards.
        /// </summary>
        public int SetInterfaceSafetyOptions(ref System.Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            return 0;
        }

        int IOleClientSite.SaveObject()
        {
            // 0x80004001 is the E_NOTIMPL HRESULT. The unchecked cast turns that unsigned constant
            // into the negative int that the COM signature returns.
            return unchecked((int)(0x80004001));
        }

        int IOleClientSite.GetMoniker(uint dwAssign, uint dwWhichMoniker, out System.Runtime.InteropServices.ComTypes.IMoniker ppmk)
        {
            // C# requires out parameters to be assigned, so null is written before E_NOTIMPL is
            // returned.
            ppmk = null;
            return unchecked((int)(0x80004001));
        }

        int IOleClientSite.GetContainer(out IOleContainer ppContainer)
        {
            // GetContainer on this object always fails. OnLoad calls GetContainer on the host's
            // client site, not on this implementation.
            ppContainer = null;
            return unchecked((int)(0x80004001));
        }

        int IOleClientSite.ShowObject()
        {
            // ShowObject is the one call of this interface that returns S_OK; the other methods
            // answer E_NOTIMPL.
            return 0;
        }

        int IOleClientSite.OnShowWindow(bool fShow)
        {
            return unchecked((int)(0x80004001));
        }

        int IOleClientSite.RequestNewObjectLayout()
        {
            return unchecked((int)(0x80004001));
        }

        #endregion //ActiveX/COM Code

        #region Custom Plugin Properties

        /// <summary>
        /// Custom Property to retrieve or set whether or not to allow printing of images
        /// </summary>
        public bool allowPrint
        {
            get
            {
                BTLog.BTLogInstance.Trace("TifViewer()::get allowPrint fired.");
                return this.bAllowPrint;
            }
            set
            {
                BTLog.BTLogInstance.Trace("TifViewer()::set allowPrint fired.");
                this.bAllowPrint = value;
            }
        }

        /// <summary>
        /// Custom Property for retrieving or setting the version of the plugin
        /// </summary>
        public string version
        {
            get
            {
                BTLog.BTLogInstance.Trace("TifViewer()::get version fired.");
                return this.sVersion;
            }
            set
            {
                BTLog.BTLogInstance.Trace("TifViewer()::set version fired.");
                // Changing the version alters the status bar text and every download progress
                // message, because they concatenate sVersion.
                this.sVersion = value;
            }
        }

        /// <summary>
        /// Custom Property to retrieve or set whether or not to overlay timestamp on print
        /// </summary>
        public bool overlayPrint
        {
            get
            {
                BTLog.BTLogInstance.Trace("TifViewer()::get overlayPrint fired.");
                return this.bOverLayPrint;
            }
            set
            {
                BTLog.BTLogInstance.Trace("TifViewer()::set overlayPrint fired.");
                this.bOverLayPrint = value;              
            }
        }
       
        /// <summary>
        /// Custom Property to retrieve or set whether or not to overlay timestamp on view
        /// </summary>
        public bool overlayView
        {
            get
            {
                BTLog.BTLogInstance.Trace("TifViewer()::get overlayView fired.");
                return this.bOverLayView;
            }
            set
            {
                BTLog.BTLogInstance.Trace("TifViewer()::set overlayView fired.");
                this.bOverLayView = value;               
            }
        }

        /// <summary>
        /// Custom Property to retreive or set whether or not the plugin is in debug mode
        /// </summary>
        public bool debug
        {
            get
            {
                BTLog.BTLogInstance.Trace("TifViewer()::get debug fired.");
                return this.bDebugMode;
            }
            set
            {
                BTLog.BTLogInstance.Trace("TifViewer()::set debug fired.");
                this.bDebugMode = value;                
            }
        }

        /// <summary>
        /// Custom Property to retrieve or set the path of the image to be displayed
        /// </summary>
        public string imageSrc
        {
            get
            {
                // Only the trace call can fail here. In that case the getter shows the error and
                // returns an empty string instead of the stored path.
                try
                {
                    BTLog.BTLogInstance.Trace("SellaTix::TifViewer()::get imageSrc fired.");
                    return this.sImageSource;
                }
                catch (Exception ex)
                {
                    BTUtilities.BTMessageBox("The following error occured in imageSrc(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                    BTLog.BTLogInstance.Error(ex, "The following error occured in imageSrc()");
                    return string.Empty;
                }
            }
            set
            {
                BTLog.BTLogInstance.Trace("SellaTix::TifViewer()::set imageSrc fired.");
                // Hides the print cart controls and shows the viewer split container before any
                // check. This happens even in design mode or when the value is empty.
                this.checkBoxPrintDialog.Visible = false;
                this.comboBoxPrinters.Visible = false;
                this.buttonContinue.Visible = false;
                this.splitContainer1.Visible = true;
                try
                {
                    BTLog.BTLogInstance.Trace("SellaTix::TifViewer()::imageSrc:: About to test Design Mode.");
                    // bDesignMode is false until OnLoad sets it, so a value assigned before OnLoad
                    // is treated as a runtime request.
                    if (bDesignMode == false)
                    {
                        // Load the file url
                        BTLog.BTLogInstance.Trace("SellaTix::TifViewer()::imageSrc:: set value is " + value);
                        // An empty string leaves the current image, the stored source and the
                        // worker untouched.
                        if (value != string.Empty)
                        {
                            // Suspends clipboard clearing for the download. dlImage's finally
                            // block and bwView_RunWorkerCompleted set it back to false.
                            bStopMemClear = true;
                            this.sImageSource = value;
                            // Cleared so that the worker's result reflects only this run and never
                            // a file from an earlier one.
                            this.sCurrentDownloadedFile = string.Empty;
                            // Hides the whole lower pane, viewer included, until BTLoadPixImages
                            // shows it again after the download.
                            this.splitContainer3.Panel2.Hide();
                            // The worker and its three handlers are created once. Assigning a new
                            // source while a download is still running makes RunWorkerAsync throw,
                            // and the catch below reports it.
                            if (bwView == null)
                            {
                                bwView = new BackgroundWorker();
                                bwView.WorkerReportsProgress = true;
                                bwView.ProgressChanged += bwView_ProgressChanged;
                                bwView.RunWorkerCompleted += bwView_RunWorkerCompleted;
                                bwView.DoWork += bwView_DoWork;
                            }
                            // The URL travels as the worker argument and is read back in
                            // bwView_DoWork. The worker thread therefore does not read
                            // sImageSource.
                            bwView.RunWorkerAsync(this.sImageSource);
                        }                        
                    }
                }
                catch (Exception ex)
                {
                    BTUtilities.BTMessageBox("The following error occured in imageSrc(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                    BTLog.BTLogInstance.Error(ex, "The following error occured in imageSrc()");
                }
            }
        }

        #endregion //Custom Plugin Properties

        #region Custom Plugin Methods

        public void printPages()
        {
            BTLog.BTLogInstance.Trace("TifViewer()::printPages fired.");
        }

        /// <summary>
        /// Enumerates installed printers and load in plugin combo box
        /// </summary>
        public void doLoadPrinters(int iPrinterIndexToSelect, string sSelectedPrinterName)
        {           

            // Fills the printer combo box and selects one entry. A negative iPrinterIndexToSelect
            // selects the system default, which is found by name during enumeration. Otherwise the
            // given index is selected, then the given name.
            string sDefaultPrinter = string.Empty;
            int iDefaultPrinterIndex = -1;
            int iPrinterIndex = 0;

            // A new PrinterSettings starts on the default printer, so its PrinterName is the
            // default printer's name.
            PrinterSettings prnSettings = new PrinterSettings();
            try
            {
                sDefaultPrinter = prnSettings.PrinterName;
                BTLog.BTLogInstance.Debug("SellaTix::TifViewer::doLoadPrinters()::Default Printer is: " + sDefaultPrinter);
                // Cleared first so repeated calls, such as one from each doPrintCart, do not add
                // the printers twice.
                comboBoxPrinters.Items.Clear();

                foreach (string item in PrinterSettings.InstalledPrinters)
                {
                    BTLog.BTLogInstance.Debug("SellaTix::TifViewer::doLoadPrinters()::Iterating Installed Printers.  Current Printer is: " + item + ".  Current Index is: " + iPrinterIndex.ToString());
                    comboBoxPrinters.Items.Add(item);

                    // Exact, case-sensitive name match. If no installed name matches,
                    // iDefaultPrinterIndex stays -1 and nothing is preselected.
                    if (item == sDefaultPrinter)
                    {
                        iDefaultPrinterIndex = iPrinterIndex;
                        BTLog.BTLogInstance.Debug("SellaTix::TifViewer::doLoadPrinters()::Default Printer found and it's index is: " + iDefaultPrinterIndex.ToString());
                    }
                    iPrinterIndex++;
                }

                try
                {
                    // Example: with printers A, B and C and B as default, iDefaultPrinterIndex is
                    // 1, so index 1 is selected and then item B.
                    if (iPrinterIndexToSelect < 0)
                    {
                        if (comboBoxPrinters.Items.Count > 0 && iDefaultPrinterIndex > -1)
                        {
                            this.comboBoxPrinters.SelectedIndex = iDefaultPrinterIndex;
                            // Setting SelectedItem after SelectedIndex selects the entry equal to
                            // that name. For the default printer both settings point at the same
                            // entry.
                            this.comboBoxPrinters.SelectedItem = sDefaultPrinter;
                        }
                    }
                    else
                    {
                        if (comboBoxPrinters.Items.Count > 0 && iPrinterIndexToSelect > -1)
                        {
                            // An index past the last printer makes SelectedIndex throw
                            // ArgumentOutOfRangeException. The inner handler catches it and asks
                            // the user to pick a printer manually.
                            this.comboBoxPrinters.SelectedIndex = iPrinterIndexToSelect;
                            this.comboBoxPrinters.SelectedItem = sSelectedPrinterName;
                        }
                    }
                                        
                }
                catch (Exception ex)
                {
                    // This inner handler lets the printer list stay filled even when preselection
                    // fails. Only errors from enumeration reach the outer handler.
                    BTUtilities.BTMessageBox("Unable to set the default printer.  Please manually select your printer.", MessageBoxButtons.OK);
                    BTLog.BTLogInstance.Error(ex, "SellaTix::TifViewer::The following error occured in doLoadPrinters()");
                }                   
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in doLoadPrinters(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "SellaTix::TifViewer::The following error occured in doLoadPrinters()");
            }
        }

        /// <summary>
        /// Displays Print Cart Panel, check box, printers list and continue button.
        /// </summary>
        /// <param name="sNewURL"></param>
        /// <param name="sNewConfirmURL"></param>
        public void doPrintCart(string sNewURL, string sNewConfirmURL)
        {
            // Stores both URLs, reloads the printers with the default selected, and swaps the
            // viewer area for the print panel. Nothing is downloaded or printed until
            // buttonContinue is clicked.
            try
            {
                this.sURL = sNewURL;
                this.sConfirmURL = sNewConfirmURL;

                BTLog.BTLogInstance.Debug("SellaTix::TifViewer::doPrintCart() started.  URL Values are\r\n\r\n\t sNewUrl: " + sNewURL + "\r\n\t sNewConfirmURL: " + sNewConfirmURL);

                // -1 selects the system default printer; the empty name is not used on that path.
                doLoadPrinters(-1, "");
                this.checkBoxPrintDialog.Visible = true;
                this.comboBoxPrinters.Visible = true;
                this.buttonContinue.Visible = true;
                // Docking the panel to fill the lower pane overrides the fixed location and size
                // from the designer.
                panel1.Dock = DockStyle.Fill;
                this.panel1.Visible = true;
                this.splitContainer1.Visible = false;
                // Panel2 may have been hidden by OnLoad or by an imageSrc download, so it is shown
                // explicitly here.
                this.splitContainer3.Panel2.Show();
                this.buttonContinue.Focus();
                // ResizePrintControls only moves the controls while bIsPrintcart is true, which
                // StartPrintCart sets later.
                ResizePrintControls();
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in doPrintCart(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "SellaTix::TifViewer::The following error occured in doPrintCart()");
            }
        }
     
        /// <summary>
        /// Calls BTProcessImageRotation method to rotate the current image displayed in the viewer left 90 degrees
        /// </summary>
        public void rotateL()
        {
            BTLog.BTLogInstance.Trace("SellaTix::TifViewer::rotateL() fired.");
            // The signed angle is passed unchanged to rotateImage. rotateImage applies it to the
            // selected page or to every page, depending on iImageRotationOption and the page
            // count.
            rotateImage(new RotateCommand(-90));
        }

        /// <summary>
        /// Calls BTProcessImageRotation method to rotate the current image displayed in the viewer right 90 degrees
        /// </summary>
        public void rotateR()
        {
            BTLog.BTLogInstance.Trace("SellaTix::TifViewer::rotateR() fired.");
            rotateImage(new RotateCommand(90));
        }

        /// <summary>
        /// Performs a zoom in on the image displayed.  Prior to zoom in, if an auto zoom mode is active, this
        /// method sets the zoom mode to None then zooms into the image.
        /// </summary>
        public void zoomIn()
        {
            BTLog.BTLogInstance.Trace("SellaTix::TifViewer::zoomIn() fired.");
            // Switches the toolbar to no auto zoom first, so that the fixed zoom step below
            // applies to a plain zoom factor.
            if (this.anv1.AutoZoom != Atalasoft.Imaging.WinControls.AutoZoomMode.None)
            {
                tbImage.SetZoom(Atalasoft.Imaging.WinControls.AutoZoomMode.None);
            }
            this.tbImage.ZoomButtonsEnabled = true;
            // Adds 0.10 to the zoom factor; for example, 1.0 becomes 1.1 and five clicks reach
            // 1.5.
            this.anv1.Zoom += .10;
        }

        /// <summary>
        /// Performs a zoom out on the image displayed.  Prior to zoom out, if an auto zoom mode is active, this
        /// method sets the zoom mode to None then zooms out of the image.
        /// </summary>
        public void zoomOut()
        {
            BTLog.BTLogInstance.Trace("SellaTix::TifViewer::zoomOut() fired.");
            if (this.anv1.AutoZoom != Atalasoft.Imaging.WinControls.AutoZoomMode.None)
            {
                tbImage.SetZoom(Atalasoft.Imaging.WinControls.AutoZoomMode.None);
            }
            this.tbImage.ZoomButtonsEnabled = true;
            // The floor is 0.10. At 0.15 a click gives max(0.05, 0.10) = 0.10, and at 0.10 or
            // below nothing changes.
            if (this.anv1.Zoom > .10)
            {
                this.anv1.Zoom = Math.Max(this.anv1.Zoom - .10, .10);
            }
        }

        /// <summary>
        /// Currently not in use.  Has been replaced with async methods to enable the plugin to continue operation while an image downloads.
        /// </summary>
        /// <param name="sPhrase"></param>
        /// <returns></returns>
        public object speak(string sPhrase)
        {
            BTLog.BTLogInstance.Trace("SellaTix::TifViewer::speak() fired.");
            return null; 
        }

        /// <summary>
        /// Custom Plugin Property to retrieve or set the maximum number of retries on retryable http webrequest errors.
        /// </summary>
        public int maxRetries
        {
            get
            {
                BTLog.BTLogInstance.Trace("SellaTix::TifViewer:: get maxRetries fired.");
                // Read by setImage, ExecuteWithRetry and bwPrint_DoWork on each failure. A value
                // of 1 or less ends the attempts after the first failure.
                return this.iMaxRetries;
            }
            set
            {
                BTLog.BTLogInstance.Trace("SellaTix::TifViewer::set maxRetries fired.");
                this.iMaxRetries = value;
            }
        }

        /// <summary>
        /// Custom Plugin Property to retrieve or set the option to show the printer dialog.
        /// </summary>
        public bool ShowPrintDialog
        {
            get 
            {
                return bShowPrintDialog;
            }
            set
            {
                // Keeps the checkbox in step with the field, because PrintTIF and PrintPDF decide
                // on the dialog from checkBoxPrintDialog.Checked.
                bShowPrintDialog = value;
                checkBoxPrintDialog.Checked = value;
            }
        }

        /// <summary>
        /// Custom Plugin Property to Set or Retrieve the PrintScaleMode, by default this is set to FitToEdges
        /// </summary>
        public PrintScaleMode BTPrintScaleMode
        {
            get { return psm; }
            set { psm = value; }
        }
        #endregion //Custom Plugin Methods

        #region BTAtalasoftProxy Methods

        /// <summary>
        /// This method accepts an http get or post action and attempts to execute the request.  If the request fails with a retryable
        /// http exception, this method retries the request up to the maximum retry count
        /// </summary>
        /// <param name="action">An http get or post call</param>
        private void ExecuteWithRetry(Action action)
        {
            // Runs the action until it returns. A non-retryable WebException, or a retryable one
            // on the attempt that reaches maxRetries, is rethrown with throw so its stack trace is
            // kept. Other exception types pass straight through on the first attempt.
            bool success = false;
            int retryCount = 0;
            BTLog.BTLogInstance.Trace("SellaTix::TifViewer::ExecuteWithRetry() fired.");
            while (!success)
            {
                retryCount++;
                try
                {
                    BTLog.BTLogInstance.Trace("SellaTix::TifViewer::ExecuteWithRetry::The following action is about to be called : " + action.ToString() + ".");                    
                    action();
                    BTLog.BTLogInstance.Trace("SellaTix::TifViewer::ExecuteWithRetry::The following action returned successfully: " + action.ToString() + ".");                    
                    success = true;
                }
                catch (WebException ex)
                {
                    if (!BTIsExceptionRetryable(ex))
                    {
                        BTLog.BTLogInstance.Trace("SellaTix::TifViewer::ExecuteWithRetry::The following exception occured and it is NOT retryable: " + ex.Message + ".");                    
                        throw;
                    }

                    // Example with maxRetries 3 and repeated ConnectFailure: attempt 1 sleeps 300
                    // ms, attempt 2 sleeps 400 ms, and attempt 3 rethrows.
                    if (retryCount >= maxRetries)
                    {
                        BTLog.BTLogInstance.Trace("SellaTix::TifViewer::ExecuteWithRetry::The following exception occured and we have reached the maximum # of retries: " + ex.Message + ".  Max Retrys is " + maxRetries.ToString());
                        throw;
                    }
                    BTLog.BTLogInstance.Trace("SellaTix::TifViewer::ExecuteWithRetry::The following exception occured and we are going to sleep before we attempt a retry: " + ex.Message + ".  Current Retry Attempt is " + retryCount.ToString());
                    // Wait a short amount of time before attempting a retry
                    Thread.Sleep(BTSleepTime(retryCount));
                }
            }
        }

        /// <summary>
        /// Downloads the TIF image at the provided URL, retrying on retryable errors
        /// </summary>
        /// <param name="strURL">The URL of the image to download</param>
        /// <param name="bw">The background worker used to report progress</param>
        /// <returns>Always null; the downloaded file is kept in sCurrentDownloadedFile</returns>
        public object setImage(string strURL, BackgroundWorker bw)
        {
            // Downloads strURL as a TIF through dlImage and loops on web errors. A retryable
            // status sleeps and tries again until iRetry reaches maxRetries. A non-retryable
            // status, the retry cap, or any other exception shows a message and ends the loop.
            string sDownloadedFile = string.Empty;            
            bool bResultSuccess = false;
            bool bContinueWhenRetryable = true;
            int iRetry = 0;
            BTLog.BTLogInstance.Debug("SellaTix::TifViewer()::setImage() called with " + strURL);
            Cursor.Current = Cursors.WaitCursor;
            while (!bResultSuccess)
            {
                iRetry++;
                try
                {
                    // ReportProgress passes the text to bwView_ProgressChanged. That handler
                    // writes it to the status bar through the context captured when the worker was
                    // started.
                    bw.ReportProgress(0, sApplicationName + " Requesting Document...");
                    BTLog.BTLogInstance.Trace("SellaTix::TifViewer()::setImage::About to call dlImage of the following TIF file: " + strURL);
                    sDownloadedFile = (string)this.dlImage(strURL, BTFileType.TIF, bw);                    
                    BTLog.BTLogInstance.Trace("SellaTix::TifViewer()::setImage::Call to dlImage of the following TIF file returned : " + strURL);
                    bw.ReportProgress(0, sApplicationName + " Document Retrieved.");
                    // Only a successful download sets this field. bwView_DoWork then returns it as
                    // the worker result.
                    sCurrentDownloadedFile = sDownloadedFile;
                    bResultSuccess = true;
                }
                catch (WebException webEx)
                {
                    // A non-retryable status clears bContinueWhenRetryable. The cap check after it
                    // can set the flag back only for a retryable status, so a non-retryable error
                    // always ends the loop.
                    if (!BTIsExceptionRetryable(webEx))
                    {
                        BTLog.BTLogInstance.Trace("SellaTix::TifViewer::setImage::The following exception occured and it is NOT retryable: " + webEx.Message + ".");                        
                        // Clearing bIsPrintcart also stops ResizePrintControls from repositioning
                        // the print panel controls.
                        bIsPrintcart = false;
                        bContinueWhenRetryable = false;
                    }

                    if (iRetry >= maxRetries)
                    {
                        BTLog.BTLogInstance.Trace("SellaTix::TifViewer::setImage::The following exception occured and we have reached the maximum # of retries: " + webEx.Message + ".  Max Retrys is " + maxRetries.ToString());
                        bIsPrintcart = false;
                        bContinueWhenRetryable = false;
                    }
                    else if (BTIsExceptionRetryable(webEx))
                    {
                        // Shown while a retryable error is waiting for the next attempt, so the
                        // user sees the download is still active.
                        bw.ReportProgress(0, sApplicationName + " Searching for the Document...");
                        bContinueWhenRetryable = true;
                    }

                    // The sleep grows with the attempt number through BTSleepTime: 300 ms after
                    // the first failure, 400 ms after the second, then 200 ms.
                    if (bContinueWhenRetryable)
                    {
                        BTLog.BTLogInstance.Trace("SellaTix::TifViewer::setImage::The following exception occured and we are going to sleep before we attempt a retry: " + webEx.Message + ".  Current Retry Attempt is " + iRetry.ToString());
                        // Wait a short amount of time before attempting a retry
                        System.Threading.Thread.Sleep(BTSleepTime(iRetry));
                    }
                    else
                    {
                        BTUtilities.BTMessageBox("The following error occured in the setImage() method of the " + sApplicationName + "\r\n\r\n\t"
                                                        + webEx.Message + "\r\n\r\n" +
                                                        "Please be sure you are properly connected to the internet.  Some firewalls may cause this error and prohibit the plugin from downloading images.\r\n" +
                                                        "For further assistance please contact PelteFen support@peltefen.example and disclose the following:\r\n\r\n" +
                                                        "Error Code and Description\r\n" +
                                                        "Plugin Version\r\n" +
                                                        "Operating System and Version\r\n" +
                                                        "Firewall Status\r\n" +
                                                        "Internet Service Provider\r\n" +
                                                        "Internet Connection Speed\r\n\r\n" +
                                                        "We're sorry for any inconvenience this may have caused you and will work to resolve the problem promptly.",
                                                        MessageBoxButtons.OK);
                        BTLog.BTLogInstance.Error("SellaTix::TifViewer::setImage()::The following error occured in setImage()", webEx);
                        // Ends the loop, not the download. sCurrentDownloadedFile stays empty, so
                        // nothing is loaded afterwards.
                        bResultSuccess = true;
                    }

                }
                catch (Exception ex)
                {
                    BTUtilities.BTMessageBox("The following unexpected error occured in setImage() method of the " + sApplicationName + "\r\n\r\n\t" 
                                                    + ex.Message, MessageBoxButtons.OK);
                    BTLog.BTLogInstance.Error(ex, "SellaTix::TifViewer::setImage()::The following error occured in setImage()");
                    // Any non-web exception, such as a file write error in BTDownloadFile, ends
                    // the loop on the first attempt without retries.
                    bResultSuccess = true;
                }
            }
            BTLog.BTLogInstance.Trace("SellaTix::TifViewer::setImage() Finished.");
            return null;
        }

        /// <summary>
        /// Download an image file from a provided URL
        /// </summary>
        /// <param name="type">BtFileType</param>
        /// <returns></returns>
        public object dlImage(string strURL, BTFileType type, BackgroundWorker bw)
        {
            // Wraps BTDownloadFile and holds bStopMemClear true for the duration of one download.
            // A PDF request is saved as .pdf and any other type as .tif. Exceptions propagate to
            // the caller's retry loop.
            string sDownloadedFile = string.Empty;
            try
            {
                BTLog.BTLogInstance.Trace("SellaTix::TifViewer::dlImage() About to disable clipboard clearing .");
                this.bStopMemClear = true;
                if (type == BTFileType.PDF)
                {
                    BTLog.BTLogInstance.Trace("SellaTix::TifViewer::dlImage() Downloading PDF: " + strURL + ".");
                    sDownloadedFile = BTDownloadFile(strURL, BTFileType.PDF, bw);
                    
                }
                else
                {
                    BTLog.BTLogInstance.Trace("SellaTix::TifViewer::dlImage() Downloading TIF: " + strURL + ".");
                    sDownloadedFile = BTDownloadFile(strURL, BTFileType.TIF, bw);
                }

                return sDownloadedFile;
            }
            finally
            {
                // Runs even when the download throws, so clearing resumes after every file. During
                // a multi-document print the timer can therefore clear the clipboard between
                // downloads.
                this.bStopMemClear = false;
                BTLog.BTLogInstance.Trace("SellaTix::TifViewer::dlImage() Re-enable Clipboard clearing.");
            }
        }

        #endregion //BTAtalasoftProxy Methods

        #region Private Methods

        /// <summary>
        /// Calculate sleep time to add to attempt retry
        /// </summary>
        /// <param name="retryCount"></param>
        /// <returns></returns>
        private int BTSleepTime(int retryCount)
        {
            // Maps the attempt number to a delay in milliseconds: 1 gives 300, 2 gives 400, and 0
            // or anything from 3 up gives 200. Callers count attempts from 1, so a run of failures
            // waits 300, 400, 200, 200 and so on.
            BTLog.BTLogInstance.Trace("SellaTix::TifViewer::BTSleepTime::Current retry is " + retryCount.ToString() + ".");
            switch (retryCount)
            {
                case 0:
                    return 200;
                case 1:
                    return 300;
                case 2:
                    return 400;
                default:
                    return 200;
            }
        }

        /// <summary>
        /// Determines if an exception is retryable
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        private bool BTIsExceptionRetryable(WebException ex)
        {
            //List of resumable exception used in the .ExecuteWithRetry method
            return ex.Status == WebExceptionStatus.ConnectFailure
                 || ex.Status == WebExceptionStatus.ReceiveFailure
                 || ex.Status == WebExceptionStatus.KeepAliveFailure;
        }

        /// <summary>
        /// Assigns a custom file path that a user has access to then empties the file path
        /// </summary>
        private void BTRefreshTemporaryDirectory()
        {
            // Creates the temporary folder as a hidden directory if it does not exist. Otherwise
            // it deletes the files directly inside it, leaving subfolders alone. A file that
            // cannot be deleted shows a message and the loop moves on to the next file.
            string tempPath = string.Empty;
            try
            {
                BTLog.BTLogInstance.Trace("SellaTix::TifViewer::BTRefreshTemporaryDirectory fired.");
                if (!Directory.Exists(this.BTSpecialFolderLocalApplicationData))
                {
                    BTLog.BTLogInstance.Trace("SellaTix::TifViewer::BTRefreshTemporaryDirectory::The following special folder location does not exist, creating now: " + this.BTSpecialFolderLocalApplicationData + ".");
                    // CreateDirectory also creates any parent folders in the path that do not
                    // exist yet.
                    DirectoryInfo di = Directory.CreateDirectory(this.BTSpecialFolderLocalApplicationData);
                    di.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
                }
                else
                {
                    BTLog.BTLogInstance.Trace("SellaTix::TifViewer::BTRefreshTemporaryDirectory::Special folder location exists, deleting all files now.");
                    string[] fileNames = Directory.GetFiles(this.BTSpecialFolderLocalApplicationData);
                    foreach (string fileName in fileNames)
                    {
                        try
                        {
                            File.Delete(fileName);
                        }
                        catch(Exception ex)
                        {
                            BTUtilities.BTMessageBox("The following error occured in BTRefreshTemporaryDirectory(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                            BTLog.BTLogInstance.Error(ex, "The following error occured in BTRefreshTemporaryDirectory()");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in BTRefreshTemporaryDirectory(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in BTRefreshTemporaryDirectory()");
            }
        }

        /// <summary>
        /// This thread performs the operation to load the pix images into the Thumbnail Viewer and Annotation Viewer
        /// </summary>
        private bool BTLoadPixImages(string sImageList, bool bAppend)
        {
            // Resets both viewers, loads the listed files into the thumbnail view, and then shows
            // or hides the panes according to the page count. It returns false only when an
            // exception escapes, after showing it.
            try
            {
                BTLog.BTLogInstance.Trace("SellaTix::TifViewer::BTLoadPixImages fired.");
                // Hide the thumbnail viewer
                this.tnw1.Visible = false;
                this.anv1.Visible = false;
                BTLog.BTLogInstance.Trace("SellaTix::TifViewer::BTLoadPixImages::About to call BTAtalasoftResetImageControls().");
                // Both viewers stay hidden through the reset and reload until the page-count
                // branch below shows them again.
                BTAtalaSoftImageUtilities.BTAtalasoftResetImageControls(this.tnw1, this.anv1);

                BTLog.BTLogInstance.Trace("SellaTix::TifViewer::BTLoadPixImages::About to call BTAtalasoftLoadMultipleImageFiles() to create list of images for the following image list: " + sImageList + ".");
                // The thumbnails are read back from tnw1.Items once this call returns. The
                // temporary folder is passed along with the file list.
                BTAtalaSoftImageUtilities.BTAtalasoftLoadMultipleImageFiles(this.tnw1, sImageList, false, this.BTSpecialFolderLocalApplicationData);
                BTLog.BTLogInstance.Trace("SellaTix::TifViewer::BTLoadPixImages::Returned from call to BTAtalasoftLoadMultipleImageFiles().  We have " + tnw1.Items.Count.ToString() + " images in the thumbnail viewer.");

                // With at least one page, the toolbar is enabled and the saved default zoom is
                // reapplied. With no pages, every toolbar function is disabled and the lower pane
                // is hidden.
                if (tnw1.Items.Count > 0)
                {
                    tbImage.ToolbarEnabled = true;
                    this.tbImage.SetZoom(currentDefaultZoomMode);
                    tbImage.RotateButtonsEnabled = true;
                    tbImage.ZoomButtonsEnabled = true;

                    // The thumbnail column shows only for two or more pages. A single-page TIF
                    // collapses Panel1, so the viewer takes the full width.
                    if (tnw1.Items.Count > 1)
                    {
                        this.splitContainer1.Panel1Collapsed = false;
                        this.splitContainer1.Panel1.Show();
                        this.tnw1.Visible = true;
                    }
                    else
                    {
                        this.splitContainer1.Panel1Collapsed = true;
                        this.splitContainer1.Panel1.Hide();
                    }

                    splitContainer1.Panel2.Show();
                    this.anv1.Zoom = 1;                   
                    this.anv1.Visible = true;
                    this.splitContainer1.Visible = true;
                    this.splitContainer2.Visible = true;
                    // Panel2 was hidden when imageSrc started the download. Showing it here
                    // reveals the loaded image.
                    this.splitContainer3.Panel2.Show();
                }
                else
                {
                    tbImage.ToolbarEnabled = false;
                    tbImage.ToolbarVisible = false;
                    tbImage.ZoomButtonsEnabled = false;
                    tbImage.RotateButtonsEnabled = false;
                    this.splitContainer1.Panel2.ContextMenuStrip = null;
                    this.splitContainer1.Visible = false;
                    this.splitContainer2.Visible = false;
                    this.splitContainer3.Panel2.Hide();
                }

                // Load first image 
                if (tnw1.Items.Count > 0)
                {
                    // Calls the click handler directly so page 0 opens in the viewer without a
                    // user click. The handler uses the thumbnail's FrameIndex as the index into
                    // tnw1.Items.
                    tnw1_ThumbnailClicked(this, new ThumbnailEventArgs(tnw1.Items[0]));
                    // Move focus to the first clicked image
                    tnw1.Items[0].Selected = true;
                }

                return true;
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in BTLoadPixImages(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in BTLoadPixImages()");
                return false;
            }
        }

        /// <summary>
        /// Download the file and return the path to the file.  This is a synchrynous method and is blocking.  The background workers 
        /// call the method synchrynously instead of asynchrynously due to the download of the PDF needed to display in AdobeReader.
        /// </summary>
        /// <param name="sFileToDownloadUrl"></param>
        /// <param name="type"></param>
        /// <returns>The downloaded file</returns>
        private string BTDownloadFile(string sFileToDownloadUrl, BTFileType type, BackgroundWorker bw)
        {
            // Blocks until the whole response has been read. The body is buffered in 1024-byte
            // blocks into a MemoryStream and copied to an array. That array is written to a new
            // GUID-named .pdf or .tif file in the temporary folder, and the method returns its
            // path.
            string sPdfPath = string.Empty;
            string sTifPath = string.Empty;
            string sFileReturn = string.Empty;
            HttpWebRequest httpreq = null;
            byte[] arrBuffer, byteArray;
            long TotalSize = 0;
            long currentProgressPosition = 0;

            BTLog.BTLogInstance.Trace("SellaTix::TifViewer::BTDownloadFile() fired. Requested resource to download is: \r\n\r\n\t" + sFileToDownloadUrl);
            // Create a web request for the specified remote file name
            httpreq = (HttpWebRequest)WebRequest.Create(sFileToDownloadUrl);

            // HttpWebRequest.GetResponse throws WebException for connection failures and for HTTP
            // error statuses. A 404, for example, arrives as ProtocolError, which
            // BTIsExceptionRetryable treats as final.
            using (HttpWebResponse response = (HttpWebResponse)httpreq.GetResponse())
            {
                // ContentLength is -1 when the server sends no length header, and the progress
                // text then shows -1 as the total.
                TotalSize = response.ContentLength;
                using (BinaryReader tmreader = new BinaryReader(response.GetResponseStream()))
                {
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        //while still receiving data from the buffer read in blocks of 1024 bytes
                        arrBuffer = tmreader.ReadBytes(1024);
                        currentProgressPosition = 1024;
                        bw.ReportProgress(0, sApplicationName + " " + this.sVersion + " - Downloaded " + currentProgressPosition.ToString() + " of " + TotalSize.ToString() + " bytes.");
                        // ReadBytes returns fewer than 1024 bytes near the end and an empty array
                        // at end of stream. The empty array ends the loop.
                        while (arrBuffer.Length > 0)
                        {
                            memStream.Write(arrBuffer, 0, arrBuffer.Length);
                            arrBuffer = tmreader.ReadBytes(1024);
                            currentProgressPosition += 1024;
                            bw.ReportProgress(0, sApplicationName + " " + this.sVersion + " - Downloaded " + currentProgressPosition.ToString() + " of " + TotalSize.ToString() + " bytes.");
                        }
                        // The buffered body is copied out while the response is still open. The
                        // file is written after all the using blocks have closed the stream and
                        // response.
                        byteArray = new byte[memStream.Length];
                        memStream.Position = 0;
                        memStream.Read(byteArray, 0, byteArray.Length);
                    }
                }
            }

            // Any file type other than PDF or TIF returns an empty path without writing a file.
            switch (type)
            {
                case BTFileType.PDF:
                    BTLog.BTLogInstance.Trace("SellaTix::TifViewer::BTDownloadFile::We have downloaded a PDF");
                    // A new GUID per file keeps the names distinct, so repeated downloads of the
                    // same URL never overwrite one another.
                    sPdfPath = this.BTSpecialFolderLocalApplicationData + "\\BTPDF" + Guid.NewGuid().ToString() + ".pdf";
                    // The buffer now contains the entire file, save the file
                    using (FileStream file = new FileStream(sPdfPath, FileMode.Create))
                    {
                        file.Write(byteArray, 0, byteArray.Length);
                    }
                    bw.ReportProgress(0, sApplicationName + " " + this.sVersion + " - PDF Download Completed.");
                    sFileReturn = sPdfPath;
                    break;
                case BTFileType.TIF:
                    BTLog.BTLogInstance.Trace("SellaTix::TifViewer::BTDownloadFile::We have downloaded a TIF");
                    sTifPath = this.BTSpecialFolderLocalApplicationData + "\\BTTIF" + Guid.NewGuid().ToString() + ".tif";
                    // The buffer now contains the entire file, save the file
                    using (FileStream file = new FileStream(sTifPath, FileMode.Create))
                    {
                        file.Write(byteArray, 0, byteArray.Length);
                    }
                    bw.ReportProgress(0, sApplicationName + " " + this.sVersion + " - TIF Download Completed.");
                    sFileReturn = sTifPath;
                    break;
                default:
                    return sFileReturn;
            }
            BTLog.BTLogInstance.Trace("SellaTix::TifViewer::BTDownloadFile::The following file is being returned to the caller: " + sFileReturn);
            return sFileReturn;
        }

        /// <summary>
        /// Navigates the browser to the image list URL.  The list is processed once the 
        /// document has completed loading.
        /// </summary>
        /// <param name="sFileToDownloadUrl"></param>
        private void BTGetImageList(string sFileToDownloadUrl)
        {
            // Only starts the navigation and returns. The list text arrives later in
            // wb_DocumentCompleted, so the catch here sees only errors raised while starting the
            // request.
            try
            {
                BTLog.BTLogInstance.Trace("SellaTix::TifViewer::BTGetImageList fired.  We will now attempt to download the following list of images: " + sFileToDownloadUrl);
                wb.Navigate(sFileToDownloadUrl);
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in the BTGetImageList() method of the " + sApplicationName + "\r\n\r\n\t"
                                                + ex.Message + "\r\n\r\n" +
                                                "Please be sure you are properly connected to the internet.  Some firewalls may cause this error and prohibit the plugin from downloading images.\r\n" +
                                                "For further assistance please contact PelteFen support@peltefen.example and disclose the following:\r\n\r\n" +
                                                "Error Code and Description\r\n" +
                                                "Plugin Version\r\n" +
                                                "Operating System and Version\r\n" +
                                                "Firewall Status\r\n" +
                                                "Internet Service Provider\r\n" +
                                                "Internet Connection Speed\r\n\r\n" +
                                                "We're sorry for any inconvenience this may have caused you and will work to resolve the problem promptly.",
                                                MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in BTGetImageList()");
            }
        }

        /// <summary>
        /// This method starts the printcart process.  This method sets the status bar text and requests the list of documents to print.
        /// </summary>
        private void StartPrintCart()
        {
            // Runs when Continue is clicked. It suspends clipboard clearing and marks the cart
            // active before requesting the list, so both hold through the browser round trip and
            // the print run. bwPrint_RunWorkerCompleted resets both flags.
            try
            {
                this.bStopMemClear = true;
                this.bIsPrintcart = true;
                BTLog.BTLogInstance.Trace("SellaTix::TifViewer::StartPrintCart fired.");
                Cursor.Current = Cursors.WaitCursor;
                this.ultraStatusBarPluginStatus.Text = this.sApplicationName + " Retrieving document list...";                
                // Reset so an earlier list is not treated as current. BTPrintRetrievedDocuments
                // sets it again when the new text arrives.
                bImageListRetrieved = false;
                BTLog.BTLogInstance.Trace("SellaTix::TifViewer::StartPrintCart::About to call BTGetImageList() with the following list of images: " + sURL + ".");
                BTGetImageList(this.sURL);
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in StartPrintCart(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in StartPrintCart()");
            }
        }

        /// <summary>
        /// Print the TIF file, returns true if printed successfully, false if blank, hidden, or nothing printed
        /// </summary>
        public bool PrintTIF(string file)
        {
            // Rewrites the page annotations for print, loads the file into an off-screen
            // DocumentAnnotationViewer, and prints an ImagePrintDocument over the file's pages to
            // the selected combo box printer, optionally after a print dialog. Margins come from
            // the printable area. It returns false only after a caught exception.
            DocumentAnnotationViewer anv = new DocumentAnnotationViewer();
            ImageCollection imageCollection = null;
            PrintDialog pd = null;
            RectangleF area;
            Margins margin = null;
            int iPageHeight = 0;
            int iPageWidth = 0;
            int iTopMargin = 0;
            int iBottomMargin = 0;
            int iLeftMargin = 0;            
            int iRightMargin = 0;
            // Font size given to the Bk/Pg page annotations before printing.
            // BTIncreaseAnnotationFontSizeForPrint also measures text with this size as the point
            // size of a System.Drawing.Font.
            int iCurrentFontSize = 14;    
            bool bPrintConfirmed = true;
            
            BTLog.BTLogInstance.Trace("PrintTIF()::The following file is about to be printed: " + file);
            BTLog.BTLogInstance.Trace("PrintTIF()::The value of checkBoxPrintDialog is : " + checkBoxPrintDialog.Checked.ToString());
            try
            {
                using (Graphics graphics = anv.CreateGraphics())
                {
                    // The annotation rewrite runs first and saves into the file itself, so the
                    // pages loaded and printed below already carry the enlarged text.
                    BTIncreaseAnnotationFontSizeForPrint(graphics, file, iCurrentFontSize, BTAtalasoftAnnotationUtilities.BTAnnotationLocation.TopRight);
                }

                BTAtalaSoftImageUtilities.BTInitializeAtalasoftDocumentAnnotationViewer(anv);                
                BTAtalaSoftImageUtilities.BTAtalasoftLoadMultipleImageFilesDocAnnView(anv, file, false, this.BTSpecialFolderLocalApplicationData, true);
                // A separate ImageCollection opened from the file feeds the print document. The
                // viewer loaded just above is not passed to it.
                imageCollection = new ImageCollection(file, null);

                ipd = new ImagePrintDocument(imageCollection);
                // With OriginAtMargins true, drawing coordinates start at the margin corner, so
                // the margins set before Print decide where the image lands.
                ipd.OriginAtMargins = true;
                // SelectedItem is null when no printer is chosen. ToString then throws, and the
                // catch below reports the error.
                ipd.PrinterSettings.PrinterName = comboBoxPrinters.SelectedItem.ToString();
                ipd.ScaleMode = PrintScaleMode.FitToMargins;
                // PrintableArea is in hundredths of an inch and describes the hard margins of the
                // chosen printer's default page.
                area = ipd.DefaultPageSettings.PrintableArea;
                BTLog.BTLogInstance.Trace("PrintTIF()::The following are the PrintableArea values: " + area);
                margin = ipd.DefaultPageSettings.Margins;
                BTLog.BTLogInstance.Trace("PrintTIF()::The following are the Soft Margin values: " + margin);
                if (checkBoxPrintDialog.Checked)
                {
                    // Create the print dialog object and set options
                    pd = new PrintDialog();
                    pd.Document = ipd;

                    // Display the dialog on the control's thread: the print cart runs PrintTIF on its
                    // worker thread, whose multithreaded apartment cannot show a common dialog.
                    BTLog.BTLogInstance.Debug("PrintTIF()::About to call pd.ShowDialog(this)");
                    // Invoke blocks the worker until the dialog closes. Changes the user makes
                    // there apply to ipd's settings, because the dialog edits the document's
                    // printer settings directly.
                    if ((DialogResult)this.Invoke(new Func<DialogResult>(() => pd.ShowDialog(this))) == DialogResult.OK)
                    {
                        BTLog.BTLogInstance.Debug("PrintTIF()::User clicked OK in Print Dialog and we are about to print.");
                        bPrintConfirmed = true;
                    }
                    else
                    {
                        // A cancelled dialog skips printing, and the method still reaches the
                        // return true below.
                        bPrintConfirmed = false;
                    }
                }
                else
                {
                    bPrintConfirmed = true;
                }

                if (bPrintConfirmed)
                {
                    // Page size in hundredths of an inch, taken after the dialog so a paper change
                    // made there is used.
                    iPageHeight = ipd.DefaultPageSettings.PaperSize.Height;
                    iPageWidth = ipd.DefaultPageSettings.PaperSize.Width;

                    if (ipd.DefaultPageSettings.Landscape)
                    {
                        iTopMargin = (int)Math.Floor(area.Top + 1);
                        iLeftMargin = (int)Math.Floor(area.Left + 1);
                        iRightMargin = (int)Math.Floor(iPageHeight - area.Bottom + 1);
                        iBottomMargin = (int)Math.Floor(iPageWidth - area.Right + 1);
                    }
                    else
                    {
                        // Each margin is the hard margin plus one hundredth of an inch, floored to
                        // an integer.
                        iTopMargin = (int)Math.Floor(area.Top + 1);
                        iLeftMargin = (int)Math.Floor(area.Left + 1);
                        // Example in portrait on Letter (850 x 1100) with a printable area from
                        // (25, 25) to (825, 1075): top and left are 26, bottom is floor(1100 -
                        // 1075 + 1) = 26 and right is floor(850 - 825 + 1) = 26.
                        iBottomMargin = (int)Math.Floor(iPageHeight - area.Bottom + 1);
                        iRightMargin = (int)Math.Floor(iPageWidth - area.Right + 1);
                    }

                    // The Margins constructor takes left, right, top and bottom in that order.
                    Margins printMargin = new Margins(iLeftMargin, iRightMargin, iTopMargin, iBottomMargin);
                    ipd.DefaultPageSettings.Margins = printMargin;
                    // PrintDocument.Print runs synchronously on this worker thread and returns
                    // once the pages have been handed to the spooler.
                    ipd.Print();
                }



                BTLog.BTLogInstance.Debug("PrintTIF()::About to return true: " + file);
                return true;

            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in PrintTIF(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in PrintTIF()");
            }
            finally
            {
                // The finally block runs on every path. The collection, the ipd field and the
                // off-screen viewer are released after each file, whether printing succeeded or
                // not.
                if (imageCollection != null)
                    imageCollection.Dispose();
                imageCollection = null;

                if (ipd != null)
                    ipd.Dispose();
                ipd = null;
                anv.Dispose();
            }
            return false;
        }

        /// <summary>
        /// Prints the PDF file, returns true if printed successfully
        /// </summary>
        public bool PrintPDF(string file)
        {
            // Launches Adobe Reader as a separate process and returns at once, without waiting for
            // the print to finish. It returns false only when formatting the arguments or starting
            // the process throws.
            string sArguments = string.Empty;

            BTLog.BTLogInstance.Trace("PrintPDF()::The following file is about to be printed: " + file);
            BTLog.BTLogInstance.Trace("PrintPDF()::The value of checkBoxPrintDialog is : " + checkBoxPrintDialog.Checked.ToString());

            try
            {
                if (checkBoxPrintDialog.Checked)
                {
                    // /p asks Reader to show its own print dialog. /h /t prints the file minimised
                    // straight to sSelectedPrinter.
                    sArguments = string.Format("/p \"{0}\"", file);
                }
                else
                {
                    sArguments = string.Format("/h /t \"{0}\" \"{1}\"", file, sSelectedPrinter);
                }

                // When Reader is not found, nothing starts but true is still returned.
                // bwPrint_DoWork checks the same flag before it calls this method.
                if (this.bIsAdobeReaderInstalled)
                {
                    BTLog.BTLogInstance.Trace("PrintPDF()::About to call Adobe reader with the following:\r\n\r\n: Path: " + sAdobeReaderPath + "\r\n Arguments: " + sArguments);
                    Process.Start(sAdobeReaderPath, sArguments);
                }
                BTLog.BTLogInstance.Debug("PrintPDF()::About to return true: " + file);
                return true;
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in PrintPDF(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in PrintPDF()");                
            }
            return false;
        }

        /// <summary>
        /// For every page after the first, reads the TIFF annotation, height and width tags and
        /// loads the Wang annotation data into an off-screen viewer layer. Text annotations
        /// containing both Bk and Pg at another size are set to iFontSize, resized to the measured
        /// text, and moved to the requested corner. Changed pages get their annotation tag
        /// replaced, and the file is saved over sourceImage once at the end.
        /// </summary>
        private void BTIncreaseAnnotationFontSizeForPrint(Graphics graphics, string sourceImage, int iFontSize, BTAtalasoftAnnotationUtilities.BTAnnotationLocation location)
        {
            AnnotateViewer tmpAnnotationViewer = null;
            int iImageHeightPixels = 0;
            int iImageWidthPixels = 0;
            bool bIsImageAltered = false;
            bool bSaveIntended = false;
            BTUpdateableTiffFile utFile = null;
            System.IO.FileStream fileStream = null;

            try
            {
                tmpAnnotationViewer = new AnnotateViewer();
                // Reset layers
                tmpAnnotationViewer.Annotations.Layers.Clear();
                utFile = new BTUpdateableTiffFile(sourceImage);

                for (int i = 0; i < utFile.PageCount; i++)
                {
                    // Creating layer...
                    LayerAnnotation layer = new LayerAnnotation();
                    tmpAnnotationViewer.Annotations.Layers.Add(layer);
                }

                //reset undos and annotations
                tmpAnnotationViewer.Annotations.UndoManager.Clear();
                tmpAnnotationViewer.Undos.Clear();

                // A one-page file never enters the loop, because page 0 is skipped, and it is left
                // unchanged on disk.
                if (utFile.PageCount > 1)
                {
                    //Starting index at 1 to bypass Cover page.
                    for (int imageIndex = 1; imageIndex < utFile.PageCount; imageIndex++)
                    {
                        bIsImageAltered = false;
                        // The frame is opened from utFile.CacheFilename, while the tags below are
                        // read from sourceImage through a separate stream.
                        tmpAnnotationViewer.Open(utFile.CacheFilename, imageIndex);
                        tmpAnnotationViewer.Annotations.CurrentLayer = tmpAnnotationViewer.Annotations.Layers[imageIndex];

                        // A new read-only stream is opened for each page and closed after that
                        // page's tags have been read.
                        fileStream = new System.IO.FileStream(sourceImage, System.IO.FileMode.Open, System.IO.FileAccess.Read);

                        fileStream.Seek(0, System.IO.SeekOrigin.Begin);

                        // The null checks below cover frames that lack one of these tags. An
                        // absent size tag leaves the value from the previous page, or 0 on the
                        // first processed page.
                        TiffTag annTag = Atalasoft.Imaging.Codec.TiffDecoder.GetTiffTag((int)TiffTagID.Annotation, fileStream, imageIndex);
                        TiffTag heightTag = Atalasoft.Imaging.Codec.TiffDecoder.GetTiffTag((int)TiffTagID.ImageLength, fileStream, imageIndex);
                        TiffTag widthTag = Atalasoft.Imaging.Codec.TiffDecoder.GetTiffTag((int)TiffTagID.ImageWidth, fileStream, imageIndex);

                        if (heightTag != null)
                        {
                            // A failed parse sets the size to 0, which moves TopRight and
                            // TopCenter placements toward the left edge.
                            int.TryParse(heightTag.Data.ToString(), out iImageHeightPixels);
                        }

                        if (widthTag != null)
                        {
                            int.TryParse(widthTag.Data.ToString(), out iImageWidthPixels);
                        }

                        System.Drawing.Size imageSize = new System.Drawing.Size(iImageWidthPixels, iImageHeightPixels);

                        if (annTag != null)
                        {
                            byte[] data = (byte[])annTag.Data;
                            // The bytes are parsed as Wang annotation data into this page's layer,
                            // which becomes the layer examined below.
                            tmpAnnotationViewer.Annotations.Load(data, tmpAnnotationViewer.Annotations.CurrentLayer, AnnotationDataFormat.Wang);

                            if ((null != tmpAnnotationViewer.Annotations.CurrentLayer))
                            {
                                //Iterating through each existing annotation of current layer
                                foreach (AnnotationUI ann in tmpAnnotationViewer.Annotations.CurrentLayer.Items)
                                {
                                    // This is an exact type check, so subclasses of TextAnnotation
                                    // are skipped.
                                    if (ann.GetType() == typeof(TextAnnotation))
                                    {
                                        //Cast generic annotation type to TextAnnotation type
                                        TextAnnotation tmpTextAnn = (TextAnnotation)ann;

                                        //Determine if annotation is a document page annotation
                                        if (tmpTextAnn.Text.Contains("Bk") && tmpTextAnn.Text.Contains("Pg"))
                                        {
                                            //Determine if document page annotation font size is already (i.e.16)
                                            if (tmpTextAnn.Font.Size != iFontSize)
                                            {
                                                // Only annotations whose size differs are changed. A
                                                // file whose page annotations are already at the
                                                // target size is not rewritten.
                                                tmpTextAnn.Font.Size = iFontSize;

                                                //Declaring and setting Font variable to allow MeasureText method call* (see below)
                                                System.Drawing.Font tmpFont = new System.Drawing.Font(tmpTextAnn.Font.Name, tmpTextAnn.Font.Size);

                                                //MeasureText returns Size object indicating the size of the rendered text with the specified font to fit the displayed size
                                                Size tmpSize = TextRenderer.MeasureText(tmpTextAnn.Text, tmpFont);

                                                //Setting size
                                                tmpSize.Width += 25;
                                                // Adds 25 pixels of width and 5 of height to the
                                                // measured text, so the enlarged text fits inside
                                                // the annotation box.
                                                tmpSize.Height += 5;
                                                tmpTextAnn.Size = tmpSize;
                                                //Calcuating and setting annotation location relative to image width
                                                PointF tmpxy = new PointF();
                                                
                                                switch (location)
                                                {
                                                    case (BTAtalasoftAnnotationUtilities.BTAnnotationLocation.TopLeft):
                                                        tmpxy.X = 50;
                                                        tmpxy.Y = 25;
                                                        break;
                                                    case (BTAtalasoftAnnotationUtilities.BTAnnotationLocation.TopCenter):
                                                        // TopCenter centres the box with integer halves. A
                                                        // 2000-pixel page and a 205-wide box give X = 1000 -
                                                        // 102 = 898.
                                                        tmpxy.X = imageSize.Width / 2 - (tmpTextAnn.Size.Width / 2);
                                                        tmpxy.Y = 25;
                                                        break;
                                                    case (BTAtalasoftAnnotationUtilities.BTAnnotationLocation.TopRight):
                                                        // Example with a 2000-pixel-wide page: measured text
                                                        // of 180 x 22 becomes a 205 x 27 box, so X = 2000 -
                                                        // (205 + 20) = 1775 and Y = 25.
                                                        tmpxy.X = imageSize.Width - (tmpTextAnn.Size.Width + 20);
                                                        tmpxy.Y = 25;
                                                        break;
                                                    // Any other location value falls back to the TopLeft
                                                    // position of (50, 25).
                                                    default:
                                                        tmpxy.X = 50;
                                                        tmpxy.Y = 25;
                                                        break;
                                                }
                                                tmpTextAnn.Location = tmpxy;
                                                bIsImageAltered = true;
                                                bSaveIntended = true;
                                            }
                                        }

                                    }
                                }
                            }
                        }
                        fileStream.Close();

                        if (bIsImageAltered)
                        {
                            // The changed layer is serialised back to Wang bytes and replaces this
                            // page's annotation tag in utFile. The file on disk changes only at
                            // Save.
                            byte[] buf = tmpAnnotationViewer.Annotations.Save(tmpAnnotationViewer.Annotations.Layers[imageIndex], new WangFormatter());
                            utFile.ReplaceTiffTag(imageIndex, new TiffTag(TiffTagID.Annotation, buf, TiffTagDataType.Byte));

                        }
                    }               

                }
                //This is to refresh the change for saving above, this seems to be redundant, but is needed to
                // prevent erasing the current image.
                if (bSaveIntended)
                {
                    // Save writes every replaced tag back over sourceImage in one pass, and only
                    // when at least one page was changed.
                    if (utFile != null) utFile.Save(sourceImage);
                }
            }
            catch (Exception ex)
            {
                // Errors only show a message. PrintTIF then goes on to print the file as it
                // stands.
                BTUtilities.BTMessageBox("The following error occured in BTIncreaseAnnotationFontSizeForPrint(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);                
            }
            finally
            {
                
                if (tmpAnnotationViewer != null) { tmpAnnotationViewer.Dispose(); }
                if (utFile != null) { utFile.Dispose(); }
                // Closes the stream of the last page if an exception left it open; closing an
                // already closed FileStream again has no effect.
                if (fileStream != null) { fileStream.Close(); }
            }
        }

        private void ResizePrintControls()
        {
            try
            {
                // Centres the checkbox 50 pixels above the middle of the panel, then stacks the
                // combo box and button below it with 20-pixel gaps. Example in a 656 x 213 panel
                // with a 270 x 29 checkbox: Left = (656 - 270) / 2 = 193, Top = (213 - 29) / 2 -
                // 50 = 42, and the combo box Top = 42 + 29 + 20 = 91.
                if (bIsPrintcart)
                {
                    this.checkBoxPrintDialog.Left = (checkBoxPrintDialog.Parent.Width - this.checkBoxPrintDialog.Width) / 2;
                    this.checkBoxPrintDialog.Top = ((checkBoxPrintDialog.Parent.Height - this.checkBoxPrintDialog.Height) / 2) - 50;

                    this.comboBoxPrinters.Left = (this.comboBoxPrinters.Parent.Width - this.comboBoxPrinters.Width) / 2;
                    this.comboBoxPrinters.Top = checkBoxPrintDialog.Top + (checkBoxPrintDialog.Height + 20);

                    this.buttonContinue.Left = (buttonContinue.Parent.Width - buttonContinue.Width) / 2;
                    this.buttonContinue.Top = comboBoxPrinters.Top + (comboBoxPrinters.Height + 20);
                }
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in ResizePrintControls(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in ResizePrintControls()");
            }
        }

        /// <summary>
        /// Returns the base folder for temporary files. On Windows 10 and 8.1 this is the local
        /// application data folder. On other versions SHGetKnownFolderPath gives local app data for
        /// a low-integrity process and roaming app data otherwise. Any failure shows a message and
        /// returns an empty string.
        /// </summary>
        string BTGetKnownFolderPath()
        {
            Guid FOLDERID_RoamingAppData = new Guid("F1B32785-6FBA-4FCF-9D55-7B8E7F157091");
            Guid FOLDERID_LocalAppData = new Guid("A520A1A4-1780-4FF6-BD18-167343C5AF16");
            int hResult = 0;
            int iHResult = 0;
            bool isProtectedMode = false;
            string sReturnPath = string.Empty;
            IntPtr pszPath = IntPtr.Zero;

            try
            {
                // The protected-mode result is used only in the trace line below.
                hResult = NativeMethods.IEIsProtectedModeProcess(ref isProtectedMode);
                BTUtilities.BTOSVersion iOSVersion = BTUtilities.BTGetOSVersion();

                if (iOSVersion != BTUtilities.BTOSVersion.Windows10 && iOSVersion != BTUtilities.BTOSVersion.Windows81)
                {
                    if (bIntegrityModeLow)
                    {
                        iHResult = NativeMethods.SHGetKnownFolderPath(FOLDERID_LocalAppData, 0, IntPtr.Zero, out pszPath);
                    }
                    else
                    {
                        iHResult = NativeMethods.SHGetKnownFolderPath(FOLDERID_RoamingAppData, 0, IntPtr.Zero, out pszPath);
                    }

                    // A negative HRESULT means failure and is turned into its matching exception,
                    // which the catch below reports.
                    if (iHResult >= 0)
                    {
                        sReturnPath = Marshal.PtrToStringAuto(pszPath);
                    }
                    else
                    {
                        throw Marshal.GetExceptionForHR(iHResult);
                    }
                }
                else
                {
                    sReturnPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                }
                
                BTLog.BTLogInstance.Trace("SellaTix.TiffViewer::BTGetKnownFolderPath() - The runtime OS is: " + iOSVersion.ToString() + " the identified app data path is: " + sReturnPath + ", and protected mode is: " + isProtectedMode.ToString());
                return sReturnPath;
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in BTGetKnownFolderPath(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in BTGetKnownFolderPath()");
                return string.Empty;
            }
            finally
            {
                // SHGetKnownFolderPath allocates the string with the COM task allocator, so it is
                // freed with FreeCoTaskMem on every path, including after an error.
                if (pszPath != IntPtr.Zero)
                    Marshal.FreeCoTaskMem(pszPath);
            }
        }

        #endregion //Private Methods

        #region uTImageToolBar Events
     
        /// <summary>
        /// This method rotates an image R(right) or L(left).  The workflow of this method is to first set which 
        /// an individual image, or all images in the Thumbnail viewer will be rotated.  The next step is to set the rotation angle
        /// from the RotateCommand.  
        /// </summary>
        /// <param name="rc"></param>
        private void rotateImage(RotateCommand rc)
        {

            // With rotation option 0 and more than one page, only the selected thumbnails are
            // rotated; in every other case, a single page included, all thumbnails are rotated.
            // Each page is opened in the main viewer, rotated there, written back to its file and
            // frame, and its thumbnail refreshed. The viewer is left on the last rotated page.
            try
            {
                // tnw1 is set to single selection in OnLoad, so this branch handles at most one
                // page and does nothing when no page is selected.
                if (iImageRotationOption == 0 && tnw1.Items.Count > 1)
                {
                    if (tnw1.SelectedItems.Count > 0)
                    {
                        foreach (Thumbnail selectedItem in tnw1.SelectedItems)
                        {
                            //Clear the Annotation Viewer control first to prevent javascript errors.
                            this.anv1.Images.Clear();
                            this.anv1.Open(selectedItem.FilePath, selectedItem.FrameIndex);

                            //Run the rotation engine on immediate image if multiple images are not visible, or if the rotation option is set to page specific
                            BTAtalaSoftImageProcessingUtilities.BTProcessImageRotation(this.anv1, rc);
                            // Writes the rotated image back into frame FrameIndex of the file
                            // before the thumbnail is refreshed from the viewer's image.
                            BTAtalaSoftImageUtilities.BTUpdateAtalasoftImage(selectedItem.FilePath, anv1.Image, selectedItem.FrameIndex, this.BTSpecialFolderLocalApplicationData);
                            tnw1.Items.Update(selectedItem, this.anv1.Image);

                        }
                    }
                }
                else
                {
                    foreach (Thumbnail selectedItem in tnw1.Items)
                    {
                        //Clear the Annotation Viewer control first to prevent javascript errors.
                        this.anv1.Images.Clear();
                        this.anv1.Open(selectedItem.FilePath, selectedItem.FrameIndex);

                        //Run the rotation engine on immediate image if multiple images are not visible, or if the rotation option is set to page specific
                        BTAtalaSoftImageProcessingUtilities.BTProcessImageRotation(this.anv1, rc);
                        // Every page is rewritten one after another, so rotating a long document
                        // opens and saves each frame in turn.
                        BTAtalaSoftImageUtilities.BTUpdateAtalasoftImage(selectedItem.FilePath, anv1.Image, selectedItem.FrameIndex, this.BTSpecialFolderLocalApplicationData);
                        tnw1.Items.Update(selectedItem, this.anv1.Image);

                    }
                }


            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in rotateImage(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex,"The following error occured in rotateImage()");
            }
        }

        #endregion // uTImageToolBar Events

        #region Control Events

        /// <summary>
        /// Sets process-wide state and finds the host page through the OLE client site. Outside
        /// design mode it then locates Adobe Reader, builds the temporary folder path, places the
        /// toolbar and viewers, wires their events, and empties the temporary folder. imageSrc and
        /// doPrintCart rely on the viewers, events and paths set here.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The handler is static and is attached to the whole AppDomain, not just to this
            // control.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // Replaces the process-wide protocol list with TLS 1.2 alone. This affects every
            // HttpWebRequest in the process, including the downloads made here.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            int iProcessIntegrityLevel = GetProcessIntegrityLevel();
            string sIntegrityDescription = string.Empty;
            // Of these cases, only the low level sets a flag, bIntegrityModeLow.
            // BTGetKnownFolderPath reads that flag, so this switch has to run before the call at
            // the end of this block.
            switch (iProcessIntegrityLevel)
            {
                case NativeMethods.SECURITY_MANDATORY_UNTRUSTED_RID:
                    sIntegrityDescription = "Untrusted";
                    break;
                case NativeMethods.SECURITY_MANDATORY_LOW_RID:
                    sIntegrityDescription = "Low";
                    bIntegrityModeLow = true;
                    break;
                case NativeMethods.SECURITY_MANDATORY_MEDIUM_RID:
                    sIntegrityDescription = "Medium";
                    break;
                case NativeMethods.SECURITY_MANDATORY_HIGH_RID:
                    sIntegrityDescription = "High";
                    break;
                case NativeMethods.SECURITY_MANDATORY_SYSTEM_RID:
                    sIntegrityDescription = "System";
                    break;
                default:
                    sIntegrityDescription = "Unknown";
                    break;
            }

            // Looks up IOleObject by name through reflection, ignoring case. When the class does
            // not expose it, t is null and no client site is sought.
            System.Type t = this.GetType().GetInterface("IOleObject", true);

            object client_site = t == null ? null : t.InvokeMember("GetClientSite", System.Reflection.BindingFlags.Instance |
                                                                 System.Reflection.BindingFlags.Public |
                                                                 System.Reflection.BindingFlags.InvokeMethod,
                                                                 null, this, null);

            if (client_site != null)
            {
                // successfully got a client site
                IOleClientSite site = client_site as IOleClientSite;
                IOleContainer con;
                // The container is cast to IHTMLDocument2. Its parentWindow is kept for the
                // navigation to sConfirmURL after printing.
                site.GetContainer(out con);
                pDoc2 = (IHTMLDocument2)con;
                win2 = pDoc2.parentWindow;
            }
            else
            {
                pDoc2 = null;
                win2 = null;
            }

            BTUtilities.ApplicationTitle = SellaTix.Properties.Settings1.Default.appName;
            BTLog.BTLogInstance.Trace("TifViewer()::OnLoad() overriden method was fired.");
            // Runs before the design-mode check, so the folder lookup happens in the designer as
            // well.
            this.BTLocalLowFolderLocation = BTGetKnownFolderPath();

            try
            {
                splitContainer3.Panel2.Hide();
                bDesignMode = this.IsInDesignMode();

                if (bDesignMode == false)
                {
                    // Check if Adobe Reader is installed
                    RegistryKey rKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\AcroRd32.exe");
                    if (rKey != null)
                    {
                        // Reads the key's unnamed default value by passing an empty name to
                        // GetValue.
                        this.sAdobeReaderPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\AcroRd32.exe").GetValue("").ToString();
                    }

                    if (this.sAdobeReaderPath != string.Empty)
                    {
                        this.bIsAdobeReaderInstalled = true;
                    }
                    else
                    {
                        this.bIsAdobeReaderInstalled = false;
                    }

                    BTLog.BTLogInstance.Trace("TifViewer()::OnLoad() Path to Adobe Reader is: " + this.sAdobeReaderPath);
                    // The folder path ends in a backslash. BTDownloadFile appends its file names
                    // to it, and BTRefreshTemporaryDirectory creates or empties it.
                    this.BTSpecialFolderLocalApplicationData = this.BTLocalLowFolderLocation + "\\Peltefen Inc\\Peltefen Image Plugin\\SellaTixTemp\\";
                    //Initialize Control Groups and Layouts.
                    BTAtalaSoftImageUtilities.BTInitializeAtalasoftAnnotationView(this.anv1);
                    BTAtalaSoftImageUtilities.BTInitializeAtalasoftThumbnailView(this.tnw1);
                    // Single selection limits the selected-page branch of rotateImage to one page
                    // at a time.
                    this.tnw1.SelectionMode = ThumbnailSelectionMode.SingleSelection;

                    //Set properties and reference other control objects
                    this.tbImage.BTSystemTempPath = this.BTSpecialFolderLocalApplicationData;
                    this.tbImage.BTAnnotationViewer = anv1;
                    this.tbImage.BTThumbnailViewer = tnw1;
                    this.tbImage.RotationOption = 0; // Rotates Page Only; 1 rotates All Images

                    try
                    {
                        // The setting must hold an AutoZoomMode member name, matched
                        // case-sensitively. An absent or misspelled value makes Enum.Parse throw,
                        // and the catch falls back to FitToWidth.
                        AutoZoomMode zm = (AutoZoomMode)Enum.Parse(typeof(AutoZoomMode), SellaTix.Properties.Settings1.Default.SellaTixDefaultZoomMode);
                        this.tbImage.SetZoom(zm);
                        currentDefaultZoomMode = zm;
                    }
                    catch (Exception)
                    {
                        this.tbImage.SetZoom(AutoZoomMode.FitToWidth);
                        currentDefaultZoomMode = AutoZoomMode.FitToWidth;
                    }

                    //Add each control to their respective container

                    this.splitContainer1.Panel1.Controls.Add(this.tnw1);
                    // The toolbar and viewer are added only here, so the designer layout holds
                    // just empty split panels until the control loads at runtime.
                    this.splitContainer2.Panel1.Controls.Add(this.tbImage);
                    this.splitContainer2.Panel2.Controls.Add(this.anv1);
                    this.splitContainer1.Dock = DockStyle.Fill;
                    this.tnw1.SelectedIndexChanged += new EventHandler(tnw1_SelectedIndexChanged);
                    this.tnw1.ThumbnailClicked += new Atalasoft.Imaging.WinControls.ThumbnailEventHandler(tnw1_ThumbnailClicked);
                    this.anv1.ImageChanged += new ImageEventHandler(anv1_ChangedImage);
                    // DocumentCompleted links BTGetImageList to printing. Without this handler,
                    // the print cart stops after the list request.
                    this.wb.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(wb_DocumentCompleted);
                    this.anv1.SetZoomMode(currentDefaultZoomMode);
                    this.ultraStatusBarPluginStatus.Text = this.sApplicationName + " " + this.sVersion;
                    bShowPrintDialog = false;

                    // Refresh temporary directory and intialize values
                    BTRefreshTemporaryDirectory();
                }
                else
                {
                    BTLog.BTLogInstance.Trace("TifViewer()::OnLoad() We are IN Design Mode.");
                }
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in OnLoad(): \r\n\r\n\t" + ex.Message + "\r\n\r\n\t" + ex.StackTrace, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in OnLoad()");
            }
        }
     
        private void tnw1_ThumbnailClicked(object sender, ThumbnailEventArgs e)
        {
            // The clicked thumbnail's FrameIndex is used both as the frame to open and as the
            // index into tnw1.Items, so the two must line up.
            System.Diagnostics.Debug.WriteLine("ThumbnailClicked Event on ThumbnailView object fired for thumbnail # " + e.Thumbnail.FrameIndex.ToString());
            ilastClickedThumbnail = e.Thumbnail.FrameIndex;
            try
            {
                if(tnw1.Items.Count > 0)
                {
                    this.anv1.Open(tnw1.Items[ilastClickedThumbnail].FilePath, ilastClickedThumbnail);
                    this.tbImage.ToolbarVisible = true;
                }
                else
                {
                    this.anv1.Images.Clear();
                    this.tbImage.ToolbarVisible = false;
                }
            }
            catch (NullReferenceException ex)
            {
                // A NullReferenceException is only traced, with no message box, and the viewer
                // keeps its previous image.
                BTLog.BTLogInstance.Trace(ex, "A NullReferenceException error occured in tnw1_ThumbnailClicked()");                
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in tnw1_ThumbnailClicked(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in tnw1_ThumbnailClicked()");
            }
        }

        private void tnw1_SelectedIndexChanged(object sender, EventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("SelectedIndexChanged Event on ThumbnailView object fired");
        }

        private void anv1_ChangedImage(object sender, ImageEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("ChangedImage Event on AnnotationViewer object fired");
        }

        private void TifViewer_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                BTLog.BTLogInstance.Trace("TifViewer()::TifViewer_KeyDown()  method was fired.  Key " + e.KeyCode.ToString() + " was pressed.");
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in TifViewer_KeyDown(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in TifViewer_KeyDown()");
            }
        }

        
        private void TifViewer_Resize(object sender, EventArgs e)
        {
            try
            {
                BTLog.BTLogInstance.Trace("TifViewer()::TifViewer_Resize()  method was fired.");
                // Keeps the print controls centred while the print panel fills the control and the
                // control is resized.
                ResizePrintControls();
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in TifViewer_Resize(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in TifViewer_Resize()");
            }
        }

        private void buttonContinue_Click(object sender, EventArgs e)
        {
            try
            {
                // A null SelectedItem throws here. The catch reports it before the controls are
                // disabled, so the user can pick a printer and try again.
                this.sSelectedPrinter = this.comboBoxPrinters.SelectedItem.ToString();
                // Disabling the three controls stops a second Continue click from starting another
                // cart run while this one is active.
                this.checkBoxPrintDialog.Enabled = false;
                this.buttonContinue.Enabled = false;
                this.comboBoxPrinters.Enabled = false;
                this.Cursor = Cursors.WaitCursor;
                StartPrintCart();
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in buttonContinue_Click(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in buttonContinue_Click()");
            }
            
        }

        /// <summary>
        /// The designer enables this timer with a 1000 ms interval, so it ticks every second from
        /// creation. Each tick clears the clipboard unless bStopMemClear is set. A busy clipboard
        /// raises ExternalException, which is only logged, and the next tick tries again.
        /// </summary>
        private void timerImageDownload_Tick(object sender, EventArgs e)
        {
            try
            {
                BTLog.BTLogInstance.Trace("TifViewer::timerImageDownload_Tick() Method fired.  Value of bStopMemClear is: " + this.bStopMemClear.ToString());
                if (!this.bStopMemClear)
                {
                    Clipboard.Clear();
                }
            }
            catch (ExternalException xEx)
            {
                //clipboard in use, catch, ignore and continue
                BTLog.BTLogInstance.Debug(xEx, "An ExternalException error occured in timerImageDownload_Tick() - Clipboard is in use.");
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following unxexpected error occured in timerImageDownload_Tick(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in timerImageDownload_Tick()");
            }
        }

        private void wb_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            string sWbOutput = string.Empty;
            try
            {
                //Capture the response from the document to print
                sWbOutput = wb.DocumentText;
                BTLog.BTLogInstance.Debug("wb_DocumentCompleted()::Image List retrieved is: \r\n\r\n\t" + sWbOutput);

                //Call function to print all retrieved items
                this.BTPrintRetrievedDocuments(sWbOutput);
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in wb_DocumentCompleted(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in wb_DocumentCompleted()");
            }
        }
     
        /// <summary>
        /// Public, so the host may also pass a list directly. It stores the text, splits it on
        /// semicolons, and hands the array to the print worker, which it creates with its handlers
        /// on first use. Example: a.tif,1;b.pdf,0 yields two entries.
        /// </summary>
        public void BTPrintRetrievedDocuments(string docList)
        {
            try
            {
                //Store retrieved document list value
                sImageFileList = docList;
                bImageListRetrieved = true;

                //Split browser output by the delimiter
                arrImageList = sImageFileList.Split(';');

                if (this.bImageListRetrieved && arrImageList.Length != 0)
                {
                    if (bwPrint == null)
                    {
                        bwPrint = new BackgroundWorker();
                        bwPrint.WorkerReportsProgress = true;
                        bwPrint.ProgressChanged += bwPrint_ProgressChanged;
                        bwPrint.RunWorkerCompleted += bwPrint_RunWorkerCompleted;
                        bwPrint.DoWork += bwPrint_DoWork;
                    }
                    bwPrint.RunWorkerAsync(arrImageList);
                }
                else
                {
                    this.ultraStatusBarPluginStatus.Text = this.sApplicationName + " Documents could not be printed\r\nDocument list not generated.\r\n" + sURL;
                    bStopMemClear = false;
                    Cursor.Current = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in BTPrintRetrievedDocuments(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in BTPrintRetrievedDocuments()");
            }
        }

        /// <summary>
        /// Runs on a pool thread. It downloads through setImage and returns, as e.Result, the saved
        /// path or an empty string after a failed download.
        /// </summary>
        private void bwView_DoWork(object sender, DoWorkEventArgs e)
        {
            string sImageSource = string.Empty;
            try
            {
                BTLog.BTLogInstance.Trace("TifViewer()::bwView_DoWork:: About to fire off setImage().");
                sImageSource = (string)e.Argument;
                this.setImage(sImageSource, this.bwView);
                BTLog.BTLogInstance.Trace("TifViewer()::bwView_DoWork:: returned from setImage().");

                // The result is read from the shared field that setImage wrote during this same
                // run.
                e.Result = sCurrentDownloadedFile;
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in bwView_DoWork(): \r\n\r\n\t" + ex.Message + "\r\n\r\n\t" + ex.StackTrace, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in bwView_DoWork()");

            }
        }

        /// <summary>
        /// Runs on the thread that started the worker. It loads the downloaded TIF into the viewers
        /// when the path is not empty, then resumes clipboard clearing. The finally block restores
        /// the status bar text on every path.
        /// </summary>
        private void bwView_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string sPath = string.Empty;
            try
            {
                // The result is null when bwView_DoWork caught an exception before assigning it.
                // The clipboard flag is then left as dlImage set it.
                if (e.Result != null)
                {                    
                    sPath = (string)e.Result;

                    if (sPath != string.Empty)
                    {
                        BTLog.BTLogInstance.Trace("SellaTix.TiffViewer::bwView_RunWorkerCompleted() - The downloaded image path is: " + sPath);
                        this.BTLoadPixImages(sPath, false);
                    }

                    bStopMemClear = false;
                    Cursor.Current = Cursors.Default;
                }

            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in bwView_RunWorkerCompleted(): \r\n\r\n\t" + ex.Message + "\r\n\r\n\t" + ex.StackTrace, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in bwView_RunWorkerCompleted()");
            }
            finally
            {
                this.ultraStatusBarPluginStatus.Text = this.sApplicationName + " " + this.sVersion;
            }
        }

        private void bwView_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState carries the message string from ReportProgress. The value 0 passed as
            // percentage is not used.
            this.ultraStatusBarPluginStatus.Text = (string)e.UserState;
        }

        /// <summary>
        /// Walks the document list on the worker thread. Each entry containing a comma is split
        /// into URL and type and downloaded with the same retry rules as setImage. It is then
        /// printed as a PDF when the type is 0, or as a TIF otherwise. After a hard error, every
        /// later entry is skipped.
        /// </summary>
        private void bwPrint_DoWork(object sender, DoWorkEventArgs e)
        {
            string sSoftMode = string.Empty;
            string sFileToPrint = string.Empty;
            string[] arrSoftModeNodes = null;
            bool bResultSuccess = false;
            bool bContinueWhenRetryable = true;
            bool bHardError = false;
            int iRetry = 0;
            int listItemCount = 0;
            int listItemPosition = 0;
            BTFileType currentFileType = BTFileType.PDF;
            try
            {
                
                // One less than the entry count. This equals the number of documents when the list
                // ends with a semicolon, which leaves an empty last entry; for example, a,1;b,0;
                // gives three entries and a count of 2.
                listItemCount = arrImageList.Length - 1;

                //Iterate Retrieved and parsed print listing
                foreach (string sText in arrImageList)
                {
                    BTLog.BTLogInstance.Debug("bwPrint_DoWork() started.  Processing document: " + sText);

                    //Ensure the entry holds a document and its type, then print
                    if (!bHardError && sText.Contains(","))
                    {
                        // Counts only entries that are processed, giving the 1-based position
                        // shown in the status text.
                        listItemPosition++;
                        arrSoftModeNodes = sText.Split(new char[] { ',' });
                        // Type 0 means PDF. Any other value, text included, is treated as a TIF.
                        if (string.Compare(arrSoftModeNodes[1], "0") == 0)
                        {
                            currentFileType = BTFileType.PDF;
                            BTLog.BTLogInstance.Debug("bwPrint_DoWork()::The following file is a PDF: " + sText);
                        }
                        else
                        {
                            currentFileType = BTFileType.TIF;
                            BTLog.BTLogInstance.Debug("bwPrint_DoWork()::The following file is a TIF: " + sText);
                        }

                        bResultSuccess = false;                        

                        // The retry state is reset for each document, so every file gets the full
                        // maxRetries attempts.
                        iRetry = 0;
                        sFileToPrint = string.Empty;
                        while (!bResultSuccess)
                        {
                            iRetry++;
                            try
                            {
                                bwPrint.ReportProgress(0, sApplicationName + " Requesting Document...");
                                // The first field is the download URL. Any fields after the type
                                // are ignored.
                                sFileToPrint = (string)this.dlImage(arrSoftModeNodes[0], currentFileType, bwPrint);
                                bwPrint.ReportProgress(0, sApplicationName + " Document Retrieved.");
                                bResultSuccess = true;
                            }
                            catch (WebException webEx)
                            {
                                if (!BTIsExceptionRetryable(webEx))
                                {
                                    //Handler for non retryable exception
                                    bIsPrintcart = false;
                                    bContinueWhenRetryable = false;
                                }

                                // Handler for maximum number of retries reached
                                if (iRetry >= maxRetries)
                                {
                                    bIsPrintcart = false;
                                    bContinueWhenRetryable = false;
                                }
                                else if (BTIsExceptionRetryable(webEx))
                                {
                                    bwPrint.ReportProgress(0, sApplicationName + " Searching for the Document...");
                                    bContinueWhenRetryable = true;
                                }

                                if (bContinueWhenRetryable)
                                {
                                    // Wait a short amount of time before attempting a retry
                                    System.Threading.Thread.Sleep(BTSleepTime(iRetry));
                                }
                                else
                                {
                                    BTUtilities.BTMessageBox("The following error occured in the bwPrint_DoWork() method of the " + sApplicationName + "\r\n\r\n\t"
                                                                    + webEx.Message + "\r\n\r\n" +
                                                                    "Please be sure you are properly connected to the internet.  Some firewalls may cause this error and prohibit the plugin from downloading images.\r\n" +
                                                                    "For further assistance please contact PelteFen support@peltefen.example and disclose the following:\r\n\r\n" +
                                                                    "Error Code and Description\r\n" +
                                                                    "Plugin Version\r\n" +
                                                                    "Operating System and Version\r\n" +
                                                                    "Firewall Status\r\n" +
                                                                    "Internet Service Provider\r\n" +
                                                                    "Internet Connection Speed\r\n\r\n" +
                                                                    "We're sorry for any inconvenience this may have caused you and will work to resolve the problem promptly.",
                                                                    MessageBoxButtons.OK);
                                    BTLog.BTLogInstance.Error("The following error occured in bwPrint_DoWork()", webEx);
                                    bResultSuccess = true;
                                    // bHardError makes the outer loop skip every remaining entry,
                                    // so the run ends with the Printing Complete message.
                                    bHardError = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                BTUtilities.BTMessageBox("The following unexpected error occured in bwPrint_DoWork() method of the " + sApplicationName + "\r\n\r\n\t"
                                                                + ex.Message, MessageBoxButtons.OK);
                                BTLog.BTLogInstance.Error(ex, "The following error occured in bwPrint_DoWork()");
                                // Any non-web error, for example a file write failure, is also
                                // treated as hard and stops the rest of the list.
                                bResultSuccess = true;
                                bHardError = true;
                            }
                        }

                        // An empty path means the download failed, so nothing is printed for this
                        // entry.
                        if (sFileToPrint != string.Empty)
                        {   
                            sSoftMode = arrSoftModeNodes[1];
                            if (string.Compare(sSoftMode, "0") == 0)
                            {
                                if (this.bIsAdobeReaderInstalled)
                                {
                                    bwPrint.ReportProgress(0, sApplicationName + " Sending Listing (document " + listItemPosition.ToString() + " of " + listItemCount.ToString() + " to " + sSelectedPrinter);
                                    BTLog.BTLogInstance.Debug("bwPrint_DoWork()::Adobe Reader is installed and we are about to call PrintPDF for downloaded file: " + sFileToPrint);
                                    // Reader runs as its own process, so the worker moves on to
                                    // the next entry without waiting for this file to print.
                                    PrintPDF(sFileToPrint);
                                }
                                else
                                {
                                    BTUtilities.BTMessageBox("The Adobe Acrobat Reader is required to print Listings.  Please download Adobe Acrobat Reader from http://www.adobe.com and install.", MessageBoxButtons.OK);
                                }
                            }
                            else
                            {   
                                bwPrint.ReportProgress(0, sApplicationName + " Sending " + arrSoftModeNodes[1] + " (Document " + listItemPosition.ToString() + " of " + listItemCount.ToString() +  " to " + sSelectedPrinter + ")");
                                BTLog.BTLogInstance.Debug("bwPrint_DoWork()::We are about to call PrintTIF for downloaded file: " + sFileToPrint);
                                // PrintTIF runs on this worker thread and passes only its optional
                                // dialog to the UI thread through Invoke.
                                PrintTIF(sFileToPrint);
                            }
                        }
                    }
                }

                bwPrint.ReportProgress(0, sApplicationName + " Printing Complete.");                
            }

            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in bwPrint_DoWork(): \r\n\r\n\t" + ex.Message, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in bwPrint_DoWork()");
            }
        }

        private void bwPrint_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Clears the cart and clipboard-suspend flags, and restores the default cursor.
                // When OnLoad found a host window, the page is then sent to the confirmation URL.
                bIsPrintcart = false;
                bStopMemClear = false;
                Cursor.Current = Cursors.Default;

                if (win2 != null)
                {
                    // Navigation happens whether or not every document printed, because no result
                    // from the worker is checked.
                    win2.navigate(this.sConfirmURL);
                }
            }
            catch (Exception ex)
            {
                BTUtilities.BTMessageBox("The following error occured in bwPrint_RunWorkerCompleted(): \r\n\r\n\t" + ex.Message + "\r\n\r\n\t" + ex.StackTrace, MessageBoxButtons.OK);
                BTLog.BTLogInstance.Error(ex, "The following error occured in bwPrint_RunWorkerCompleted()");
            }
            finally
            {
                // Resets the status bar to the application name and version after whatever the
                // last progress message was.
                this.ultraStatusBarPluginStatus.Text = this.sApplicationName + " " + this.sVersion;
            }
        }

        private void bwPrint_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.ultraStatusBarPluginStatus.Text = (string)e.UserState;
        }
        #endregion //Control Events

        #region AppDomain Event Handlers

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Shows the message and stack trace of any exception not handled elsewhere in the
            // AppDomain. The UnhandledException event cannot stop the runtime from ending the
            // process when the exception is terminating.
            BTUtilities.BTMessageBox("The following unhandled exception occurred:\n\tException:" + (e.ExceptionObject as Exception).Message +
                                        "\n\tStack Trace:" + (e.ExceptionObject as Exception).StackTrace, MessageBoxButtons.OK);
        }
        #endregion

        #region Process Integrity Methods

        /// <summary>
        /// Reads the mandatory integrity level from the current process token with two calls. The
        /// first GetTokenInformation call only reports the needed size and is expected to fail with
        /// ERROR_INSUFFICIENT_BUFFER. A buffer of that size then receives the
        /// TOKEN_MANDATORY_LABEL, and the first sub-authority of its SID is the level that OnLoad
        /// compares with the SECURITY_MANDATORY constants.
        /// </summary>
        internal int GetProcessIntegrityLevel()
        {
            int IL = -1;
            SafeTokenHandle accessToken = null;
            int info = 0;
            IntPtr TokenInformation = IntPtr.Zero;

            try
            {
                // Open the access token of the current process for query.
                if (!NativeMethods.OpenProcessToken(Process.GetCurrentProcess().Handle, NativeMethods.ACCESS_TOKEN.TOKEN_QUERY, out accessToken))
                {
                    // A Win32Exception built with no argument takes its code from
                    // Marshal.GetLastWin32Error.
                    throw new Win32Exception();
                }

                // Query token information length.
                if (!NativeMethods.GetTokenInformation(accessToken,
                                                 TOKEN_INFORMATION_CLASS.TokenIntegrityLevel,
                                                 IntPtr.Zero,
                                                 info,
                                                 out info))
                {
                    int error = Marshal.GetLastWin32Error();
                    // Any failure other than the expected size report is turned into an exception,
                    // which leaves the method without a level.
                    if (error != NativeMethods.ERROR_INSUFFICIENT_BUFFER)
                    {
                        throw new Win32Exception(error);
                    }
                }

                // Allocate buffer for integrity level information.
                TokenInformation = Marshal.AllocHGlobal(info);

                if (TokenInformation == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }

                // Retrieve token's integrity level information.
                if (!NativeMethods.GetTokenInformation(accessToken,
                                                TOKEN_INFORMATION_CLASS.TokenIntegrityLevel,
                                                TokenInformation,
                                                info,
                                                out info))
                {
                    throw new Win32Exception();
                }

                TOKEN_MANDATORY_LABEL tokenIL;
                tokenIL = (TOKEN_MANDATORY_LABEL)Marshal.PtrToStructure(TokenInformation, typeof(TOKEN_MANDATORY_LABEL));
                IntPtr pIL = NativeMethods.GetSidSubAuthority(tokenIL.Label.Sid, 0);
                // The value read here is a relative identifier, matched in OnLoad against the
                // untrusted, low, medium, high and system constants.
                IL = Marshal.ReadInt32(pIL);

            }
            finally
            {
                // The finally block closes the token and frees the buffer whether the query
                // succeeded or threw.
                if (accessToken != null)
                {
                    accessToken.Close();
                    accessToken = null;
                }
                if (TokenInformation != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(TokenInformation);
                    TokenInformation = IntPtr.Zero;
                    info = 0;
                }
            }
            return IL;
        }

        /// <summary>
        /// Starts commandLine as a new process at low integrity. The current process token is
        /// duplicated as a primary token, and a low mandatory label SID is built and set on the
        /// duplicate before CreateProcessAsUser launches with it. The finally block releases the
        /// handles, the SID and the label buffer. The new process's handles are closed without
        /// waiting for the process.
        /// </summary>
        internal void CreateLowIntegrityProcess(string commandLine)
        {
            SafeTokenHandle accessToken = null;
            SafeTokenHandle duplicateToken = null;
            IntPtr pIL = IntPtr.Zero;
            int cbTokenIL = 0;
            IntPtr pTokenIL = IntPtr.Zero;
            STARTUPINFO si = new STARTUPINFO();
            PROCESS_INFORMATION pi = new PROCESS_INFORMATION();

            TOKEN_MANDATORY_LABEL TIL = new TOKEN_MANDATORY_LABEL();

            try
            {
                // Open the access token of the current shell process for duplication.
                if (!NativeMethods.OpenProcessToken(Process.GetCurrentProcess().Handle,
                                              NativeMethods.ACCESS_TOKEN.TOKEN_DUPLICATE
                                            | NativeMethods.ACCESS_TOKEN.TOKEN_ADJUST_DEFAULT
                                            | NativeMethods.ACCESS_TOKEN.TOKEN_QUERY
                                            | NativeMethods.ACCESS_TOKEN.TOKEN_ASSIGN_PRIMARY,
                                            out accessToken))
                {
                    throw new Win32Exception();
                }

                // Duplicate the primary token of the current shell process.
                if (!NativeMethods.DuplicateTokenEx(accessToken,
                                              0,
                                              IntPtr.Zero,
                                              SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation,
                                              TOKEN_TYPE.TokenPrimary,
                                              out duplicateToken))
                {
                    throw new Win32Exception();
                }

                // Create the low integrity SID.
                if (!NativeMethods.AllocateAndInitializeSid(ref NativeMethods.SECURITY_MANDATORY_LABEL_AUTHORITY,
                                                      1,
                                                      NativeMethods.SECURITY_MANDATORY_LOW_RID,
                                                      0, 0, 0, 0, 0, 0, 0,
                                                      out pIL))
                {
                    throw new Win32Exception();
                }

                TIL.Label.Attributes = NativeMethods.SE_GROUP_INTEGRITY;
                TIL.Label.Sid = pIL;

                // Marshal the TOKEN_MANDATORY_LABEL to native memory.
                cbTokenIL = Marshal.SizeOf(TIL);
                pTokenIL = Marshal.AllocHGlobal(cbTokenIL);
                Marshal.StructureToPtr(TIL, pTokenIL, false);

                // Set the integrity level in the access token to low.
                if (!NativeMethods.SetTokenInformation(duplicateToken,
                                                 TOKEN_INFORMATION_CLASS.TokenIntegrityLevel,
                                                 pTokenIL,
                                                 cbTokenIL + NativeMethods.GetLengthSid(pIL)))
                {
                    throw new Win32Exception();
                }

                // Create the new process at Low integrity.
                si.cb = Marshal.SizeOf(si);
                // With no application name, the executable is taken from the first token of
                // commandLine.
                if (false == NativeMethods.CreateProcessAsUser(duplicateToken,
                                        null,
                                        commandLine,
                                        IntPtr.Zero,
                                        IntPtr.Zero,
                                        false,
                                        0,
                                        IntPtr.Zero,
                                        null,
                                        ref si,
                                        out pi))
                {
                    throw new Win32Exception();
                }

                // Closing new process handles to prevent a resource leak.
                
            }
            finally
            {
                if (accessToken != null)
                {
                    accessToken.Close();
                    accessToken = null;
                }

                if (duplicateToken != null)
                {
                    duplicateToken.Close();
                    duplicateToken = null;
                }

                if (pIL != IntPtr.Zero)
                {
                    NativeMethods.FreeSid(pIL);
                    pIL = IntPtr.Zero;
                }

                if (pTokenIL != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pTokenIL);
                    pTokenIL = IntPtr.Zero;
                    cbTokenIL = 0;
                }

                // pi starts zeroed, so these checks close only handles that CreateProcessAsUser
                // returned.
                if(pi.hProcess != IntPtr.Zero)
                {
                    NativeMethods.CloseHandle(pi.hProcess);
                    pi.hProcess = IntPtr.Zero;
                }
                if(pi.hThread != IntPtr.Zero)
                {
                    NativeMethods.CloseHandle(pi.hThread);
                    pi.hThread = IntPtr.Zero;
                }

            }
        }

        #endregion

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            BTLog.BTLogInstance.Debug("TifViewer()::OnHandleCreated was fired.  Value of bStopMemClear is: " + bStopMemClear.ToString());
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            BTLog.BTLogInstance.Debug("TifViewer()::OnHandleDestroyed was fired.   Value of bStopMemClear is: " + bStopMemClear.ToString());
            // Stops clipboard clearing once the window handle is gone, so a timer tick during
            // teardown leaves the clipboard alone.
            bStopMemClear = true;
            base.OnHandleDestroyed(e);
        }
    }
}
