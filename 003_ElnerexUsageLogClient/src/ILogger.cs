/*
 * Declares the COM-visible contract a host uses to record usage. It has lifecycle calls for the
 * logger and its log service, plus calls that log events, commands with their user-interface
 * context, and environment snapshots built through IEnvironmentInfo.
 */
using System.Runtime.InteropServices;
using Elnerex.UsageLog.Client.Environment;

namespace Elnerex.UsageLog.Client
{
    /// <summary>
    /// COM interface through which MindManager logs its usage (implemented by UsageLog).
    /// </summary>
    [ComVisible(true)]
    [Guid("6E0AC101-CB76-4239-8C80-666A1F37171D")]
    public interface ILogger
    {
        void Start();

        void ShutDown();

        void LogEvent(EventType eventType, CommandInfo commandInfo);

        void LogCommandEvent(string commandID, string commandName, string sourceID, string sourceDesc, CommandContextUI contextUI, string RibbonTabID, string RibbonTabURI,
                                string previousRibbonTabId, string TaskPaneId, string PreviousTaskPaneId, string contextMenu, bool keyBoardUsed, string language);

        /// <summary>
        /// It takes the interface, so any COM implementation of IEnvironmentInfo can be passed in.
        /// </summary>
        void LogEnvironment(IEnvironmentInfo environmentInfo);

        void StartLogService();

        void StopLogService();
    }
}
