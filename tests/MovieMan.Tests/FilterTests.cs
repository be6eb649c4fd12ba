/*
 * Checks smart-playlist filters by running three fixed media files through FilterContainer.IsMatch
 * and comparing the film names that pass. The first test builds up AND, inversion, OR and nested
 * containers step by step. The second walks the Genres list with All and with Any. The third
 * round-trips a filter through XmlSerializer and checks that its typed values and IsValid come
 * back.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MovieMan.Model;
using MovieMan.Model.Playlists.SmartPlaylist;
using Xunit;

namespace MovieMan.Tests
{
    /// <summary>J20/J21: smart playlist filters, evaluated through ComparsionHelper.</summary>
    public class FilterTests
    {
        /// <summary>
        /// The three files differ in type, name and genres, so each criterion splits them in a
        /// different way. Heat has an empty genre array, which the All/Any test depends on.
        /// </summary>
        private static readonly MediaFile Alien = new MediaFile("/m/alien.mkv") { Type = MovieType.Cinema, FilmName = "Alien", Genres = new[] { "Horror", "SciFi" } };
        private static readonly MediaFile Nation = new MediaFile("/m/nation.mkv") { Type = MovieType.Series, FilmName = "Alien Nation", Genres = new[] { "SciFi" } };
        private static readonly MediaFile Heat = new MediaFile("/m/heat.mkv") { Type = MovieType.Cinema, FilmName = "Heat", Genres = new string[0] };

        private static string[] Matching(FilterContainer filter)
        {
            // Keeps the Alien, Nation, Heat order, so expected arrays list names in that order.
            return new[] { Alien, Nation, Heat }.Where(filter.IsMatch).Select(x => x.FilmName).ToArray();
        }

        [Fact]
        public void AndOrAndInversionCombineCriteriaAndNestedContainers()
        {
            // Filters.Movies comes with one criterion of its own, so the added name criterion
            // lands at index 1. Only Cinema files pass, and "ALIEN" in upper case still matches
            // the film name.
            var filter = Filters.Movies;
            filter.Criteria.Add(new SingleCriterionFilter("FilmName", ComparsionMethod.Contains, "ALIEN"));
            Assert.Equal(new[] { "Alien" }, Matching(filter));

            // Inverting only the name criterion keeps the type criterion, so the Cinema file
            // without "alien" in its name remains: Heat.
            filter.Criteria[1].IsInverted = true;
            Assert.Equal(new[] { "Heat" }, Matching(filter));

            // Passing false builds an OR container. Heat passes by its name start (the lower-case
            // "heat" still matches), Nation passes by its Series type, and Alien passes by
            // neither.
            var either = new FilterContainer(false);
            either.Criteria.Add(new SingleCriterionFilter("FilmName", ComparsionMethod.StartsWith, "heat"));
            either.Criteria.Add(new SingleCriterionFilter("Type", ComparsionMethod.Equals, MovieType.Series));
            var root = new FilterContainer(true);
            // The root is AND. An empty criterion and an empty nested container let every file
            // through here, so the result is what the OR container alone gives.
            root.Criteria.Add(new SingleCriterionFilter());
            root.Containers.Add(either);
            root.Containers.Add(new FilterContainer(true));
            Assert.Equal(new[] { "Alien Nation", "Heat" }, Matching(root));
            Assert.Equal(3, Matching(Filters.Empty).Length);
        }

        [Fact]
        public void AllAndAnyWalkAnIndexedList()
        {
            // With All as the first list method, every genre must be "scifi". Alien fails on
            // Horror, Nation passes, and Heat passes because its list is empty.
            var all = new SingleCriterionFilter("Genres", ComparsionMethod.StringIs, "scifi") { ComparsionList = { [0] = ComparsionMethod.All } };
            Assert.Equal(new[] { false, true, true }, new[] { Alien, Nation, Heat }.Select(all.IsMatch));
            // Without that override the list is walked with Any, so at least one genre must match,
            // and Heat's empty list fails.
            var any = new SingleCriterionFilter("Genres", ComparsionMethod.StringIs, "scifi");
            Assert.Equal(new[] { true, true, false }, new[] { Alien, Nation, Heat }.Select(any.IsMatch));
        }

        [Fact]
        public void FilterSurvivesXmlWithItsTypedValuesAndValidity()
        {
            var filter = new FilterContainer(false);
            // The values are a TimeSpan, an enum and an int, so the round trip shows that each
            // comes back as its own type rather than as text.
            filter.Criteria.Add(new SingleCriterionFilter("Duration", ComparsionMethod.LongerThan, TimeSpan.FromMinutes(90)) { IsInverted = true });
            filter.Criteria.Add(new SingleCriterionFilter("Type", ComparsionMethod.Equals, MovieType.Clip));
            filter.Containers.Add(new FilterContainer(true));
            filter.Containers[0].Criteria.Add(new SingleCriterionFilter("Width", ComparsionMethod.BiggerThan, 1280));

            var serializer = new XmlSerializer(typeof(FilterContainer));
            var writer = new StringWriter();
            serializer.Serialize(writer, filter);
            var loaded = (FilterContainer)serializer.Deserialize(new StringReader(writer.ToString()));

            Assert.False(loaded.IsLogicalAnd);
            Assert.Equal(TimeSpan.FromMinutes(90), loaded.Criteria[0].Value);
            Assert.True(loaded.Criteria[0].IsInverted);
            Assert.Equal(MovieType.Clip, loaded.Criteria[1].Value);
            Assert.Equal(1280, loaded.Containers[0].Criteria[0].Value);
            Assert.True(loaded.IsValid);

            // Storing the string "1280" where the BiggerThan criterion on Width held an int makes
            // the loaded filter invalid.
            loaded.Containers[0].Criteria[0].Value = "1280";
            Assert.False(loaded.IsValid);
        }
    }
}
