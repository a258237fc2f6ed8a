/*
 * Scans a directory for image files on a background thread each time the engine raises its
 * begin-load event, and hands every decoded image to the engine. The constructor subscribes to
 * that event, and each event stops any running scan before starting a new one. runScan lists
 * matching files, announces each file with its position, decodes it via FreeImageHelper and
 * reports success or failure. DisposeFlag is shared between the scan thread and StopThreadScan to
 * request a stop and acknowledge it.
 */
using System;
using System.Collections.Generic;
using ModEngine;
using Iris.Engine;
using static ModEngine.Core;
using FreeImageAPI;
using System.Threading;
using System.IO;

namespace Iris.ImageProcess
{
    public class ImageLoader : IModule
    {

        /// <summary>
        /// StopThreadScan sets this to ask for a stop, and the scan thread clears it once it leaves
        /// the loop, which StopThreadScan reads as the acknowledgement; volatile so each thread
        /// sees the other's writes.
        /// </summary>
        volatile bool DisposeFlag;
        Thread threadScan;

        #region IModule Members

        public string getDescriptionModule()
        {
            return "Thread de chargement des d'images via la librairie FreeImageNET";
        }

        public string getNameModule()
        {
            return "FreeImageLoader";
        }

        public string getVersion()
        {
            return "1.0";
        }
        #endregion

        public ImageLoader()
        {
            Iris.Engine.SortCore.singleton.BeginLoadDataSourceEvent += new StringArgHandler(on_BeginLoadDataSourceEvent);
        }

        #region IDisposable Members

        public void Dispose()
        {
            try
            {
                StopThreadScan();
            }
            catch (Exception)
            {
            }
        }

        #endregion

        private void StopThreadScan()
        {
            if (null != threadScan && threadScan.IsAlive)
            {
                DisposeFlag = true;
                // Waits at most 20 × 200 ms, about 4 seconds, then clears the flag whether or not
                // the scan acknowledged it.
                for (int i = 0; DisposeFlag && i < 20; i++)
                {
                    System.Threading.Thread.Sleep(200);
                }
                DisposeFlag = false;
            }
        }

        public void on_BeginLoadDataSourceEvent(string path)
        {
            StopThreadScan();
            threadScan = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(runScan));
            // A background thread does not keep the process alive when the application exits.
            threadScan.IsBackground = true;
            threadScan.Priority = System.Threading.ThreadPriority.Normal;
            threadScan.Start(path);
        }

        public void runScan(object path)
        {
            DirectoryInfo di = new DirectoryInfo((string)path);
            if (di.Exists)
            {
                // Only files directly in the folder are listed, and extensions are compared in
                // lower case, so "photo.JPG" matches ".jpg".
                List<FileInfo> fileInfos = GetFiles(di,".png",".nef",".jpg",".jpeg",".tiff");

                int i = 0;
                int numFiles = fileInfos.Count;
                foreach (FileInfo file in fileInfos)
                {
                    i += 1;
                    ImageSort image = new ImageSort();
                    image.DataSource = file;

                    // i counts from 1, so for 3 files the calls pass 1/3, 2/3 and 3/3.
                    Iris.Engine.SortCore.singleton.WaitLoadDataSource(image, i, numFiles);
                    TraiterFichierImage(image);
                    // The flag is checked only after a file is fully processed, so a stop request
                    // waits for the current decode.
                    if (DisposeFlag == true)
                    {
                        DisposeFlag = false;
                        break;
                    }
                    
                }
                // Also reached after a stop, so EndLoadDataSource is called whether the scan
                // finished or was interrupted.
                DisposeFlag = false;
                Iris.Engine.SortCore.singleton.EndLoadDataSource();
            }

        }

        private void TraiterFichierImage(Iris.Engine.ImageSort image)
        {
            try
            {
                image.InitProperties();
                // The same image source serves as both thumbnail and presentation.
                image.thumbnail = image.presentation = FreeImageHelper.ReadImage(image.DataSource);
                Iris.Engine.SortCore.singleton.LoadDataSource(image);
            }
            catch (System.Exception e)
            {
                Iris.Engine.SortCore.singleton.RaiseException(e, "TraiterFichierImage");
                Iris.Engine.SortCore.singleton.LoadDataSourceFailed(image.DataSource);
            }
        }

        private static bool inArray(string val, String[] arr)
        {
            foreach (String s in arr)
            {
                if (s == val)
                    return true;
            }
            return false;
        }

        private static List<FileInfo> GetFiles(DirectoryInfo folder, params string[] extensions)
        {
            List<FileInfo> fileInfos = new List<FileInfo>();
            foreach (FileInfo file in folder.GetFiles())
            {
                if (inArray(file.Extension.ToLower(), extensions))
                    fileInfos.Add(file);
            }
            return fileInfos;
        }

    }
}
