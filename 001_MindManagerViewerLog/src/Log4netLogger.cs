using System.IO;
using System.Windows.Forms;
using log4net;
using log4net.Appender;
using log4net.Layout;

namespace MindManagerViewer.Log
{
	/// <summary>
	///   Logger that uses the log4net library.
	/// </summary>
	public class Log4netLogger : ILogger
	{
		/// <summary>
		///   Gets or sets the configuration file info.
		/// </summary>
		/// <value>
		///   The configuration file info.
		/// </value>
		public static FileInfo configurationFileInfo;

		/// <summary>
		///   The log4net logger.
		/// </summary>
		private ILog logger;

		/// <summary>
		///   Initializes a new instance of the <see cref="Log4netLogger" /> class.
		/// </summary>
		public Log4netLogger()
		{
			log4net.Config.XmlConfigurator.Configure(
				Log4netLogger.configurationFileInfo);
			this.logger = LogManager.GetLogger("test");
		}

		/// <summary>
		///   Writes a debug message to the log.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		public void Debug(string message)
		{
			this.logger.Debug(message);
		}

		/// <summary>
		///   Writes a info message to the log.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		public void Info(string message)
		{
			this.logger.Info(message);
		}

		/// <summary>
		///   Writes a warning message to the log.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		public void Warning(string message)
		{
			this.logger.Warn(message);
		}

		/// <summary>
		///   Writes a error message to the log.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		public void Error(string message)
		{
			this.logger.Error(message);
		}

		/// <summary>
		///   Writes a debug message with an exception to the log.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		/// <param name="ex">
		///   The exception.
		/// </param>
		public void Debug(string message, System.Exception ex)
		{
			this.logger.Debug(message, ex);
		}

		/// <summary>
		///   Writes a info message with an exception to the log.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		/// <param name="ex">
		///   The exception.
		/// </param>
		public void Info(string message, System.Exception ex)
		{
			this.logger.Info(message, ex);
		}

		/// <summary>
		///   Writes a warning message with an exception to the log.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		/// <param name="ex">
		///   The exception.
		/// </param>
		public void Warning(string message, System.Exception ex)
		{
			this.logger.Warn(message, ex);
		}

		/// <summary>
		///   Writes a error message with an exception to the log.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		/// <param name="ex">
		///   The exception.
		/// </param>
		public void Error(string message, System.Exception ex)
		{
			this.logger.Error(message, ex);
		}
	}
}
