using FenraNix.Mvvm;
using System.Windows.Controls;

namespace MovieMan.View.Settings
{
   /// <summary>
   /// Edits the program settings; the Controller binds it to a ProgramSettingsViewModel.
   /// </summary>
   public partial class SettingsView : UserControl, IView
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="SettingsView"/> class.
      /// </summary>
      public SettingsView()
      {
         InitializeComponent();
      }
   }
}
