/*
 * Holds one named score; each set of Value raises PropertyChanged, even when the number is
 * unchanged, and Subrating passes that on as a change of its own Value.
 */
using System.ComponentModel;

namespace MovieMan.Model.Rating
{
   /// <summary>
   /// One aspect of a subrating that the user scores from 0 to 10.
   /// </summary>
   public class RatingItem : INotifyPropertyChanged
   {
      private double value;

      public RatingItem(string name)
      {
         Name = name;
         // The field is written directly so that construction raises no PropertyChanged; 5 is the
         // middle of the 0 to 10 scale.
         value = 5;
      }

      public event PropertyChangedEventHandler PropertyChanged;

      public string Name { get; private set; }

      public string HelpText { get; set; }

      public double Value
      {
         get { return value; }
         set
         {
            this.value = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
         }
      }
   }
}
