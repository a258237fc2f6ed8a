using System.Windows.Controls;
using System.Windows.Input;

namespace Iris.UI
{
    /// <summary>
    /// The keys of the duel window. A click raises OnClose.
    /// </summary>
    public partial class helpDuel : UserControl
    {
        public event MouseButtonEventHandler OnClose = delegate(object sender, MouseButtonEventArgs e) { };

        public helpDuel()
        {
            InitializeComponent();
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnClose(this, e);
        }
    }
}
