namespace SellaTix
{
    using System.Runtime.InteropServices;
    using Atalasoft.Imaging.WinControls;

    /// <summary>
    /// The properties and methods a hosting web page calls on the TifViewer control.
    /// </summary>
    [ComVisible(true)]
    [Guid("5D3C1E2A-7B4F-4C2E-9A61-3F0B8E7D2C41")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ITifViewer
    {
        bool allowPrint { get; set; }
        string version { get; set; }
        bool overlayPrint { get; set; }
        bool overlayView { get; set; }
        bool debug { get; set; }
        string imageSrc { get; set; }
        int maxRetries { get; set; }
        bool ShowPrintDialog { get; set; }
        PrintScaleMode BTPrintScaleMode { get; set; }
        void printPages();
        void doLoadPrinters(int iPrinterIndexToSelect, string sSelectedPrinterName);
        void doPrintCart(string sNewURL, string sNewConfirmURL);
        void rotateL();
        void rotateR();
        void zoomIn();
        void zoomOut();
        object speak(string sPhrase);
        bool PrintTIF(string file);
        bool PrintPDF(string file);
        void BTPrintRetrievedDocuments(string docList);
    }
}
