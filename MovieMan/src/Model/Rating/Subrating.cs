using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace MovieMan.Model.Rating
{
   /// <summary>
   /// A weighted part of a rating: the mean of its items' values. ValueChanged fires whenever an
   /// item's value changes.
   /// </summary>
   public class Subrating : INotifyPropertyChanged
   {
      private bool helpTextVisible;

      public Subrating()
      {
         Items = new ObservableCollection<RatingItem>();
      }

      public event PropertyChangedEventHandler PropertyChanged;

      public event EventHandler ValueChanged;

      public string Name { get; set; }

      public string LongHelpText { get; set; }

      public string ShortHelpText { get; set; }

      public double Weight { get; set; }

      public bool HelpTextVisible
      {
         get { return helpTextVisible; }
         set
         {
            helpTextVisible = value;
            OnPropertyChanged("HelpTextVisible");
         }
      }

      public ObservableCollection<RatingItem> Items { get; private set; }

      /// <summary>
      /// The mean of the items' values; 0 without items.
      /// </summary>
      public double Value
      {
         get { return Items.Count == 0 ? 0 : Items.Average(x => x.Value); }
      }

      public void Add(RatingItem item)
      {
         Items.Add(item);
         item.PropertyChanged += (s, a) =>
         {
            OnPropertyChanged("Value");
            ValueChanged?.Invoke(this, EventArgs.Empty);
         };
      }

      private void OnPropertyChanged(string propertyName)
      {
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }
   }
}
