// Stand-in for the mshtml interop assembly: the members of the hosting page's document and window
// that TifViewer calls. Nothing implements them here; a browser host hands them in.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        IHTMLWindow2 parentWindow { get; }
    }

    public interface IHTMLWindow2
    {
        void navigate(string url);
    }
}
