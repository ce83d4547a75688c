using System;
using System.IO;
using System.Windows.Forms;
using log4net.Appender;
using log4net.Core;
using log4net;

namespace MindManagerViewer.Log
{
	/// <summary>
	///   Store log4net log file in the user's local application data directory <see cref="Application.LocalUserAppDataPath" />.
	/// </summary>
	public class AppDataFileAppender : RollingFileAppender
	{
		/// <summary>
		///   Gets or sets the name of the file to log to.
		/// </summary>
		/// <value>
		///   The name of the file.
		/// </value>
		public override string File
		{
			get
			{
				return base.File;
			}

			set
			{
				// Only the first assignment takes effect; later values are ignored.
				if (base.File == null)
				{
					string filePath = Application.LocalUserAppDataPath + Path.DirectorySeparatorChar + value.Trim();
					string backupFilePath = Application.LocalUserAppDataPath + Path.DirectorySeparatorChar + "logfile.bak";
					if (System.IO.File.Exists(filePath))
					{
						// Keeps one backup: the previous log replaces any older logfile.bak. A
						// failed move is reported, and logging still uses filePath.
						try
						{
							System.IO.File.Delete(backupFilePath);
							System.IO.File.Move(filePath, backupFilePath);
						}
						catch (Exception ex)
						{
							this.ErrorHandler.Error(
 								"634130A1-5D42-43D9-BB00-6D56BF1FFF4A",
 								ex);
						}
					}

					base.File = filePath;
				}
			}
		}
	}
}
