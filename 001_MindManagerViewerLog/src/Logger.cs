/*
 * A static facade that creates one shared Log4netLogger the first time it is used and passes every
 * static call on to it.
 */
namespace MindManagerViewer.Log
{
	using System;
	using System.Windows.Forms;
	using System.Threading;

	public sealed class Logger
	{
		private static ILogger _instance;
		private static object _instanceLock = new object();

		public static ILogger Instance
		{
			get
			{
				// The first check skips the lock once the instance exists. The second check,
				// inside the lock, stops two threads that both saw null from each building a
				// logger.
				if (_instance == null)
				{
					lock (_instanceLock)
					{
						if (_instance == null)
						{
							ILogger newLoggerInstance = new Log4netLogger();
							// The barrier makes the constructor's writes finish before the
							// reference is published, so an unlocked reader never sees a
							// half-built logger.
							Thread.MemoryBarrier();
							_instance = newLoggerInstance;
						}
					}
				}

				return _instance;
			}
		}

		/// <summary>
		/// Because the first call creates the logger, Log4netLogger.configurationFileInfo must be
		/// set before any logging is done.
		/// </summary>
		public static void Debug(string message)
		{
			Instance.Debug(message);
		}

		public static void Debug(string message, System.Exception ex)
		{
			Instance.Debug(message, ex);
		}

		public static void Info(string message)
		{
			Instance.Info(message);
		}

		public static void Info(string message, System.Exception ex)
		{
			Instance.Info(message, ex);
		}

		public static void Warning(string message)
		{
			Instance.Warning(message);
		}

		public static void Warning(string message, System.Exception ex)
		{
			Instance.Warning(message, ex);
		}

		public static void Error(string message)
		{
			Instance.Error(message);
		}

		public static void Error(string message, System.Exception ex)
		{
			Instance.Error(message, ex);
		}
	}
}
