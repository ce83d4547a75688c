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
    /// MindManager's colour scheme, as stored in the ColorScheme setting.
    /// </summary>
    public enum MmColorScheme
    {
        Unknown,
        Blue,
        Silver,
        Black
    }
}
