/*
 * Runs a pairwise image comparison driven by SortCore.singleton. Window_Loaded subscribes to its
 * three duel events and asks for the first pair, and on_LoadDuelEvent shows that pair in image1
 * and image2. The arrow keys then send a vote, or with Ctrl held a blame, back to SortCore. After
 * a single-image key, one image fades out and the fade's completion requests the next pair, while
 * a tie requests it at once. The window closes when SortCore raises LoadDuelAucuneImageEvent or
 * LoadDuelPlusDeDuelEvent.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Input;
using Iris.Engine;
using System.Windows.Controls;
using static ModEngine.Core;
using System.Windows.Media.Animation;

namespace  Iris.UI
{
    public partial class Duel2Window : Window
    {
        /// <summary>
        /// The pair currently on screen, which every vote and blame passes to SortCore; both stay
        /// null until the first LoadDuelEvent arrives.
        /// </summary>
        ImageSort imageMetaA;
        ImageSort imageMetaB;

        /// <summary>
        /// FadeIn starts from opacity 0, so each new pair appears with a 0.2 second fade-in.
        /// </summary>
        public void SetImage(Image image, ImageSort imageSort)
        {
            image.Source = imageSort.presentation;
            FadeIn(image);
        }

        public Duel2Window()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the notification, blocks the calling thread for one second, then closes, which
        /// detaches the handlers through Window_Closed.
        /// </summary>
        void on_LoadDuelPlusDeDuelEvent()
        {
            new NotificationWindow("Tri terminé : Sauvez les notes.").Show();
            System.Threading.Thread.Sleep(1000);
            Close();
        }
        void on_LoadDuelAucuneImageEvent()
        {
            new NotificationWindow("Selectionner un dossier").Show();
            System.Threading.Thread.Sleep(1000);
            Close();
        }
        /// <summary>
        /// The arrow cursor ends the Wait cursor that a vote sets.
        /// </summary>
        void on_LoadDuelEvent(ImageSort a, ImageSort b, int progression)
        {
            progressBarDuel.Value = progression;
            imageMetaA = a;
            imageMetaB = b;

            SetImage(this.image1, imageMetaA);
            SetImage(this.image2, imageMetaB);
            Cursor = Cursors.Arrow;
        }

        void ImageFadeOut_Completed(Object sender, EventArgs e)
        {
            SortCore.singleton.BeginLoadDuel();
        }

        /// <summary>
        /// The animation finds its target by name in this window's name scope, so the image must
        /// have a Name. Completion calls BeginLoadDuel, which chains each fade-out to the loading
        /// of the next pair.
        /// </summary>
        void FadeOut(Image image)
        {
            var sb = new Storyboard();
            sb.Completed += ImageFadeOut_Completed;
            DoubleAnimation opacityAnimation = new DoubleAnimation();
            opacityAnimation.From = 1.0;
            opacityAnimation.To = 0.0;
            opacityAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.2));
            sb.Children.Add(opacityAnimation);
            Storyboard.SetTargetName(opacityAnimation, image.Name);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(FrameworkElement.OpacityProperty));
            sb.Begin(this);
        }
        void FadeIn(Image image)
        {
            var sb = new Storyboard();

            DoubleAnimation opacityAnimation = new DoubleAnimation();
            opacityAnimation.From = 0.0;
            opacityAnimation.To = 1.0;
            opacityAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.2));
            sb.Children.Add(opacityAnimation);
            Storyboard.SetTargetName(opacityAnimation, image.Name);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(FrameworkElement.OpacityProperty));
            sb.Begin(this);
        }

        /// <summary>
        /// With Ctrl held, Left, Right and Up blame A, B or both; without it the same keys vote for
        /// A, B or a tie, and Escape closes. Escape with Ctrl held does nothing.
        /// </summary>
        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {

                if (e.Key == Key.Left)
                {
                    BlamerA();
                }
                if (e.Key == Key.Right)
                {
                    BlamerB();
                }
                if (e.Key == Key.Up)
                {
                    BlamerAB();
                }
            }
            else
            {

                if (e.Key == Key.Left)
                {
                    VoterA();
                }
                if (e.Key == Key.Right)
                {
                    VoterB();
                }
                if (e.Key == Key.Up)
                {
                    VoterAB();
                }
                if (e.Key == Key.Escape)
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// A tie has no fade-out, so the next pair is requested at once and the cursor stays Wait
        /// until LoadDuelEvent arrives.
        /// </summary>
        void VoterAB()
        {
            Cursor = Cursors.Wait;
            SortCore.singleton.EndLoadDuelNull(imageMetaB, imageMetaA);
            SortCore.singleton.BeginLoadDuel();
        }
        /// <summary>
        /// The first EndLoadDuel argument is the image voted for; image1, which shows A, is faded,
        /// and the end of that fade loads the next pair.
        /// </summary>
        void VoterB()
        {
            Cursor = Cursors.Wait;
            FadeOut(image1);
            SortCore.singleton.EndLoadDuel(imageMetaB, imageMetaA);
        }
        void VoterA()
        {
            Cursor = Cursors.Wait;
            FadeOut(image2);
            SortCore.singleton.EndLoadDuel(imageMetaA, imageMetaB);
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SortCore.singleton.LoadDuelEvent += on_LoadDuelEvent;
            SortCore.singleton.LoadDuelAucuneImageEvent += on_LoadDuelAucuneImageEvent;
            SortCore.singleton.LoadDuelPlusDeDuelEvent += on_LoadDuelPlusDeDuelEvent;
            SortCore.singleton.BeginLoadDuel();
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            SortCore.singleton.LoadDuelEvent -= on_LoadDuelEvent;
            SortCore.singleton.LoadDuelAucuneImageEvent -= on_LoadDuelAucuneImageEvent;
            SortCore.singleton.LoadDuelPlusDeDuelEvent -= on_LoadDuelPlusDeDuelEvent;
        }

        /// <summary>
        /// Blames A, then records the duel with B first, as a vote for B would, and fades image1;
        /// the cursor is left unchanged.
        /// </summary>
        void BlamerA()
        {
            FadeOut(image1);
            SortCore.singleton.BlameImage(imageMetaA);
            SortCore.singleton.EndLoadDuel(imageMetaB, imageMetaA);
        }

        void BlamerB()
        {
            FadeOut(image2);
            SortCore.singleton.BlameImage(imageMetaB);
            SortCore.singleton.EndLoadDuel(imageMetaA, imageMetaB);
        }

        void BlamerAB()
        {
            SortCore.singleton.BlameImage(imageMetaB);
            SortCore.singleton.BlameImage(imageMetaA);
            SortCore.singleton.EndLoadDuelNull(imageMetaA, imageMetaB);
            SortCore.singleton.BeginLoadDuel();
        }

        /// <summary>
        /// Any state other than Visible, including Collapsed, counts as hidden and is switched to
        /// Visible.
        /// </summary>
        private void buttonAide_Click(object sender, RoutedEventArgs e)
        {
            if (panelAide.Visibility != Visibility.Visible)
            {
                panelAide.Visibility = Visibility.Visible;

            }
            else
            {
                panelAide.Visibility = Visibility.Hidden;


            }
        }

        private void helpDuel1_OnClose(object sender, MouseButtonEventArgs e)
        {
            panelAide.Visibility = Visibility.Hidden;
        }
    }
}
