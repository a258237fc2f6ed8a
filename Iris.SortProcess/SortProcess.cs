/*
 * Runs a pairwise-comparison ranking of images in response to SortCore events, keeping a pool of
 * pending pairings and the list of loaded images. Starting a data source clears both; each loaded
 * image is paired with every earlier unblamed image it has no recorded result against. On each
 * duel request a random pending pair is sent to SortCore. A win or tie is stored on both images,
 * the pair is dropped, and ratings are recalculated and pushed back through ImagesUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModEngine;
using static ModEngine.Core;
using Iris.Engine;

namespace Iris.SortProcess
{
    /// <summary>
    /// Ranks images by pairwise duels driven by SortCore events; score and 0-99 rating are
    /// recomputed over all unblamed images after every recorded result, blame or restore.
    /// </summary>
    public class SortProcess : IModule
    {
        String IModule.getDescriptionModule() { return "Gestion du Tri des images par algorithme 'hadoc'"; }
        String IModule.getNameModule() { return "SortProcess"; }
        String IModule.getVersion() { return "1.0"; }

        void IModule.Dispose() { }


        /// <summary>
        /// Pending pairing; order of A and B carries no meaning, so removal checks both orders.
        /// </summary>
        class Duel
        {
            public ImageSort A { get; private set; }
            public ImageSort B { get; private set; }
            public Duel(ImageSort a, ImageSort b)
            {
                this.A = a;
                this.B = b;
            }
        }

        private List<Duel> DuelsToDo = new List<Duel>();
        private List<ImageSort> Images = new List<ImageSort>();

        public SortProcess()
        {
            SortCore.singleton.BeginLoadDataSourceEvent += on_BeginLoadDataSourceEvent;
            SortCore.singleton.LoadDataSourceEvent += on_LoadDataSource;
            SortCore.singleton.BeginLoadDuelEvent += LancerDuel;
            SortCore.singleton.EndLoadDuelEvent += EnregistrerDuel;
            SortCore.singleton.EndLoadDuelNullEvent += EnregistrerDuelNull;
            SortCore.singleton.BlameImageEvent += on_BlameImage;
            SortCore.singleton.ActivateImageEvent += on_ActivateImage;
        }


        /// <summary>
        /// Counts duels handed out since the last data-source load, used only for the progress
        /// figure.
        /// </summary>
        private int DuelCount = 0;

        public void LancerDuel()
        {
            if (Images.Count == 0)
            {
                SortCore.singleton.LoadDuelAucuneImage();
                return;
            }
            if (DuelsToDo.Count == 0)
            {
                SortCore.singleton.LoadDuelPlusDeDuel();
                return;
            }
            else
            {
                // The chosen pair stays in DuelsToDo until a result arrives, so it still counts as
                // pending in the progress figure.
                Random r = new Random();
                int num = r.Next(0, DuelsToDo.Count);
                Duel d = DuelsToDo[num];

                DuelCount++;

                // Progress uses integer division: on the first request with 9 pending pairs, 1 *
                // 100 / (1 + 9) gives 10.
                SortCore.singleton.LoadDuel(d.A, d.B, DuelCount * 100 / (DuelCount + DuelsToDo.Count));
            }
        }

        public void EnregistrerDuelNull(ImageSort a, ImageSort b)
        {
            a.Equivalent.Add(b);
            b.Equivalent.Add(a);
            // Results stay in the images' lists even after removal here, which is what keeps
            // AddDuel from re-pairing the two later.
            this.deleteDuel(a, b);

            this.UpdateRating(this.Images);
            SortCore.singleton.ImagesUpdated(Images);
        }

        public void EnregistrerDuel(ImageSort gagnant, ImageSort perdant)
        {
            gagnant.Gagnant.Add(perdant);
            perdant.Perdant.Add(gagnant);
            this.deleteDuel(gagnant, perdant);

            this.UpdateRating(this.Images);
            SortCore.singleton.ImagesUpdated(Images);
        }




        private void on_BeginLoadDataSourceEvent(String ressource)
        {
            DuelsToDo.Clear();
            Images.Clear();
            DuelCount = 0;
        }

        /// <summary>
        /// Clears the blame flag first so the image counts as active, then pairs it with each other
        /// unblamed image it has not yet met in any outcome.
        /// </summary>
        private void AddDuel(ImageSort image)
        {
            image.IsBlamed = false;
            foreach (ImageSort img in Images)
            {
                if (img != image && !img.IsBlamed && image.Gagnant.Count(a => a == img) == 0
                      && image.Perdant.Count(a => a == img) == 0
                      && image.Equivalent.Count(a => a == img) == 0)
                {
                    DuelsToDo.Add(new Duel(img, image));
                }
            }
            this.UpdateRating(this.Images);
        }

        /// <summary>
        /// Only blamed images are reactivated; results from before the blame are kept and their
        /// opponents are not re-paired.
        /// </summary>
        private void on_ActivateImage(ImageSort image)
        {
            if (image.IsBlamed)
            {
                this.AddDuel(image);
                SortCore.singleton.ImagesUpdated(Images);
            }
        }

        private void on_BlameImage(ImageSort image)
        {
            if (!image.IsBlamed)
            {
                image.IsBlamed = true;
                image.Score = 0;
                image.Rating = 0;
                // Removes every pending pair involving the image, in either slot.
                DuelsToDo.RemoveAll(a => a.A == image || a.B == image);

                this.UpdateRating(this.Images);
                SortCore.singleton.ImagesUpdated(Images);


            }
        }

        private void on_LoadDataSource(ImageSort image)
        {
            // AddDuel runs before the image joins Images, so a new image is paired only with
            // images loaded before it.
            this.AddDuel(image);
            Images.Add(image);
        }

        private void deleteDuel(ImageSort a, ImageSort b)
        {
            for (int i = 0; i < DuelsToDo.Count; i++)
            {
                if ((DuelsToDo[i].A == a && DuelsToDo[i].B == b) ||
                    (DuelsToDo[i].A == b && DuelsToDo[i].B == a))
                {
                    // Stops after the first match, removing a single pairing.
                    DuelsToDo.RemoveAt(i);
                    break;
                }
            }
        }


        private void UpdateRating(List<ImageSort> ListImagesSort)
        {
            foreach (ImageSort a in ListImagesSort.Where(i => !i.IsBlamed))
            {
                int countG = a.Gagnant.Count(d => !d.IsBlamed);
                int countE = a.Equivalent.Count(d => !d.IsBlamed);
                int countP = a.Perdant.Count(d => !d.IsBlamed);

                int nbDuels = countG + countE + countP;

                int nbDuelsMax = nbDuels * 2;

                // A win scores 2, a tie 1, a loss 0, counting only opponents that are not blamed.
                a.Score = countG * 2 + countE + (countP * 0);

                // Rating is score over the 2-per-duel maximum scaled to 99: 3 wins, 1 tie and 1
                // loss give 7 * 99 / 10 = 69, and all wins give 99.
                a.Rating = (a.Score > 0 && nbDuelsMax > 0) ? (uint)(a.Score * 99 / nbDuelsMax) : 0;
         

            }
        }
    }
}
