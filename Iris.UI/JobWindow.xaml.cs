/*
 * Shows the progress of a SortCore five-star update over a given list of images. Create stores the
 * list, and Window_Loaded subscribes to the three update events and then starts
 * BeginUpdateFiveStar. Each handler uses the Dispatcher to write to the progress bar and the text
 * block on the UI thread. The end event logs completion, shows a notification and closes the
 * window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;
using Iris.Engine;
using static ModEngine.Core;
using System.Windows.Media.Effects;
using System.Threading;
using System.Windows.Threading;

namespace Iris.UI
{
    public partial class JobWindow : Window
    {
        /// <summary>
        /// Set only by Create; the public constructor leaves it null.
        /// </summary>
        List<ImageSort> images;

        /// <summary>
        /// Build the window through this method, so that images is in place before Window_Loaded
        /// hands it to SortCore.
        /// </summary>
        public static JobWindow Create(List<ImageSort> images)
        {
            var window = new JobWindow();
            window.images = images;
            return window;
        }

        public JobWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SortCore.singleton.UpdateFiveStarEvent += on_UpdateFiveStarEvent;
            SortCore.singleton.UpdateFiveStarFailedEvent += on_UpdateFiveStarFailedEvent;
            SortCore.singleton.EndUpdateFiveStarEvent += on_EndUpdateFiveStarEvent;
            SortCore.singleton.BeginUpdateFiveStar(images);
        }

        /// <summary>
        /// SortCore outlives this window: the handlers are detached so that a later write does
        /// not reach a closed window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            SortCore.singleton.UpdateFiveStarEvent -= on_UpdateFiveStarEvent;
            SortCore.singleton.UpdateFiveStarFailedEvent -= on_UpdateFiveStarFailedEvent;
            SortCore.singleton.EndUpdateFiveStarEvent -= on_EndUpdateFiveStarEvent;
        }

        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
            Height = 550;
        }

        private void expander1_Collapsed(object sender, RoutedEventArgs e)
        {
            Height =220;
        }

        /// <summary>
        /// Runs on the UI thread at Render priority, so the two-second Sleep blocks the window
        /// before it closes; Close then detaches the handlers through Window_Closed.
        /// </summary>
        void on_EndUpdateFiveStarEvent()
        {
            textBlock.Dispatcher.Invoke(() =>
            {
                textBlock.Text += "Processus terminée.";
                new NotificationWindow("Tri terminé : Sauvez les notes.").Show();
                System.Threading.Thread.Sleep(2000);
                this.Close();
                
            }, System.Windows.Threading.DispatcherPriority.Render);
        }
        /// <summary>
        /// Each failure appends one line and leaves the window open; only the end event closes it.
        /// </summary>
        void on_UpdateFiveStarFailedEvent(string message)
        {
            Dispatcher.Invoke(() =>
            {
                textBlock.Text += string.Format("erreur : {0}\r\n", message);
            }, System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// Makes two separate Invoke calls, first the bar and then the text line, and each blocks
        /// the raising thread until the UI thread has run it.
        /// </summary>
        void on_UpdateFiveStarEvent(string message, int index, int total)
        {
            progressBar.Dispatcher.Invoke(() =>
            {
                // Multiplying before the integer division keeps a percentage. For example, index 3
                // of total 8 gives 37, while dividing first gives 0. A total of 0 throws
                // DivideByZeroException.
                progressBar.Value=(index*100/total);
            }, System.Windows.Threading.DispatcherPriority.Render);

            textBlock.Dispatcher.Invoke(() =>
            {
                textBlock.Text += string.Format("message : {0}\r\n", message);
            }, System.Windows.Threading.DispatcherPriority.Render);
        }
    }
}
