/*
 * Window that shows UnitTest output in a list box and starts the tests when loaded.
 */
namespace Iris.UnitTest
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        void WriteLine(String texte, params object[] arg)
        {
            // Invoke marshals the add onto the list box's UI thread, so callers on any thread can
            // write here.
            listBoxOut.Dispatcher.Invoke(new Action(() => listBoxOut.Items.Add(String.Format(texte, arg))));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Set before Start, whose first action calls WriteLine.
            UnitTest.WriteLine = new UnitTest.WriteLineHandler(WriteLine);
            UnitTest.Start();
        }
    }
}
