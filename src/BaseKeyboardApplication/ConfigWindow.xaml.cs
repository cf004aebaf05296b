/*
 * Edits the settings held in the shared ConfigData object. The constructor builds the window,
 * makes four checkboxes that serve as group box headers, and fills every control from the config.
 * SetDataToConfigWindowFields copies config values into the controls, and ReflectToConfigData
 * copies them back when OK is pressed. Each header checkbox keeps its group's content grid in Tag,
 * so SetCheckBoxState can gray that grid out. The two opacity sliders re-raise their changes as
 * events so a subscriber can preview them before the dialog is accepted.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BELMENIA.BaseKeyboardApplication
{
    /// <summary>
    /// ConfigWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// Used as the Opacity of any grid or group box that is also set IsEnabled = false, so
        /// disabled parts look dimmed rather than hidden.
        /// </summary>
        const double DISABLE_OPACITY = 0.25;//装飾関連を変更したら見直し

        /// <summary>
        /// Raised on every change of backgroundSlider, passing the slider as sender and its
        /// original event args, so a listener can apply the value before OK is pressed.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> TemporaryBackgroundOpacityChanged;
        public event RoutedPropertyChangedEventHandler<double> TemporaryKeyOpacityChanged;

        /// <summary>
        /// The instance returned by ConfigData.GetObject. This window writes into it directly, both
        /// when filling defaults in SetDataToConfigWindowFields and in ReflectToConfigData.
        /// </summary>
        ConfigData config;

        /// <summary>
        /// These four checkboxes are created in code and placed as group box headers, so they exist
        /// only as these fields and not as XAML names.
        /// </summary>
        CheckBox windowOpacityCheckBox;
        CheckBox baseBoardOpacityCheckBox;
        CheckBox holdCheckBox;
        CheckBox swingCheckBox;

        /// <param name="arg_window">呼び出し元のウィンドウ</param>
        public ConfigWindow(MainWindow arg_window)
        {
            InitializeComponent();
            this.Owner = arg_window;

            this.config = ConfigData.GetObject();

            //ウィンドウの透明化チェックボックスからそのGroupBoxのコントロールを呼び出せるようにタグに記録
            windowOpacityCheckBox = new CheckBox();
            windowOpacityCheckBox.Content = "マウスが離れたらウィンドウを透明にする";
            windowOpacityCheckBox.Click += (o, rea) => SetCheckBoxState(windowOpacityCheckBox);
            // SetCheckBoxState casts Tag to Grid. If the group box content is not a Grid, the cast
            // yields null and toggling the checkbox changes nothing.
            windowOpacityCheckBox.Tag = windowOpacityGroupBox.Content;
            windowOpacityGroupBox.Header = windowOpacityCheckBox;

            //キー部分の透明化チェックボックスからそのGroupBoxのコントロールを呼び出せるようにタグに記録
            baseBoardOpacityCheckBox = new CheckBox();
            baseBoardOpacityCheckBox.Content = "マウスが離れたらキー部分を透明にする";
            baseBoardOpacityCheckBox.Click += (o, rea) => SetCheckBoxState(baseBoardOpacityCheckBox);
            baseBoardOpacityCheckBox.Tag = baseBoardOpacityGroupBox.Content;
            baseBoardOpacityGroupBox.Header = baseBoardOpacityCheckBox;

            //ウィンドウ移動のホールドのチェックボックスからそのGroupBoxのコントロールを呼び出せるようにタグに記録
            holdCheckBox = new CheckBox();
            holdCheckBox.Content = "ホールド位置にウィンドウを移動/表示する";
            holdCheckBox.Click += (o, rea) => SetCheckBoxState(holdCheckBox);
            holdCheckBox.Tag = holdGroupBox.Content;
            holdCheckBox.Background = Brushes.White;//必須設定
            holdGroupBox.Header = holdCheckBox;

            //ウィンドウ移動のスイングのチェックボックスからそのGroupBoxのコントロールを呼び出せるようにタグに記録
            swingCheckBox = new CheckBox();
            swingCheckBox.Content = "スイング位置にウィンドウを移動/表示する";
            swingCheckBox.Click += (o, rea) => SetCheckBoxState(swingCheckBox);
            swingCheckBox.Tag = swingGroupBox.Content;
            swingCheckBox.Background = Brushes.White;//必須設定
            swingGroupBox.Header = swingCheckBox;

            //以下フォントやサイズを指定するのが面倒だったので、コードから代入するようにした
            monitorDescriptionTextBlock.Text = "※チェックを外すとマウスホイールによる\r\n矢印キー↑↓の操作も無効になります";
            holdDescriptionLabel.Content = "※マウスを移動させずに判定時間より長く\r\n　　左ボタンを押し続けるとホールド";
            Label autoMoveTimeLabel = new Label() { Padding = new Thickness(0), Content = "判定時間" };
            autoMoveTimeGroupBox.Header = autoMoveTimeLabel;
            swingDescriptionLabel.Content = "※左ボタンを押しながらマウスを左右に判定回数分\r\n　 振って離すとスイング（左→右で1カウント）";
            Label swingCountLabel = new Label() { Padding = new Thickness(0), Content = "判定回数（指定回数より多く行うと無効）" };
            swingCountGroupBox.Header = swingCountLabel;

            // Runs last because it reads the four checkbox fields created above. Running it
            // earlier would find them still null.
            SetDataToConfigWindowFields();
        }

        /// <summary>
        /// チェックボックスの状態によって、グレーアウトさせる/させないを設定
        /// </summary>
        /// <param name="box">チェックボックス</param>
        void SetCheckBoxState(CheckBox box)
        {
            // A safe cast, so a Tag that is missing or of another type is ignored instead of
            // throwing.
            Grid grid = box.Tag as Grid;
            if (grid == null)
            {
                return;
            }

            if (box.IsChecked.Value)
            {
                grid.IsEnabled = true;
                grid.Opacity = 1;
            }
            else
            {
                grid.IsEnabled = false;
                grid.Opacity = DISABLE_OPACITY;
            }
        }

        /// <summary>
        /// コンフィグデータの値をコンフィグウィンドウに反映する
        /// </summary>
        public void SetDataToConfigWindowFields()
        {
            // Both radio buttons are set explicitly. Each Checked handler below only reacts to its
            // own button becoming checked.
            imageRadioButton.IsChecked = config.IsUseBackgroundImage;
            colorRadioButton.IsChecked = !config.IsUseBackgroundImage;

            // A missing image path is replaced with "" and the stretch mode is reset to uniform.
            // This writes into the shared config even if the dialog is later cancelled.
            if (config.BackgroundImagePath == null)
            {
                config.BackgroundImagePath = "";
                config.IsBackgroundImageUniform = true;
            }
            imagePathTextBox.Text = config.BackgroundImagePath;
            keepRatioRadioButton.IsChecked = config.IsBackgroundImageUniform;
            noKeepRatioRadioButton.IsChecked = !config.IsBackgroundImageUniform;

            backgroudColorSelect.SelectedColor = config.BackgroundColor;
            backgroundSlider.Value = config.BackgroundOpacity;
            keySlider.Value = config.KeyOpacity;

            monitorCheckBox.IsChecked = config.IsMonitorMouse;
           
            holdCheckBox.IsChecked = config.IsAutoMoveWindow;
            autoMoveTimeSlider.Value = config.MoveWindowJudgeTime;
            // Only the unchecked case is applied here, so a checked group keeps the state the
            // layout gives it. Later toggles arrive through the checkbox Click handlers, which
            // setting IsChecked from code does not raise.
            if (holdCheckBox.IsChecked.Value == false)
            {
                SetCheckBoxState(holdCheckBox);
            }

            windowOpacityCheckBox.IsChecked = config.IsAutoDecreaseWindowOpacity;
            windowOpacityTimeSlider.Value = config.DecreaseWindowOpacityJudgeTime;
            windowOpacitySlider.Value = config.AutoDecreaseWindowOpacity;
            if (windowOpacityCheckBox.IsChecked.Value == false)
            {
                SetCheckBoxState(windowOpacityCheckBox);
            }

            baseBoardOpacityCheckBox.IsChecked = config.IsAutoDecreaseBaseBoardOpacity;
            baseBoardOpacityTimerSlider.Value = config.DecreaseBaseBoardOpacityJudgeTime;
            baseBoardOpacitySlider.Value = config.AutoDecreaseBaseBoardOpacity;
            if (baseBoardOpacityCheckBox.IsChecked.Value == false)
            {
                SetCheckBoxState(baseBoardOpacityCheckBox);
            }

            swingCheckBox.IsChecked = config.IsAutoMoveWindowBySwing;
            swingCountSlider.Value = config.SwingJudgeCount;
            if (swingCheckBox.IsChecked.Value == false)
            {
                SetCheckBoxState(swingCheckBox);
            }


            if (config.BackgroundImagePath_Off == null)//OFFの設定がないときONからコピー
            {
                // By now BackgroundImagePath cannot be null because of the earlier default. A path
                // such as C:\a.png is copied to the OFF side, and an empty path gives "".
                if (config.BackgroundImagePath != null && config.BackgroundImagePath != "")
                    config.BackgroundImagePath_Off = config.BackgroundImagePath;
                else
                    config.BackgroundImagePath_Off = "";
                config.IsBackgroundImageUniform_Off = true;
            }
            off_imagePathTextBox.Text = config.BackgroundImagePath_Off;
            off_keepRatioRadioButton.IsChecked = config.IsBackgroundImageUniform_Off;
            off_noKeepRatioRadioButton.IsChecked = !config.IsBackgroundImageUniform_Off;

            off_backgroudColorSelect.SelectedColor = config.BackgroundColor_Off;

            changeBackgroundCheckBox.IsChecked = config.IsChangeBackground;

            transparentCheckBox.IsChecked = config.IsLaunchWithAutoTransparent;

            // These run after all checkboxes have their values, because they read monitorCheckBox
            // and changeBackgroundCheckBox to enable or relabel whole groups and tabs.
            UpdateMouseMonitorCheck();
            UpdateImeCheck();
        }

        /// <summary>
        /// コンフィグウィンドウに指定している値をコンフィグデータに反映する
        /// </summary>
        public void ReflectToConfigData()
        {
            // Every setting is overwritten from the controls, including the IME OFF ones, even
            // when changeBackgroundCheckBox is unchecked.
            config.IsUseBackgroundImage = imageRadioButton.IsChecked.Value;
            config.BackgroundImagePath = imagePathTextBox.Text;
            config.IsBackgroundImageUniform = keepRatioRadioButton.IsChecked.Value;

            config.BackgroundColor = backgroudColorSelect.SelectedColor;
            config.BackgroundOpacity = backgroundSlider.Value;
            config.KeyOpacity = keySlider.Value;

            config.IsMonitorMouse = monitorCheckBox.IsChecked.Value;

            config.IsAutoMoveWindow = holdCheckBox.IsChecked.Value;
            // Slider values are doubles and the cast truncates them: a value of 1.7 is stored as
            // 1.
            config.MoveWindowJudgeTime = (int)autoMoveTimeSlider.Value;

            config.IsAutoDecreaseWindowOpacity = windowOpacityCheckBox.IsChecked.Value;
            config.DecreaseWindowOpacityJudgeTime = (int)windowOpacityTimeSlider.Value;
            config.AutoDecreaseWindowOpacity = windowOpacitySlider.Value;

            config.IsAutoDecreaseBaseBoardOpacity = baseBoardOpacityCheckBox.IsChecked.Value;
            config.DecreaseBaseBoardOpacityJudgeTime = (int)baseBoardOpacityTimerSlider.Value;
            config.AutoDecreaseBaseBoardOpacity = baseBoardOpacitySlider.Value;

            config.IsAutoMoveWindowBySwing = swingCheckBox.IsChecked.Value;
            config.SwingJudgeCount = (int)swingCountSlider.Value;

            config.IsChangeBackground = (bool)changeBackgroundCheckBox.IsChecked;

            config.BackgroundImagePath_Off = off_imagePathTextBox.Text;
            config.IsBackgroundImageUniform_Off = (bool)off_keepRatioRadioButton.IsChecked;
            config.BackgroundColor_Off = off_backgroudColorSelect.SelectedColor;

            config.IsLaunchWithAutoTransparent = (bool)transparentCheckBox.IsChecked;
        }

        #region イベントハンドラ
        /// <summary>
        /// Acts only when this button becomes checked. Dimming this group when it is unchecked is
        /// done by imageRadioButton_Checked, which disables the color group.
        /// </summary>
        private void colorRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if ((bool)colorRadioButton.IsChecked)
            {
                colorSettingGroupBox.IsEnabled = true;
                colorSettingGroupBox.Opacity = 1;

                imageSettingGroupBox.IsEnabled = false;
                imageSettingGroupBox.Opacity = DISABLE_OPACITY;// ラジオボタンがチェックされているかどうかの分の処理のため
            }
        }

        private void imageRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if ((bool)imageRadioButton.IsChecked)
            {
                imageSettingGroupBox.IsEnabled = true;
                imageSettingGroupBox.Opacity = 1;

                colorSettingGroupBox.IsEnabled = false;
                colorSettingGroupBox.Opacity = DISABLE_OPACITY;
            }
        }

        /// <summary>
        /// コンフィグ画面でOK押したとき
        /// </summary>
        private void acceptButton_Click(object sender, RoutedEventArgs e)
        {
            // The config is updated before DialogResult is set. Setting DialogResult closes a
            // window opened with ShowDialog, so this order makes the values ready by the time the
            // caller resumes.
            ReflectToConfigData();

            this.DialogResult = true;
        }

        private void backgroundSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The null check skips raising the event when nothing has subscribed.
            if (TemporaryBackgroundOpacityChanged != null)
                TemporaryBackgroundOpacityChanged(sender, e);
        }

        private void keySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (TemporaryKeyOpacityChanged != null)
                TemporaryKeyOpacityChanged(sender, e);
        }

        /// <summary>
        /// ファイル指定ボタンが押されたとき
        /// </summary>
        private void imagePathButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Filter = "Image File|*.bmp;*.gif;*.jpg;*.png;*.tif"
            };
            // ShowDialog returns bool?, and a cancelled dialog leaves both text boxes unchanged.
            if ((bool)dialog.ShowDialog())
            {
                // One handler serves both file buttons, and sender decides which text box gets the
                // path. Any other sender is ignored.
                if (sender == imagePathButton)//オン設定
                {
                    imagePathTextBox.Text = dialog.FileName;
                }
                else if (sender == off_imagePathButton)//オフ設定
                {
                    off_imagePathTextBox.Text = dialog.FileName;
                }
            }
        }

        private void monitorCheckBox_Click(object sender, RoutedEventArgs e)
        {
            UpdateMouseMonitorCheck();
        }

        /// <summary>
        /// Enables or dims the hold and swing group boxes as a whole, separately from
        /// SetCheckBoxState on their inner grids. Opacities multiply in WPF, so an unchecked inner
        /// grid inside a dimmed group shows at 0.25 × 0.25 = 0.0625.
        /// </summary>
        void UpdateMouseMonitorCheck()
        {
            if (monitorCheckBox.IsChecked.Value)
            {
                holdGroupBox.IsEnabled = true;
                holdGroupBox.Opacity = 1;

                swingGroupBox.IsEnabled = true;
                swingGroupBox.Opacity = 1;
            }
            else
            {
                holdGroupBox.IsEnabled = false;
                holdGroupBox.Opacity = DISABLE_OPACITY;

                swingGroupBox.IsEnabled = false;
                swingGroupBox.Opacity = DISABLE_OPACITY;
            }
        }

        private void changeBackgroundCheckBox_Click(object sender, RoutedEventArgs e)
        {
            UpdateImeCheck();
        }

        /// <summary>
        /// When checked, separate IME ON and IME OFF tabs are offered. When unchecked, the OFF tabs
        /// are disabled and the ON tabs are labelled as covering both states.
        /// </summary>
        void UpdateImeCheck()
        {
            if (changeBackgroundCheckBox.IsChecked.Value)
            {
                off_backcolorTab.IsEnabled = true;
                off_backimageTab.IsEnabled = true;

                on_backcolorTab.Header = "IME ON";
                on_backimageTab.Header = "IME ON";
                off_backcolorTab.Header = "IME OFF";
                off_backimageTab.Header = "IME OFF";
            }
            else
            {
                off_backcolorTab.IsEnabled = false;
                off_backimageTab.IsEnabled = false;

                on_backcolorTab.Header = "IME ON/OFF";
                on_backimageTab.Header = "IME ON/OFF";
                off_backcolorTab.Header = " --- ";
                off_backimageTab.Header = " --- ";
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://author-blog.example/");
        }
        #endregion
    }
}
