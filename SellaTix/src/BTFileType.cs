namespace SellaTix
{
    /// <summary>
    /// Kind of document a download is saved as.
    /// </summary>
    public enum BTFileType
    {
        PDF,
        TIF
    }
}
