/*
 * Writes image ratings into file metadata through the Windows Shell property system, on a separate
 * thread started each time the engine raises its begin-update event. At most one update thread
 * runs at a time, because a new event and Dispose both join the previous thread first. runUpdate
 * reports progress after every file, failed ones included, then signals the end of the batch.
 */
using System.Threading;
using ModEngine;
using System;
using Iris.Engine;
using System.IO;
using System.Collections.Generic;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using Microsoft.WindowsAPICodePack.Shell;

namespace Iris.ImageProcess
{
    class ImageSetter : IModule
    {
        Thread threadUpdate;
        public ImageSetter()
        {
            Iris.Engine.SortCore.singleton.BeginUpdateFiveStarEvent += OnCommitDataEvent;
        }


        string IModule.getDescriptionModule()
        {
            return "Sauvegarde les notes dans les meta-données via exifTool";
        }

        string IModule.getNameModule()
        {
            return "ImageSetter";
        }

        string IModule.getVersion()
        {
            return "1.0.0";
        }

        void IModule.Dispose()
        {
            if (threadUpdate != null)
                threadUpdate.Join();
        }

        public void OnCommitDataEvent(List<Iris.Engine.ImageSort> images)
        {
            // Join blocks the thread raising the event until the previous batch has finished.
            if (threadUpdate != null)
                threadUpdate.Join();
            // Left as a foreground thread, so a running batch keeps the process alive until it
            // completes.
            threadUpdate = new Thread(new ParameterizedThreadStart(runUpdate));
            threadUpdate.Priority = System.Threading.ThreadPriority.Highest;
            threadUpdate.Start(images);
        }

        private void runUpdate(object ListeSort)
        {
            List<Iris.Engine.ImageSort> files = (List<Iris.Engine.ImageSort>)ListeSort;
            if (files.Count > 0)
            {
                for (int i = 0; i < files.Count; i++)
                {
                    try
                    {
                        UpdateFiveStar(files[i].DataSource , files[i].Rating);
                    }
                    catch (Exception e)
                    {
                        Iris.Engine.SortCore.singleton.UpdateFiveStarFailed(string.Format("{0}: {1}", files[i].DataSource.Name, e.Message));
                    }
                    finally
                    {
                        // In finally so progress is reported for every file; the index is 0-based
                        // and the total is Count - 1, so 3 files report 0, 1 and 2 out of 2.
                        Iris.Engine.SortCore.singleton.UpdateFiveStar(files[i].DataSource.Name,i, files.Count -1 );
                    }
                }
            }
            Iris.Engine.SortCore.singleton.EndUpdateFiveStar();
        }

        private static void UpdateFiveStar(FileInfo file, uint rating)
        {
            using (ShellObject s = ShellObject.FromParsingName(file.FullName))
            using (ShellPropertyWriter wr = s.Properties.GetPropertyWriter())
            {
                // The rating is written as a nullable UInt32 to match the value type WriteProperty
                // is given here.
                wr.WriteProperty(SystemProperties.System.Rating, (UInt32?)rating);
                wr.Close();
            }
        }

    }
}
