/*
 * Holds one sortable image: two image sources, its backing file, links to other entries, a score,
 * a rating and a blamed flag.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;

namespace Iris.Engine
{
    public class ImageSort
    {
        public ImageSource presentation { get; set; }
        public ImageSource thumbnail { get; set; }
        public FileInfo DataSource { get; set; }
        public List<ImageSort> Gagnant = new List<ImageSort>();
        public List<ImageSort> Perdant = new List<ImageSort>();
        public List<ImageSort> Equivalent = new List<ImageSort>();
        public double Score { get; set; }
        public uint Rating { get; set; }
        public bool IsBlamed { get; set; }

        /// <summary>
        /// Resets only Score and IsBlamed; the three lists and Rating keep their contents.
        /// </summary>
        public void InitProperties()
        {
            Score = 0;
            IsBlamed = false;
        }
    }
}
