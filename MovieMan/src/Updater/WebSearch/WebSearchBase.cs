using System;
using System.ComponentModel;
using MovieMan.Model;

namespace MovieMan.Updater.WebSearch
{
    /// <summary>
    /// Abstract base class for web search on movies/ tv show
    /// </summary>
    public abstract class WebSearchBase : INotifyPropertyChanged
    {
        #region members

        private SearchStep currentStep;
        private string customStatusString;
        
        private bool isResultFirstComboInformative;
        private bool isKeywordTextboxInformative;
        private bool isResultSecondComboInformative;
        private bool isResultThirdComboInformative;

        #endregion

        #region public methods

        /// <summary>
        /// Construct the web searcher
        /// </summary>
        protected WebSearchBase()
        {
            // Setting the state through the property also runs SetInformativeUiElements. That
            // abstract call runs before any derived constructor body, so overrides must not rely
            // on derived fields being set yet.
            CurrentStep = SearchStep.Initialized;
            IsEditMode = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the current step
        /// </summary>
        public SearchStep CurrentStep
        {
            get
            {
                return currentStep;
            }
            set
            {
                currentStep = value;
                // The UI flags are refreshed before the change notifications, so listeners see
                // flags that already match the new step.
                SetInformativeUiElements();
                OnPropertyChanged("CurrentStep");
                // StatusString is derived from CurrentStep, so it is notified as well.
                OnPropertyChanged("StatusString");
            }
        }

        public abstract void SetInformativeUiElements();
        
        /// <summary>
        /// Gets the entry as string
        /// </summary>
        public string ItemDisplayString
        {
            get
            {
                // Fails with a null reference if OriginalEntry has not been set.
                return string.Format("{0} in {1}", OriginalEntry.FileName, OriginalEntry.FileFolderPath);
            }
        }

        /// <summary>
        /// Gets or sets the status for displaying
        /// </summary>
        public string StatusString
        {
            get
            {
                // A custom status, once set, overrides the step text until it is cleared to null
                // or empty.
                if (string.IsNullOrEmpty(customStatusString))
                {
                    switch (CurrentStep)
                    {
                        case SearchStep.Initialized:
                            return "Initialisiert.";
                        case SearchStep.Analyze:
                            return "Analyse...";
                        case SearchStep.GenerateKeyWord:
                            return "Generiere Suchbegriffe.";
                        case SearchStep.EnterKeyWord:
                            return "Geben sie einen Suchbegriff ein.";
                        case SearchStep.FirstSearch:
                            return "Suche...";
                        case SearchStep.ResultChoose:
                            return "Wählen sie einen Film.";
                        case SearchStep.InformationDownload:
                            return "Lade Informationen herunter.";
                        case SearchStep.Completed:
                            return "Abgeschlossen";
                        default:
                            // SearchStep.Error and any other value without a case fall through to
                            // this text.
                            return "Error in the SearchStep Enum.";
                    }
                }
                else
                {
                    return customStatusString;
                }
            }
            set
            {
                customStatusString = value;
                OnPropertyChanged("StatusString");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current step is workable in the auto work process
        /// </summary>
        public bool IsWorkable
        {
            get
            {
                // True for Initialized, Analyze, GenerateKeyWord, FirstSearch and
                // InformationDownload, which are the steps the worker handles without user input.
                // EnterKeyWord, ResultChoose, Completed and Error wait for the user or are final.
                return !((CurrentStep != SearchStep.GenerateKeyWord)
                         && (CurrentStep != SearchStep.Analyze)
                         && (CurrentStep != SearchStep.FirstSearch)
                         && (CurrentStep != SearchStep.Initialized)) ||
                         CurrentStep == SearchStep.InformationDownload;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the textbo shall be visible
        /// </summary>
        public bool IsKeywordTextboxInformative
        {
            get
            {
                return isKeywordTextboxInformative;
            }
            set
            {
                isKeywordTextboxInformative = value;
                OnPropertyChanged("IsKeywordTextboxInformative");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the first combobox shall be visible
        /// </summary>
        public bool IsResultFirstComboInformative
        {
            get
            {
                return isResultFirstComboInformative;
            }
            set
            {
                isResultFirstComboInformative = value;
                OnPropertyChanged("IsResultFirstComboInformative");
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the second combobox shall be visible
        /// </summary>
        public bool IsResultSecondComboInformative
        {
            get
            {
                return isResultSecondComboInformative;
            }
            set
            {
                isResultSecondComboInformative = value;
                OnPropertyChanged("IsResultSecondComboInformative");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the third combobox shall be visible
        /// </summary>
        public bool IsResultThirdComboInformative
        {
            get
            {
                return isResultThirdComboInformative;
            }
            set
            {
                isResultThirdComboInformative = value;
                OnPropertyChanged("IsResultThirdComboInformative");
            }
        }

        /// <summary>
        /// Gets or sets the new entry
        /// </summary>
        public SearchResult NewEntry { get; set; }

        /// <summary>
        /// Gets the original entry
        /// </summary>
        public MediaFile OriginalEntry { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is an editing process
        /// </summary>
        public bool IsEditMode { get; set; }

        /// <summary>
        /// Set the next step
        /// </summary>
        public void SetNextStep(bool lastStepWasSuccesfull)
        {
            // This advances the state machine. Failure routes to Error from Analyze or the
            // information download, or to EnterKeyWord from keyword generation or search.
            // EnterKeyWord and ResultChoose stay put on failure. Completed, Error and unlisted
            // steps do not move.
            switch (CurrentStep)
            {
                case SearchStep.Initialized:
                    CurrentStep = SearchStep.Analyze;
                    break;
                case SearchStep.Analyze:
                    CurrentStep = lastStepWasSuccesfull ? SearchStep.GenerateKeyWord : SearchStep.Error;
                    break;
                case SearchStep.GenerateKeyWord:
                    CurrentStep = lastStepWasSuccesfull ? SearchStep.FirstSearch : SearchStep.EnterKeyWord;
                    break;
                case SearchStep.EnterKeyWord:
                    if (lastStepWasSuccesfull)
                    {
                        CurrentStep = SearchStep.FirstSearch;
                    }
                    break;
                case SearchStep.FirstSearch:
                    if (lastStepWasSuccesfull)
                    {
                        // A single suggestion is taken automatically and skips the choice. Zero or
                        // several suggestions both go to ResultChoose, so an empty result set
                        // still asks the user to pick.
                        if (NewEntry.Suggestions.Count == 1)
                        {
                            NewEntry.SearchTmdId = NewEntry.Suggestions[0].Id;
                            CurrentStep = SearchStep.InformationDownload;
                        }
                        else
                        {
                            CurrentStep = SearchStep.ResultChoose;
                        }
                    }
                    else
                    {
                        CurrentStep = SearchStep.EnterKeyWord;
                    }
                    break;
                case SearchStep.ResultChoose:
                    if (lastStepWasSuccesfull)
                    {
                        CurrentStep = SearchStep.InformationDownload;
                    }
                    break;
                case SearchStep.InformationDownload:
                    CurrentStep = lastStepWasSuccesfull ? SearchStep.Completed : SearchStep.Error;
                    break;
            }
        }

        /// <summary>
        /// Set the first search step
        /// </summary>
        public abstract void SetFirstSearchStep();

        /// <summary>
        /// Execute the safe next step
        /// </summary>
        /// <returns>true, if the step is sucessfull</returns>
        public abstract bool PerformStep();

        /// <summary>
        /// Invokes when a property change
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is null when nobody has subscribed, so raising it is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
