/*
 * Tests the duel scheduling and scoring held in SortCore.singleton. Each test first loads an empty
 * folder, then registers new ImageSort objects one by one as the loader would. PlayAll drives the
 * duel loop: each BeginLoadDuel raises either a duel, which the given action settles with
 * EndLoadDuel or EndLoadDuelNull, or the event saying no duel is left. The tests then check which
 * pairs were played, the progress sent with each duel, and the scores and ratings after wins,
 * draws, blaming and restoring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Iris.Engine;
using ModEngine;
using Xunit;

namespace Iris.Tests
{
    [Collection("SortCore")]
    public class SortTests
    {
        /// <summary>
        /// Starts afresh with an empty folder, then hands the module new pictures as ImageLoader does.
        /// </summary>
        static ImageSort[] Load(int count)
        {
            ModulesFixture.LoadFolder(ModulesFixture.NewFolder());
            ImageSort[] images = new ImageSort[count];
            for (int i = 0; i < count; i++)
            {
                images[i] = new ImageSort();
                SortCore.singleton.LoadDataSource(images[i]);
            }
            return images;
        }

        /// <summary>
        /// Asks for duels until none is left, playing each through play; returns the duels with
        /// their progress.
        /// </summary>
        static List<Tuple<ImageSort, ImageSort, int>> PlayAll(Action<ImageSort, ImageSort> play)
        {
            List<Tuple<ImageSort, ImageSort, int>> duels = new List<Tuple<ImageSort, ImageSort, int>>();
            bool over = false;
            SortCore.DuelProgressionHandler onDuel = (a, b, progression) => duels.Add(Tuple.Create(a, b, progression));
            Core.NoArgsHandler onOver = () => over = true;
            SortCore.singleton.LoadDuelEvent += onDuel;
            SortCore.singleton.LoadDuelPlusDeDuelEvent += onOver;
            try
            {
                // The counter caps the loop at 100 rounds, so a schedule that never ends fails the
                // test instead of hanging.
                for (int played = 0; !over; played++)
                {
                    Assert.True(played < 100);
                    // The duel or the end must be raised within this call, since over and the last
                    // duel are read right after it.
                    SortCore.singleton.BeginLoadDuel();
                    if (!over)
                    {
                        play(duels.Last().Item1, duels.Last().Item2);
                    }
                }
            }
            finally
            {
                SortCore.singleton.LoadDuelEvent -= onDuel;
                SortCore.singleton.LoadDuelPlusDeDuelEvent -= onOver;
            }
            return duels;
        }

        static string[] Pairs(ImageSort[] images, IEnumerable<Tuple<ImageSort, ImageSort, int>> duels)
        {
            // Maps each duel to its two image indexes in ascending order, so images 2 and 0 give
            // "0-2". The whole list is then sorted, so neither side order nor play order matters.
            return duels.Select(d => string.Join("-", new[] { Array.IndexOf(images, d.Item1), Array.IndexOf(images, d.Item2) }.OrderBy(i => i))).OrderBy(p => p).ToArray();
        }

        [Fact]
        public void EveryPairIsPlayedOnceAndScoredTwoAWinOneADraw()
        {
            ImageSort[] images = Load(3);
            ImageSort a = images[0];

            // Image a wins every duel it is in, and the one pair without a is played as a draw.
            List<Tuple<ImageSort, ImageSort, int>> duels = PlayAll((x, y) =>
            {
                if (x == a || y == a)
                    SortCore.singleton.EndLoadDuel(a, x == a ? y : x);
                else
                    SortCore.singleton.EndLoadDuelNull(x, y);
            });

            Assert.Equal(new[] { "0-1", "0-2", "1-2" }, Pairs(images, duels));
            // Progress is sent with each of the three duels and rises 25, 50, 75. The end comes
            // through its own event.
            Assert.Equal(new[] { 25, 50, 75 }, duels.Select(d => d.Item3));
            // a wins two duels at 2 points each for 4.0, and the other two draw once for 1.0 each.
            // These scores map to ratings 99, 24 and 24.
            Assert.Equal(new[] { 4.0, 1.0, 1.0 }, images.Select(i => i.Score));
            Assert.Equal(new uint[] { 99, 24, 24 }, images.Select(i => i.Rating));
        }

        [Fact]
        public void WithNoPictureTheDuelSaysSo()
        {
            Load(0);
            int aucuneImage = 0, plusDeDuel = 0;
            Core.NoArgsHandler onAucuneImage = () => aucuneImage++;
            Core.NoArgsHandler onPlusDeDuel = () => plusDeDuel++;
            SortCore.singleton.LoadDuelAucuneImageEvent += onAucuneImage;
            SortCore.singleton.LoadDuelPlusDeDuelEvent += onPlusDeDuel;
            SortCore.singleton.BeginLoadDuel();
            SortCore.singleton.LoadDuelAucuneImageEvent -= onAucuneImage;
            SortCore.singleton.LoadDuelPlusDeDuelEvent -= onPlusDeDuel;
            Assert.Equal(1, aucuneImage);
            // With no picture only the no-image event fires, not the no-duel one.
            Assert.Equal(0, plusDeDuel);
        }

        [Fact]
        public void BlameTakesAPictureOutOfPlayAndRestoreBringsBackOnlyItsUnplayedDuels()
        {
            ImageSort[] images = Load(3);
            ImageSort a = images[0], b = images[1];
            // b beats a before any other duel, which gives b 2 points and the top rating 99.
            SortCore.singleton.EndLoadDuel(b, a);
            Assert.Equal(99u, b.Rating);

            // Blaming a zeroes its own score and rating and also removes the points b won against
            // it, leaving b at 0. Only pair 1-2 is then left to play.
            SortCore.singleton.BlameImage(a);
            Assert.True(a.IsBlamed);
            Assert.Equal(0.0, a.Score);
            Assert.Equal(0u, a.Rating);
            Assert.Equal(0.0, b.Score);
            Assert.Equal(new[] { "1-2" }, Pairs(images, PlayAll((x, y) => SortCore.singleton.EndLoadDuelNull(x, y))));

            // Restoring a gives b back its win over a (2) on top of its draw with c (1), for 3.0
            // and rating 74. Only a's unplayed duel with c returns, since a-b was already played.
            SortCore.singleton.ActivateImage(a);
            Assert.False(a.IsBlamed);
            Assert.Equal(3.0, b.Score);
            Assert.Equal(74u, b.Rating);
            Assert.Equal(new[] { "0-2" }, Pairs(images, PlayAll((x, y) => SortCore.singleton.EndLoadDuelNull(x, y))));

            // Blaming b zeroes its own score and rating just as blaming a did.
            SortCore.singleton.BlameImage(b);
            Assert.Equal(0.0, b.Score);
            Assert.Equal(0u, b.Rating);
        }

        [Fact]
        public void AnExceptionInAHandlerIsRaisedWithItsLabelAndTheCallerGoesOn()
        {
            ImageSort[] images = Load(2);
            List<string> labels = new List<string>();
            Core.ExceptionArgHandler onException = (e, label) => labels.Add(label);
            SortCore.ListOfImageSortArgHandler failing = (list) => { throw new InvalidOperationException(); };
            SortCore.singleton.RaiseExceptionEvent += onException;
            SortCore.singleton.ImagesUpdatedEvent += failing;
            try
            {
                // The win is still scored (2.0) even though an ImagesUpdated handler throws. The
                // exception goes to RaiseExceptionEvent with the label "ImagesUpdated" instead of
                // reaching this caller.
                SortCore.singleton.EndLoadDuel(images[0], images[1]);
            }
            finally
            {
                SortCore.singleton.RaiseExceptionEvent -= onException;
                SortCore.singleton.ImagesUpdatedEvent -= failing;
            }
            Assert.Equal(new[] { "ImagesUpdated" }, labels);
            Assert.Equal(2.0, images[0].Score);
        }
    }
}
