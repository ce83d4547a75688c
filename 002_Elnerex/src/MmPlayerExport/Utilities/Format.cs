namespace Elnerex.MmPlayerExport.Utilities
{
    /// <summary>
    /// The formats the transformation service converts between.
    /// </summary>
    public enum Format
    {
        Xmmap,
        Pdf,
        Swf
    }
}
