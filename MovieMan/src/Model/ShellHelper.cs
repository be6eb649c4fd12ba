/*
 * Clears or opens the application's log file, whose path joins the app data directory with the
 * configured log file location. Both operations catch any exception and log it instead of passing
 * it to the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using log4net;
using MovieMan.Settings;


namespace MovieMan.Model
{
	public class ShellHelper
	{
		#region Fields

		/// <summary>
		/// The logger is named after the declaring type, which is found by reflection so the line
		/// needs no type literal.
		/// </summary>
		private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion


		#region Ctor

		public ShellHelper() { }

		#endregion


		#region Public Methods

		public void ClearLogfile()
		{
			// Empties the file OpenLogfile opens; the log appender holds it only while writing.
			try
			{
				File.WriteAllText(Path.Combine(ReadonlyData.Data.AppDataDirectory, ReadonlyData.Data.LogFileLocation), string.Empty);
			}
			catch (Exception e)
			{
				Logger.Error("Cannot clear Log File\n\n" + e);
			}
		}

		public void OpenLogfile()
		{
			try
			{
				// Passes the log file path to Process.Start.
				Process.Start(Path.Combine(ReadonlyData.Data.AppDataDirectory, ReadonlyData.Data.LogFileLocation));
			}
			catch (Exception e)
			{
				Logger.Error("Cannot execute Log File\n\n" + e);
			}
		}
		
		#endregion
	}
}
