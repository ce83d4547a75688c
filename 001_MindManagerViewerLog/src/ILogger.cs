using System;

namespace MindManagerViewer.Log
{
	public interface ILogger
	{
		/// <summary>
		///   Writes a debug message to the log.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		void Debug(string message);

		/// <summary>
		///   Writes a debug with an exception message to the log.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		/// <param name="ex">
		///   The exception.
		/// </param>
		void Debug(string message, Exception ex);

		/// <summary>
		///   Writes an info message to the log.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		void Info(string message);

		/// <summary>
		///   Writes an info with an exception message to the log.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		/// <param name="ex">
		///   The exception.
		/// </param>
		void Info(string message, Exception ex);

		/// <summary>
		///   Writes a warning message to the log.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		void Warning(string message);

		/// <summary>
		///   Writes a warning with an exception message to the log.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		/// <param name="ex">
		///   The exception.
		/// </param>
		void Warning(string message, Exception ex);

		/// <summary>
		///   Writes a error message to the log.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		void Error(string message);

		/// <summary>
		///   Writes a error with an exception message to the log.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		/// <param name="ex">
		///   The exception.
		/// </param>
		void Error(string message, Exception ex);
	}
}
