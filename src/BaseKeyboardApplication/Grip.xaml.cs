using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BELMENIA.BaseKeyboardApplication
{
    /// <summary>
    /// Grip.xaml の相互作用ロジック
    /// </summary>
    public partial class Grip : UserControl
    {
        public Grip()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the diagonal resize cursor while the pointer is over the grip.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.SizeNWSE;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.AppStarting;
        }

        /// <summary>
        /// Uses one brush pair for all ten borders; each border shows the same semi-transparent
        /// look.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SolidColorBrush innerColorBrush = new SolidColorBrush(Colors.Black);
            SolidColorBrush outerColorBrush = new SolidColorBrush(Colors.Snow);
            Border bd;
            foreach (UIElement element in grid1.Children)
            {
                // Every child of grid1 must be a Border, or bd is null and the next line throws.
                bd = element as Border;
                bd.BorderBrush = innerColorBrush;
                // Setting Opacity on the shared brush affects every border that uses it.
                bd.BorderBrush.Opacity = 0.25;
                bd.Background = outerColorBrush;
                bd.Background.Opacity = 0.75;
            }
        }
    }
}
