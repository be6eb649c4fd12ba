using System;
using System.IO;
using System.Windows;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using MovieMan.Settings;
using MovieMan.ViewModel;

namespace MovieMan
{
   /// <summary>
   /// The program: sets up logging, runs the main window through the controller, then ends.
   /// </summary>
   public partial class App : Application
   {
      [STAThread]
      public static void Main()
      {
         App app = new App();
         app.InitializeComponent();
         app.Run();
      }

      private void ApplicationStartup(object sender, StartupEventArgs e)
      {
         ConfigureLogging();
         // Returns once the main window has closed and the index and settings are saved.
         Controller.Current.DoStartup();
         Shutdown();
      }

      /// <summary>
      /// Logs into the file that the log menu opens (see ShellHelper.OpenLogfile).
      /// </summary>
      private static void ConfigureLogging()
      {
         Directory.CreateDirectory(ReadonlyData.Data.AppDataDirectory);

         PatternLayout layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline%exception");
         layout.ActivateOptions();

         FileAppender appender = new FileAppender
         {
            File = Path.Combine(ReadonlyData.Data.AppDataDirectory, ReadonlyData.Data.LogFileLocation),
            AppendToFile = true,
            Layout = layout,
            // The file is held only while writing, so it can be opened from the program meanwhile.
            LockingModel = new FileAppender.MinimalLock()
         };
         appender.ActivateOptions();

         BasicConfigurator.Configure(appender);
      }
   }
}
