namespace Elnerex.UsageLog.Client.Environment
{
    /// <summary>
    /// State of the MindManager window or of its ribbon.
    /// </summary>
    public enum WindowState
    {
        Normal,
        Minimized,
        Maximized
    }

    /// <summary>
    /// MindManager's colour scheme, read from the ColorScheme setting. Nothing in the parts names the stored numbers:
    /// Blue = 1, Silver = 2, Black = 3 are assumed.
    /// </summary>
    public enum MmColorScheme
    {
        Unknown,
        Blue,
        Silver,
        Black
    }
}
