using System.Windows;

namespace MovieMan.View.Settings
{
   /// <summary>
   /// Dialog that hosts the <see cref="SettingsView"/>; its dialog result tells the opener whether
   /// the edits are kept (true) or reverted (false or none). Save and close keeps them through the
   /// fresh snapshot that ProgramSettingsViewModel takes before closing.
   /// </summary>
   public partial class SettingsWindow : Window
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="SettingsWindow"/> class.
      /// </summary>
      public SettingsWindow()
      {
         InitializeComponent();
      }
   }
}
