/*
 * Helps the user build a movie score from three weighted subratings (Story 45, Actors 30, Effects
 * 25), each made of several rating items. The same handler is subscribed to each subrating's
 * ValueChanged, so any change recomputes the weighted mean into CalculatedScore and copies it into
 * FinalScore. The bonus commands then shift only FinalScore, in half-point steps. Whether help
 * texts are shown is stored, inverted, in program settings and pushed into each subrating.
 */
using FenraNix.Mvvm;
using System;
using MovieMan.Model.Rating;
using MovieMan.Settings;

namespace MovieMan.ViewModel
{
    public class RatingAssistantViewModel : ViewModelBase
    {
        /// <summary>
        /// Kept in a field so that one delegate instance serves all three subscriptions. It is
        /// assigned in the constructor before InitSubratings runs; in the other order, the
        /// subscriptions would add a null delegate and scores would never update.
        /// </summary>
        private readonly EventHandler handler;

        private double calculatedScore;
        private double finalScore;

        public RatingAssistantViewModel()
        {
            handler = (s, a) => RecalculateScore();
            InitSubratings();
            // Both scores start from the items' initial values (5 each), so OK without any change
            // writes that score rather than 0.
            RecalculateScore();
        }

        public Subrating Story { get; set; }
        public Subrating Actors { get; set; }
        public Subrating Effects { get; set; }

        public double CalculatedScore
        {
            get { return calculatedScore; }
            set
            {
                calculatedScore = value;
                OnPropertyChanged("CalculatedScore");
            }
        }
        /// <summary>
        /// Starts equal to CalculatedScore and then moves by the bonus commands. The shown code
        /// applies no lower or upper limit.
        /// </summary>
        public double FinalScore
        {
            get { return finalScore; }
            set
            {
                finalScore = value;
                OnPropertyChanged("FinalScore");
            }
        }

        public string ItemName { get; set; }

        /// <summary>
        /// The value lives in ProgramSettings rather than in this object, so it carries over to
        /// later instances. The setter also sets each subrating so their help texts follow at once.
        /// </summary>
        public bool HelpTextVisible
        {
            get { return !ProgramSettings.Current.HideRatingHelpTexts; }
            set
            {
                ProgramSettings.Current.HideRatingHelpTexts = !value;
                Story.HelpTextVisible = value;
                Actors.HelpTextVisible = value;
                Effects.HelpTextVisible = value;
                OnPropertyChanged("HelpTextVisible");
            }
        }

        public InjectionCommand PositiveBonusCommand { get; private set; }
        public InjectionCommand NegativeBonusCommand { get; private set; }

        /// <summary>
        /// Each command press moves FinalScore by 0.5. For example, a calculated 6.4 followed by
        /// two positive presses gives 7.4. The bonus is lost on the next subrating change, because
        /// RecalculateScore overwrites FinalScore.
        /// </summary>
        public override void InitShell()
        {
            PositiveBonusCommand = new InjectionCommand(x => FinalScore += 0.5);
            NegativeBonusCommand = new InjectionCommand(x => FinalScore -= 0.5);
        }

        /// <summary>
        /// The three weights add up to 100, so the weighted mean stays on the same scale as the
        /// subrating values.
        /// </summary>
        private void InitSubratings()
        {
            Story = new Subrating
            {
                Name = "Story",
                Weight = 45,
                LongHelpText = "How did you like the story of the movie? Was it thrilling, were there turns, did the plot progress logically etc.",
                ShortHelpText = "How did you like the story of the movie?"
            };
            Actors = new Subrating
            {
                Name = "Actors",
                Weight = 30,
                LongHelpText = "How did you like the actors of the movie? Did they play their role in an authentic way? Were the characters set up realistically?",
                ShortHelpText = "How did the actors perform in the movie?"
            };
            Effects = new Subrating
            {
                Name = "Effects",
                Weight = 25,
                LongHelpText = "How did you like the effects of the movie? Were they used appropiate, were they of a poor quality, etc.?",
                ShortHelpText = "How did you like the movie's effects?"
            };

            Story.Add(new RatingItem("Outline") { HelpText = "How was the plot composed? Did it progress logically or did things magically match up to fit the plot?" });
            Story.Add(new RatingItem("Tension") { HelpText = "Was the movie exciting with unexpected twists or were the actions of the characters easily predictable?" });
            Story.Add(new RatingItem("Atmosphere") { HelpText = "Did the atmosphere of the movie fit the plot? Did music and motion pictures fit in?" });

            Actors.Add(new RatingItem("Authenticity") { HelpText = "Did the actors play their role in an authentic and realistic way? Could they keep up with the role constellation?" });
            Actors.Add(new RatingItem("Person lineup") { HelpText = "Did the roles overstrain the actors? Did the actor fit into the role?" });

            Effects.Add(new RatingItem("Quality") { HelpText = "Were the visual effects good or bad? Was the soundtrack poor or well made?" });
            Effects.Add(new RatingItem("Reasoned") { HelpText = "Were the effects used to stress special moments or did the movie burst of bangs and glitter?" });

            // These subscriptions are what connect each subrating's changes to RecalculateScore.
            Story.ValueChanged += handler;
            Actors.ValueChanged += handler;
            Effects.ValueChanged += handler;

            // The subratings start with the setting stored in ProgramSettings.
            Story.HelpTextVisible = HelpTextVisible;
            Actors.HelpTextVisible = HelpTextVisible;
            Effects.HelpTextVisible = HelpTextVisible;
        }

        /// <summary>
        /// Computes a weighted mean. For example, Story 8, Actors 6 and Effects 4 give (45·8 + 30·6
        /// + 25·4) / 100 = 640 / 100 = 6.4.
        /// </summary>
        private void RecalculateScore()
        {
            // totalWeight is declared double so that the division below is done in floating point.
            double totalWeight = Story.Weight + Actors.Weight + Effects.Weight;
            CalculatedScore = (Story.Weight * Story.Value + Actors.Weight * Actors.Value + Effects.Weight * Effects.Value) / totalWeight;
            FinalScore = CalculatedScore;
        }
    }
}
