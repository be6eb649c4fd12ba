using System;

namespace MovieMan.ViewModel
{
   /// <summary>
   /// A notice in the message queue, optionally with an action that runs when the user follows it.
   /// </summary>
   public class Message
   {
      private readonly Action action;

      public Message(string text)
         : this(text, null)
      {
      }

      public Message(string text, Action action)
      {
         Text = text;
         this.action = action;
         Id = Guid.NewGuid();
      }

      public string Text { get; private set; }

      /// <summary>
      /// Identifies the notice for MessageQueueViewModel.RemoveByGuid.
      /// </summary>
      public Guid Id { get; set; }

      /// <summary>
      /// How long the notice stays; null or zero keeps it until it is removed.
      /// </summary>
      public TimeSpan? AutoDeleteTime { get; set; }

      public bool CanExecute
      {
         get { return action != null; }
      }

      public void Execute()
      {
         action?.Invoke();
      }

      public override string ToString()
      {
         return Text;
      }
   }
}
