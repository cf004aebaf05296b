using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace BELMENIA.BaseKeyboardApplication
{
    /// <summary>
    /// ColorSelect.xaml の相互作用ロジック
    /// </summary>
    public partial class ColorSelect : UserControl
    {
        /// <summary>
        /// Setting SelectedColor refreshes the preview, the sliders and the combo box selection
        /// together.
        /// </summary>
        private Color _selectedColor;
        public Color SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                _selectedColor = value;
                SetColorVisual();
            }
        }

        /// <summary>
        /// Maps each named colour to its first combo box item; names that share a value, such as
        /// aliases, keep only the first item.
        /// </summary>
        private Dictionary<Color, ComboBoxItem> colorDic;
        private bool flag_colorchange;

        public ColorSelect()
        {
            InitializeComponent();
            InitializeColorComboBox();
        }

        private void InitializeColorComboBox()
        {
            colorDic = new Dictionary<Color, ComboBoxItem>();
            Type colorType = typeof(Colors);
            PropertyInfo[] propInfos = colorType.GetProperties(BindingFlags.Public | BindingFlags.Static);
            Color c;
            ComboBoxItem item;
            StackPanel stackPanel;
            Border b;
            TextBlock txtBlock;
            foreach (var info in propInfos)
            {
                // Takes every public static Color property of Colors, so the list follows the
                // named colours of WPF.
                c = (Color)info.GetValue(null, null);
                item = new ComboBoxItem();
                
                stackPanel = new StackPanel();
                stackPanel.Orientation = Orientation.Horizontal;
                
                b = new Border();
                b.Background = new SolidColorBrush(c);
                b.Width = 30;
                b.Height = Double.NaN;
                b.BorderBrush = Brushes.Black;
                b.BorderThickness = new Thickness(1);
                b.CornerRadius = new CornerRadius(2);
                b.Margin = new Thickness(0,1,0,1);

                txtBlock = new TextBlock();
                txtBlock.Text = info.Name;
                txtBlock.Width = Double.NaN;
                txtBlock.Height = Double.NaN;
                txtBlock.Margin = new Thickness(5, 0, 0, 0);

                stackPanel.Children.Add(b);
                stackPanel.Children.Add(txtBlock);

                item.Content = stackPanel;
                item.Tag = c;

                colorComboBox.Items.Add(item);
                // ContainsKey avoids a duplicate key exception when two names share the same
                // colour value.
                if (!colorDic.ContainsKey(c)) colorDic[c] = item;
            }
            if (0 < colorComboBox.Items.Count) colorComboBox.SelectedIndex = 0;
        }

        private void SetColorVisual()
        {
            this.colorExampleBorder.Background = new SolidColorBrush(this.SelectedColor);
            // The flag stays off while the sliders are set so their ValueChanged events do not
            // rebuild the colour from the sliders, which would drop its alpha (Transparent).
            flag_colorchange = false;
            redSlider.Value = SelectedColor.R;
            greenSlider.Value = SelectedColor.G;
            blueSlider.Value = SelectedColor.B;
            flag_colorchange = true;
            if (colorDic.ContainsKey(SelectedColor)) colorDic[SelectedColor].IsSelected = true;
            else colorComboBox.SelectedIndex = -1;
        }

        private void colorComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips the -1 selection that SetColorVisual sets for unnamed colours, so the custom
            // colour is kept.
            if (colorComboBox.SelectedIndex != -1)
            {
                ComboBoxItem item = colorComboBox.SelectedItem as ComboBoxItem;
                this.SelectedColor = (Color)item.Tag;
            }
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (flag_colorchange)
                SelectedColor = Color.FromRgb((Byte)redSlider.Value, (Byte)greenSlider.Value, (Byte)blueSlider.Value);
        }
    }
}
