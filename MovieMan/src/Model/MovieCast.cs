using FenraNix.Mvvm;
using System;
using System.Collections.Generic;
using MovieMan.Extensions;
using MovieMan.Model.Updater;

namespace MovieMan.Model
{
    /// <summary>
    ///     Information describing the cast and crew of a particular movie.
    /// </summary>
    public class MovieCast : IDeepClonable<MovieCast>
    {
        /// <summary>
        ///     The kind of crew to get.
        /// </summary>
        [Flags]
        public enum PersonKinds
        {
            /// <summary>
            ///     Get an actor.
            /// </summary>
            Actor = 1 << 0,

            /// <summary>
            ///     Get a director.
            /// </summary>
            Director = 1 << 1,

            /// <summary>
            ///     Get a producer.
            /// </summary>
            Producer = 1 << 2,

            /// <summary>
            ///     Get a writer.
            /// </summary>
            Writer = 1 << 3,

            /// <summary>
            ///     Get the sound producer.
            /// </summary>
            Sound = 1 << 4,

            /// <summary>
            ///     Get the camera producer.
            /// </summary>
            Camera = 1 << 5,

            /// <summary>
            ///     Get an editor.
            /// </summary>
            Editor = 1 << 6,

            /// <summary>
            ///     Get a guest star.
            /// </summary>
            GuestStar = 1 << 7,

            /// <summary>
            ///     Get all main actors.
            /// </summary>
            Seen = Actor | GuestStar,

            /// <summary>
            ///     Get all non-actors.
            /// </summary>
            Unseen = Director | Producer | Writer | Sound | Camera | Editor,

            /// <summary>
            ///     Get all heads, i.e. Directors and Producers.
            /// </summary>
            Head = Director | Producer,

            /// <summary>
            ///     Get all technical crew, i.e. Sound and Camera.
            /// </summary>
            Creating = Sound | Camera
        }

        /// <summary>
        ///     Gets or sets the actors of the movie.
        /// </summary>
        /// <value>A list of actor names.</value>
        [MediaData(typeof (string))]
        public List<string> Actors { get; set; }

        /// <summary>
        ///     Gets or sets the directors of the movie.
        /// </summary>
        /// <value>A list of driector names.</value>
        [MediaData(typeof (string))]
        public List<string> Directors { get; set; }

        /// <summary>
        ///     Gets or sets the producers of the movie.
        /// </summary>
        /// <value>A list of all people producing this movie.</value>
        [MediaData(typeof (string))]
        public List<string> Producers { get; set; }

        /// <summary>
        ///     Gets or sets the franchise writers of the movie.
        /// </summary>
        /// <value>A list of all franchise writers.</value>
        [MediaData(typeof (string))]
        public List<string> Writers { get; set; }

        /// <summary>
        ///     Gets or sets the sound producers of the movie.
        /// </summary>
        /// <value>The sound producers.</value>
        [MediaData(typeof (string))]
        public List<string> Sound { get; set; }

        /// <summary>
        ///     Gets or sets the sound camera of the movie.
        /// </summary>
        /// <value>A list of all camera producers.</value>
        [MediaData(typeof (string))]
        public List<string> Camera { get; set; }

        /// <summary>
        ///     Gets or sets the editors of the movie.
        /// </summary>
        /// <value>A list of all editors.</value>
        [MediaData(typeof (string))]
        public List<string> Editing { get; set; }

        /// <summary>
        ///     Gets or sets the guest stars of the movie.
        /// </summary>
        /// <value>A list of all guest stars.</value>
        [MediaData(typeof (string))]
        public List<string> Guests { get; set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="MovieCast" /> class.
        /// </summary>
        public MovieCast()
        {
            // Every list starts empty rather than null, so the queries and DeepClone can read them
            // without null checks. A setter can still replace a list with null, and then these
            // calls fail.
            Actors = new List<string>();
            Camera = new List<string>();
            Directors = new List<string>();
            Editing = new List<string>();
            Guests = new List<string>();
            Producers = new List<string>();
            Sound = new List<string>();
            Writers = new List<string>();
        }

        /// <summary>
        ///     Determines whether this instance has a specific person of the given <paramref name="personKind" />.
        /// </summary>
        /// <param name="personKind">The person kind to check for.</param>
        /// <returns><c>true</c> if this instance has a certain person kind; otherwise, <c>false</c>.</returns>
        public bool HasPerson(PersonKinds personKind)
        {
            // This throws for the same inputs as GetCrewMembersFromKind, so combined kinds like
            // Seen or Head cannot be checked here in one call. It builds a full copy of the list
            // only to read its count.
            return GetCrewMembersFromKind(personKind).Count > 0;
        }

        /// <summary>
        ///     Gets every single crew member, regardless of their function.
        /// </summary>
        /// <returns>A list of crew names.</returns>
        public List<string> GetAllCrewMembers()
        {
            // Names are copied in a fixed order: actors, directors, producers, writers, sound,
            // camera, editing, guests. Duplicates are kept, so a person listed under two roles
            // appears twice.
            List<string> result = new List<string>(Actors);
            result.AddRange(Directors);
            result.AddRange(Producers);
            result.AddRange(Writers);
            result.AddRange(Sound);
            result.AddRange(Camera);
            result.AddRange(Editing);
            result.AddRange(Guests);
            return result;
        }

        /// <summary>
        ///     Gets all those crew members whose function is <paramref name="personKind" />.
        /// </summary>
        /// <param name="personKind">The kind of crew members to get.</param>
        /// <returns>A list of crew names.</returns>
        public List<string> GetCrewMembersFromKind(PersonKinds personKind)
        {
            // The result is always a new list, so callers can change it without touching the
            // stored lists. The names inside it are the same string instances.
            List<string> result = new List<string>();
            // Only the eight single-bit kinds have a case. A combined value such as Seen, Unseen,
            // Head or Creating, or zero, falls through to the default and throws, so callers must
            // query each bit separately.
            switch (personKind)
            {
                case PersonKinds.Actor:
                    result.AddRange(Actors);
                    break;

                case PersonKinds.Director:
                    result.AddRange(Directors);
                    break;

                case PersonKinds.Producer:
                    result.AddRange(Producers);
                    break;

                case PersonKinds.Writer:
                    result.AddRange(Writers);
                    break;

                case PersonKinds.Sound:
                    result.AddRange(Sound);
                    break;

                case PersonKinds.Camera:
                    result.AddRange(Camera);
                    break;

                case PersonKinds.Editor:
                    result.AddRange(Editing);
                    break;

                case PersonKinds.GuestStar:
                    result.AddRange(Guests);
                    break;

                // A combined flag value has bits outside any single case. For example, Head is
                // Director | Producer = 2 | 4 = 6, and no case matches 6.
                default:
                    throw new ArgumentOutOfRangeException("personKind");
            }
            return result;
        }

        /// <summary>
        ///     Creates a deep clone of this instance.
        /// </summary>
        /// <returns>A deep clone of this instance.</returns>
        public MovieCast DeepClone()
        {
            // Each list is cloned separately, so changing a list on the clone leaves this instance
            // untouched.
            return new MovieCast
                            {
                                Actors = Actors.DeepClone(),
                                Camera = Camera.DeepClone(),
                                Directors = Directors.DeepClone(),
                                Editing = Editing.DeepClone(),
                                Guests = Guests.DeepClone(),
                                Producers = Producers.DeepClone(),
                                Sound = Sound.DeepClone(),
                                Writers = Writers.DeepClone()
                            };
        }
    }
}
