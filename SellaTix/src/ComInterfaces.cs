namespace SellaTix
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// Lets the browser ask whether the control is safe for scripting and for untrusted data.
    /// </summary>
    [ComImport]
    [Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectSafety
    {
        [PreserveSig]
        int GetInterfaceSafetyOptions(ref Guid riid, out int pdwSupportedOptions, out int pdwEnabledOptions);

        [PreserveSig]
        int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions);
    }

    /// <summary>
    /// The site an OLE container gives an embedded control; its container is the hosting document.
    /// </summary>
    [ComImport]
    [Guid("00000118-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleClientSite
    {
        [PreserveSig]
        int SaveObject();

        [PreserveSig]
        int GetMoniker(uint dwAssign, uint dwWhichMoniker, out IMoniker ppmk);

        [PreserveSig]
        int GetContainer(out IOleContainer ppContainer);

        [PreserveSig]
        int ShowObject();

        [PreserveSig]
        int OnShowWindow(bool fShow);

        [PreserveSig]
        int RequestNewObjectLayout();
    }

    /// <summary>
    /// The hosting document, as the client site hands it on; TifViewer casts it to IHTMLDocument2.
    /// </summary>
    [ComImport]
    [Guid("0000011B-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleContainer
    {
    }
}
