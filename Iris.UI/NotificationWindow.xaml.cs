using System.Windows;

namespace Iris.UI
{
    /// <summary>
    /// Shows one message; the user closes it.
    /// </summary>
    public partial class NotificationWindow : Window
    {
        public NotificationWindow(string message)
        {
            InitializeComponent();
            textBlock.Text = message;
        }
    }
}
