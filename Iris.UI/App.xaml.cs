using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Iris.Engine;

namespace Iris.UI
{
    /// <summary>
    /// Iris.exe [folder]: loads the modules beside the program, then the pictures of the folder,
    /// opens the duel, and offers to write the ratings once it closes.
    /// </summary>
    public partial class App : Application
    {
        List<ImageSort> images;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            SortCore.singleton.BeginLoadModule(AppDomain.CurrentDomain.BaseDirectory);
            SortCore.singleton.ImagesUpdatedEvent += on_ImagesUpdatedEvent;
            if (e.Args.Length > 0 && Directory.Exists(e.Args[0]))
            {
                SortCore.singleton.EndLoadDataSourceEvent += on_EndLoadDataSourceEvent;
                SortCore.singleton.BeginLoadDataSource(e.Args[0]);
            }
            else
            {
                OpenDuel();
            }
        }

        void on_ImagesUpdatedEvent(List<ImageSort> list)
        {
            images = list;
        }

        /// <summary>
        /// Raised on the scan thread, so the window is opened on the UI thread.
        /// </summary>
        void on_EndLoadDataSourceEvent()
        {
            Dispatcher.Invoke(OpenDuel);
        }

        void OpenDuel()
        {
            Duel2Window duel = new Duel2Window();
            duel.Closed += Duel_Closed;
            duel.Show();
        }

        private void Duel_Closed(object sender, EventArgs e)
        {
            if (images != null && images.Count > 0
                && MessageBox.Show("Sauver les notes ?", "Iris", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                JobWindow.Create(images).Show();
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            SortCore.singleton.Dispose();
        }
    }
}
