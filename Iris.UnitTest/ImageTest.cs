/*
 * Drives one end-to-end scenario through the SortCore singleton's events. Run starts loading
 * images from the test folder, and LoadDataSource records each image that arrives.
 * EndLoadDataSource checks that every expected image arrived and starts the duels. LoadDuel
 * answers each duel and asks for the next, and LoadDuelPlusDeDuelEvent finally compares each
 * image's score with its expected value. The ImagesTest flags and the data list carry state
 * between these callbacks.
 */
using System;
using System.Collections.Generic;
using Iris.Engine;

namespace Iris.UnitTest
{
    class ImageTest
    {
        public String Nom;
        public int ScoreExpected;
        public bool IsLoaded;
    }

    class ScenarioRunner
    {
        /// <summary>
        /// Returns the first entry whose Nom equals the name, or null when none matches.
        /// </summary>
        ImageTest GetImageTest(String name)
        {
            return ImagesTest.Find(a => a.Nom == name);
        }

        /// <summary>
        /// Images the scenario expects to find, each with the score it should end with.
        /// </summary>
        List<ImageTest> ImagesTest = new List<ImageTest> {
                new ImageTest() { Nom="bleu.png", ScoreExpected=3},
                new ImageTest() { Nom="rouge.png", ScoreExpected=3},
                new ImageTest() { Nom="vert.png", ScoreExpected=3},
                new ImageTest() { Nom="jaune.png", ScoreExpected=3}
            
        };

         List<Iris.Engine.ImageSort> data = new List<ImageSort>();

        public ScenarioRunner() {
            SortCore.singleton.LoadDataSourceEvent += new SortCore.ImageSortArgHandler(LoadDataSource);
            SortCore.singleton.EndLoadDataSourceEvent += new ModEngine.Core.NoArgsHandler(EndLoadDataSource);
            SortCore.singleton.LoadDuelEvent += new SortCore.DuelProgressionHandler(LoadDuel);
            SortCore.singleton.LoadDuelPlusDeDuelEvent += new ModEngine.Core.NoArgsHandler(LoadDuelPlusDeDuelEvent);
        }

        public void Run()
        {
            Iris.Engine.SortCore.singleton.BeginLoadDataSource(@".\test\");
        }

        void LoadDataSource(ImageSort image)
        {
            ImageTest itest = GetImageTest(image.DataSource.Name);
            // An unknown image is reported as a failure and kept out of data, so the final score
            // check can look up every entry in data without a null test.
            if (itest == null)
            {
                UnitTest.Assert(false, "Chargement d'une image inatendu {0}", image.DataSource.Name);
                return;
            }

            itest.IsLoaded = true;
            UnitTest.Assert(true, "Chargement de l'image {0}", image.DataSource.Name);
            data.Add(image);
        }

        void EndLoadDataSource()
        {
            UnitTest.Assert(true, "Chargement des images terminés");
            foreach(ImageTest itest in ImagesTest)
            {
                // An expected image whose flag is still false never raised a load event, so it is
                // reported as a failure.
                if(!itest.IsLoaded)
                {
                    UnitTest.Assert(false, "Chargement de l'image {0}", itest.Nom);
                }
            }
            SortCore.singleton.BeginLoadDuel();
        }

        void LoadDuel(ImageSort a, ImageSort b, int progression)
        {
            UnitTest.WriteLine("progression {0}, duel {1} vs {2}", progression, a.DataSource.Name, b.DataSource.Name);

            ImageTest ta = GetImageTest(a.DataSource.Name);
            ImageTest tb = GetImageTest(b.DataSource.Name);
            if (ta != null && tb != null)
            {
                SortCore.singleton.EndLoadDuelNull(a, b);
            }
            else
            {
                SortCore.singleton.EndLoadDuelNull(a, b);
            }
            // Asking for the next duel from within this handler chains the duels one after
            // another.
            SortCore.singleton.BeginLoadDuel();
        }

        void LoadDuelPlusDeDuelEvent()
        {
            data.ForEach(a =>
                {
                    ImageTest itest=GetImageTest(a.DataSource.Name);
                    UnitTest.Assert(itest.ScoreExpected==a.Score,"{2} Score atendu {0} trouvé {1}",itest.ScoreExpected,a.Score,itest.Nom);
                });
        }
    }
} 
