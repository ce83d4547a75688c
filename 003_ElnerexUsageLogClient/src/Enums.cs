namespace Elnerex.UsageLog.Client
{
    /// <summary>
    /// Type of a logged event. General events are not logged.
    /// </summary>
    public enum EventType
    {
        General,
        Command,
        Environment
    }

    /// <summary>
    /// Where a command was executed from.
    /// </summary>
    public enum CommandContextUI
    {
        Unknown,
        Application,
        Ribbon,
        ContextMenu,
        TaskPane,
        Backstage
    }
}
