using System.ComponentModel;
using System.Windows;

namespace MovieMan.View.Settings
{
   /// <summary>
   /// Dialog that hosts the <see cref="SettingsView"/>; its dialog result tells the opener whether
   /// the edits are kept (true) or reverted (false or none).
   /// </summary>
   public partial class SettingsWindow : Window
   {
      /// <summary>
      /// Set when the save-and-close button was clicked, so closing returns true.
      /// </summary>
      private bool isClosingAfterSave;

      /// <summary>
      /// Initializes a new instance of the <see cref="SettingsWindow"/> class.
      /// </summary>
      public SettingsWindow()
      {
         InitializeComponent();

         // The button's Click is raised before its command runs, so the flag is set when the
         // command closes the window.
         this.SettingsView.SaveAndExitButton.Click += (sender, args) => this.isClosingAfterSave = true;
      }

      /// <summary>
      /// The save-and-close command closes the window through the Controller, which sets no
      /// dialog result; without one the opener would revert the settings just saved.
      /// </summary>
      protected override void OnClosing(CancelEventArgs e)
      {
         base.OnClosing(e);

         if (!e.Cancel && this.isClosingAfterSave)
         {
            this.DialogResult = true;
         }
      }
   }
}
