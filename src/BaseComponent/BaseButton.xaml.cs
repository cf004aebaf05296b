using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace BELMENIA.BaseComponent
{
    /// <summary>
    /// BaseButton.xaml の相互作用ロジック
    /// </summary>
    public partial class BaseButton : UserControl
    {
        #region 定数

        private const int PRESS_ANIMATION_TIME = 150;
        private const int TRANSLATE_ANIMATION_TIME = 100;

        #endregion 定数

        #region 設定用定数

        private Color COLOR_PRESSED = Colors.Gray;
        private Color COLOR_TOGGLED = Colors.LightSkyBlue;
        private Color COLOR_KEEP_TOGGLED = Colors.DeepSkyBlue;
        private Color COLOR_IME_ON = Color.FromRgb(255, 99, 71);
        private Color COLOR_EMPHASIZE = Colors.OrangeRed;

        #endregion 設定用定数

        private string text;
        private string shiftText;
        private string kanaText;
        private string kanaShiftText;
        private bool flag_shift;
        private bool flag_alphabet;
        private bool flag_toggled;
        private bool flag_keep_toggle;
        private bool flag_ime_on;
        private Color backgroundColor = Colors.WhiteSmoke;
        private double backgroundOpacity = 1;

        /// <summary>
        /// Raised by a press on a normal key and by Clicking; BaseBoard sends the key.
        /// </summary>
        public event EventHandler Clicked;

        /// <summary>
        /// Raised whenever IsToggled changes, by a press or by BaseBoard releasing the toggle.
        /// </summary>
        public event EventHandler ToggleClicked;

        // プロパティ
        public UInt16 VirtualKey { get; set; }
        public string Text { get { return text; } set { text = value; this.UpdateLabel(); } }
        public string ShiftText { get { return shiftText; } set { shiftText = value; this.UpdateLabel(); } }
        public string KanaText { get { return kanaText; } set { kanaText = value; this.UpdateLabel(); } }
        public string KanaShiftText { get { return kanaShiftText; } set { kanaShiftText = value; this.UpdateLabel(); } }
        public bool IsShift { get { return flag_shift; } set { flag_shift = value; this.UpdateLabel(); } }
        public bool IsAlphabet { get { return flag_alphabet; } set { flag_alphabet = value; this.UpdateLabel(); } }

        /// <summary>
        /// Height divided by width: 1 is a square key, 0.5 a key twice as wide as it is high.
        /// </summary>
        public double AspectRatio { get; set; }
        public bool IsToggleButton { get; set; }
        public bool IsToggled
        {
            get { return flag_toggled; }
            set
            {
                if (flag_toggled == value)
                {
                    return;
                }
                flag_toggled = value;
                this.UpdateFace();

                if (ToggleClicked != null)
                {
                    ToggleClicked(this, EventArgs.Empty);
                }
            }
        }
        public bool IsKeepToggle { get { return flag_keep_toggle; } set { flag_keep_toggle = value; this.UpdateFace(); } }
        public Color BackgroundColor { get { return backgroundColor; } set { backgroundColor = value; this.UpdateFace(); } }

        /// <summary>
        /// The face opacity that is kept; the label stays opaque.
        /// </summary>
        public double BackgroundOpacity { get { return backgroundOpacity; } set { backgroundOpacity = value; this.SetTemporaryOpacity(); } }

        public BaseButton()
        {
            InitializeComponent();

            this.AspectRatio = 1;
            this.UpdateFace();
        }

        /// <summary>
        /// A press on a toggle key moves it off -> toggled -> kept -> off; any other key is
        /// clicked. The press is marked handled so that the window does not start a drag.
        /// </summary>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (this.IsToggleButton)
            {
                if (!this.flag_toggled)
                {
                    this.IsToggled = true;
                }
                else if (!this.flag_keep_toggle)
                {
                    this.IsKeepToggle = true;
                }
                else
                {
                    this.IsKeepToggle = false;
                    this.IsToggled = false;
                }
            }
            else
            {
                this.Clicking();
            }
        }

        /// <summary>
        /// キーを押す（押下の見た目を出してClickedを発行）
        /// </summary>
        public void Clicking()
        {
            // From only: the face fades from the pressed colour back to its own colour.
            ColorAnimation animation = new ColorAnimation();
            animation.From = COLOR_PRESSED;
            animation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, PRESS_ANIMATION_TIME));
            this.faceBorder.Background.BeginAnimation(SolidColorBrush.ColorProperty, animation);

            if (Clicked != null)
            {
                Clicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Height is the given height and Width follows from AspectRatio.
        /// </summary>
        public void SetBaseButtonHeight(double arg_height)
        {
            this.Height = arg_height;
            this.Width = arg_height / this.AspectRatio;
        }

        /// <summary>
        /// Shows an opacity without keeping it, for the settings dialog's preview.
        /// </summary>
        public void SetTemporaryOpacity(double arg_opacity)
        {
            this.faceBorder.Opacity = arg_opacity;
        }

        /// <summary>
        /// Shows the kept BackgroundOpacity again.
        /// </summary>
        public void SetTemporaryOpacity()
        {
            this.faceBorder.Opacity = backgroundOpacity;
        }

        // 決定キー待機中の強調表示
        public void Emphasize()
        {
            this.faceBorder.BorderBrush = new SolidColorBrush(COLOR_EMPHASIZE);
            this.faceBorder.BorderThickness = new Thickness(2);
        }

        public void Deemphasize()
        {
            this.faceBorder.BorderBrush = Brushes.Gray;
            this.faceBorder.BorderThickness = new Thickness(1);
        }

        /// <summary>
        /// Moves the key by the offset from its place on the canvas.
        /// </summary>
        public void TranslateStart(double arg_x, double arg_y)
        {
            this.TranslateTo(arg_x, arg_y);
        }

        public void TranslateEnd()
        {
            this.TranslateTo(0, 0);
        }

        private void TranslateTo(double arg_x, double arg_y)
        {
            Duration duration = new Duration(new TimeSpan(0, 0, 0, 0, TRANSLATE_ANIMATION_TIME));
            this.translateTransform.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(arg_x, duration));
            this.translateTransform.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(arg_y, duration));
        }

        // IMEボタンの色を変更
        public void ChangeColorForImeButton(bool arg_ime_state)
        {
            flag_ime_on = arg_ime_state;
            this.UpdateFace();
        }

        private void UpdateFace()
        {
            Color color = backgroundColor;
            if (flag_ime_on)
            {
                color = COLOR_IME_ON;
            }
            else if (flag_keep_toggle)
            {
                color = COLOR_KEEP_TOGGLED;
            }
            else if (flag_toggled)
            {
                color = COLOR_TOGGLED;
            }
            this.faceBorder.Background = new SolidColorBrush(color);
        }

        /// <summary>
        /// Kana labels while IsAlphabet is false and the key has one, shifted labels while
        /// IsShift, else Text.
        /// </summary>
        private void UpdateLabel()
        {
            string label = text;
            if (!flag_alphabet && kanaText != null)
            {
                label = (flag_shift && kanaShiftText != null) ? kanaShiftText : kanaText;
            }
            else if (flag_shift && shiftText != null)
            {
                label = shiftText;
            }
            this.labelTextBlock.Text = label;
        }
    }
}
