using FenraNix.Mvvm;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;
using log4net;

namespace MovieMan.View
{
   /// <summary>
   /// About box: program name, version and the links to the website and the feedback page. The
   /// Controller binds a DummyViewModel; nothing here reads it.
   /// </summary>
   public partial class AboutWindow : Window, IView
   {
      private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// Initializes a new instance of the <see cref="AboutWindow"/> class.
      /// </summary>
      public AboutWindow()
      {
         InitializeComponent();

         VersionText.Text = "Version " + MovieMan.ViewModel.ProgramUpdater.CurrentVersion;
      }

      /// <summary>
      /// Opens a link in the default browser; a failed launch is logged.
      /// </summary>
      private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
      {
         try
         {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
         }
         catch (Exception ex)
         {
            Logger.Error("Shellexecute failed", ex);
         }
         e.Handled = true;
      }
   }
}
