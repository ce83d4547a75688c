/*
 * Implements ILogger by writing each message as a single Trace line, prefixed with the current
 * local time and a level tag (DEBUG, INFO, WARN or ERROR). The overloads that take an exception
 * add only the exception's Message to the text and then call the matching one-argument method, so
 * stack traces and inner exceptions are left out.
 */
namespace MindManagerViewer.Log
{
	using System;
	using System.Diagnostics;

	/// <summary>
	///   Logger that uses the standard <see cref="System.Diagnostics.Trace" /> logging.
	/// </summary>
	public class DefaultLogger : ILogger
	{
		/// <summary>
		///   Writes a debug message to the <see cref="System.Diagnostics.Trace" />.
		/// </summary>
		/// <param name="message">
		///   The message.
		/// </param>
		public void Debug(string message)
		{
			// DateTime.Now is formatted with the current culture, so a call with "Saved" yields a
			// line like "<local time> DEBUG - Saved".
			Trace.WriteLine(
				string.Format(
					"{0} DEBUG - {1}",
					DateTime.Now,
					message));
		}

		public void Info(string message)
		{
			Trace.WriteLine(
				string.Format(
					"{0} INFO - {1}",
					DateTime.Now,
					message));
		}

		public void Warning(string message)
		{
			Trace.WriteLine(
				string.Format(
					"{0} WARN - {1}",
					DateTime.Now,
					message));
		}

		public void Error(string message)
		{
			Trace.WriteLine(
				string.Format(
					"{0} ERROR - {1}",
					DateTime.Now,
					message));
		}

		/// <summary>
		/// ex.Message is read directly, so ex must not be null.
		/// </summary>
		public void Debug(string message, System.Exception ex)
		{
			this.Debug(
				string.Format(
					"{0}. Exception: {1}",
					message,
					ex.Message));
		}

		public void Info(string message, System.Exception ex)
		{
			this.Info(
				string.Format(
					"{0}. Exception: {1}",
					message,
					ex.Message));
		}

		public void Warning(string message, System.Exception ex)
		{
			this.Warning(
				string.Format(
					"{0}. Exception: {1}",
					message,
					ex.Message));
		}

		public void Error(string message, System.Exception ex)
		{
			this.Error(
				string.Format(
					"{0}. Exception: {1}",
					message,
					ex.Message));
		}
	}
}
