/*
 * Holds one candidate name, its accuracy score and a flag for whether it has been tried. It raises
 * PropertyChanged on every set, even when the value is unchanged, so bound views refresh. ToString
 * returns the name, so a list of these displays the names directly.
 */
using System.ComponentModel;

namespace MovieMan.Model.Updater
{
    public class NameSuggestion : INotifyPropertyChanged
    {
        private string suggestion;
        private double accuracy;
        private bool tried;
        public NameSuggestion(string suggestion, double accuracy)
        {
            Suggestion = suggestion;
            Accuracy = accuracy;
            // Raises PropertyChanged here as well, but no handler can be attached yet during
            // construction.
            Tried = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public double Accuracy
        {
            get { return accuracy; }
            set { accuracy = value; OnPropertyChanged(nameof(Accuracy)); }
        }

        public string Suggestion
        {
            get { return suggestion; }
            set { suggestion = value; OnPropertyChanged(nameof(Suggestion)); }
        }

        public bool Tried
        {
            get { return tried; }
            set { tried = value; OnPropertyChanged(nameof(Tried)); }
        }

        public override string ToString()
        {
            return Suggestion;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
