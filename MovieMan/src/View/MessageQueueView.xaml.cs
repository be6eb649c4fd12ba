using FenraNix.Mvvm;
using System.Windows.Controls;

namespace MovieMan.View
{
   /// <summary>
   /// Shows the current message of the queue with its follow, next and remove commands.
   /// </summary>
   public partial class MessageQueueView : UserControl, IView
   {
      public MessageQueueView()
      {
         InitializeComponent();
      }
   }
}
