/*
 * Tests the rating writer and the folder scan, both run through the shared SortCore.singleton and
 * seen only through its events. The first test asks for three ratings to be written, two into real
 * files and one into a file that does not exist. It waits for the end event, then reopens each
 * written file to read the stored XMP rating. The second test scans a folder holding only a text
 * file and a gif, then a missing folder followed by an empty one, and counts the events raised.
 * Every handler is detached after use so later tests on the singleton do not see it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Iris.Engine;
using ModEngine;
using TagLib.Xmp;
using Xunit;

namespace Iris.Tests
{
    [Collection("SortCore")]
    public class ImageProcessTests
    {
        /// <summary>
        /// A base64 PNG whose bytes become the content of the pictures that must exist.
        /// </summary>
        const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC";

        [Fact]
        public void WritesEachRatingIntoItsFileAndReportsEveryStep()
        {
            string folder = ModulesFixture.NewFolder();
            List<ImageSort> images = new List<ImageSort>();
            // Each file is named after its rating, giving 99.png, 24.png and 50.png. Only the
            // first two are written below, so 50.png stays missing and its write must fail.
            foreach (uint rating in new uint[] { 99, 24, 50 })
            {
                ImageSort image = new ImageSort();
                image.DataSource = new FileInfo(Path.Combine(folder, rating + ".png"));
                image.Rating = rating;
                images.Add(image);
            }
            File.WriteAllBytes(images[0].DataSource.FullName, Convert.FromBase64String(Png));
            File.WriteAllBytes(images[1].DataSource.FullName, Convert.FromBase64String(Png));

            List<string> steps = new List<string>(), failures = new List<string>();
            int ends = 0;
            using (ManualResetEventSlim ended = new ManualResetEventSlim())
            {
                // Each step is recorded as "name index/total". With three images the expected
                // total is 2, the last index.
                SortCore.StringProgressionArgsHandler onStep = (name, index, total) => steps.Add(name + " " + index + "/" + total);
                Core.StringArgHandler onFailed = (message) => failures.Add(message);
                Core.NoArgsHandler onEnd = () => { ends++; ended.Set(); };
                SortCore.singleton.UpdateFiveStarEvent += onStep;
                SortCore.singleton.UpdateFiveStarFailedEvent += onFailed;
                SortCore.singleton.EndUpdateFiveStarEvent += onEnd;
                SortCore.singleton.BeginUpdateFiveStar(images);
                // Waits at most ten seconds. The handlers come off before the assertion.
                bool done = ended.Wait(10000);
                SortCore.singleton.UpdateFiveStarEvent -= onStep;
                SortCore.singleton.UpdateFiveStarFailedEvent -= onFailed;
                SortCore.singleton.EndUpdateFiveStarEvent -= onEnd;
                Assert.True(done);
            }

            // The missing file is still announced as a step before its failure, and the run goes
            // on to a single end.
            Assert.Equal(new[] { "99.png 0/2", "24.png 1/2", "50.png 2/2" }, steps);
            Assert.Equal(1, ends);
            Assert.Single(failures);
            // The failure message starts with the failing file's name and a colon.
            Assert.StartsWith("50.png: ", failures[0]);
            // Only the first two files exist, so only they are reopened. Each must hold its rating
            // as text in the MS_PHOTO_NS Rating node.
            for (int i = 0; i < 2; i++)
            {
                using (TagLib.File file = TagLib.File.Create(images[i].DataSource.FullName))
                {
                    XmpTag xmp = (XmpTag)file.GetTag(TagLib.TagTypes.XMP);
                    Assert.Equal(images[i].Rating.ToString(), xmp.GetTextNode(XmpTag.MS_PHOTO_NS, "Rating"));
                }
            }
        }

        [Fact]
        public void ScanSkipsOtherKindsOfFilesAndAMissingFolderRaisesNothing()
        {
            string folder = ModulesFixture.NewFolder();
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "");
            File.WriteAllText(Path.Combine(folder, "anim.gif"), "");

            int found = 0, ends = 0;
            SortCore.ImageSortProgressionArgsHandler onWait = (image, index, total) => found++;
            SortCore.ImageSortArgHandler onLoad = (image) => found++;
            Core.NoArgsHandler onEnd = () => ends++;
            SortCore.singleton.WaitLoadDataSourceEvent += onWait;
            SortCore.singleton.LoadDataSourceEvent += onLoad;
            SortCore.singleton.EndLoadDataSourceEvent += onEnd;
            try
            {
                // LoadFolder blocks until the end event, so the counters are settled when read.
                ModulesFixture.LoadFolder(folder);
                Assert.Equal(0, found);
                Assert.Equal(1, ends);

                // The next load waits for the scan still running, so an end from the missing
                // folder would come before the empty folder's.
                SortCore.singleton.BeginLoadDataSource(Path.Combine(folder, "missing"));
                ModulesFixture.LoadFolder(ModulesFixture.NewFolder());
                // The count goes from 1 to 2, with that second end coming from the empty folder,
                // so the missing folder adds none.
                Assert.Equal(2, ends);
            }
            finally
            {
                SortCore.singleton.WaitLoadDataSourceEvent -= onWait;
                SortCore.singleton.LoadDataSourceEvent -= onLoad;
                SortCore.singleton.EndLoadDataSourceEvent -= onEnd;
            }
        }
    }
}
