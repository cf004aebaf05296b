namespace BELMENIA.BaseKeyboardApplication
{
    using BELMENIA.BaseComponent;
    using BELMENIA.Hook;
    using System;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        #region デリゲートメソッド

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            WindowInteropHelper wndHelper = new WindowInteropHelper(this);
            IntPtr handle = wndHelper.Handle;
            // WS_EX_NOACTIVATE keeps clicks from taking focus from the window the user is typing
            // in, and WS_EX_TOOLWINDOW keeps the window out of the task switcher; the existing
            // style bits are kept by OR-ing.
            SetWindowLong(handle, GWL_EXSTYLE, GetWindowLong(handle, GWL_EXSTYLE) | WS_EX_NOACTIVATE | WS_EX_TOOLWINDOW);

            HwndSource src = HwndSource.FromHwnd(wndHelper.Handle);
            // The hook answers WM_MOUSEACTIVATE as well, because the extended style alone does not
            // stop a click from activating a WPF window.
            src.AddHook(new HwndSourceHook(WndProc));
        }

        // ウィンドウのアクティベートを無効にする
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_MOUSEACTIVATE:
                    // Marking the message handled makes WPF return MA_NOACTIVATE to Windows
                    // instead of calling the default procedure.
                    handled = true;
                    return new System.IntPtr(MA_NOACTIVATE);
                default:
                    // Returning zero with handled left false passes every other message on to WPF.
                    return System.IntPtr.Zero;
            }
        }

        #endregion デリゲートメソッド

        #region 定数

        private const int ANIMATION_TIME = 200;
        private const int IME_ANIMATION_TIME = 150;
        private const int IME_MONITOR_INTERVAL = 200;

        // アクティベートを無効にする
        const int GWL_EXSTYLE = -20;
        const int WS_EX_NOACTIVATE = 0x8000000;
        const int WM_MOUSEACTIVATE = 0x21;
        const int MA_NOACTIVATE = 3;

        // タスクトレイに表示させない
        const int WS_EX_TOOLWINDOW = 0x00000080;

        // IMEがONになっているか調べる
        private const int WM_IME_CONTROL = 0x283;
        private const int IMC_GETOPENSTATUS = 0x05;

        #endregion 定数

        #region 設定用定数

        private System.Windows.Media.Color COLOR_IME_ON = System.Windows.Media.Color.FromArgb(192, 255, 99, 71);
        private System.Windows.Media.Color COLOR_IME_OFF = System.Windows.Media.Color.FromArgb(192, 0, 0, 0);

        #endregion 設定用定数

        #region 修飾用変数

        private bool flag_alphabet;

        #endregion 修飾用変数

        #region グローバル変数

        private ConfigData config;

        private NotifyIcon notify;
        private ToolStripMenuItem windowHideItem;
        private ToolStripMenuItem windowShowItem;
        private ToolStripMenuItem isAutoDecreaseWindowOpacityItem;
        private ToolStripMenuItem alphabetItem;
        private ToolStripMenuItem kanaItem;
        private bool flag_configwindow_show;

        // ウィンドウ移動
        private bool flag_windowmove;
        private System.Windows.Point point_windowmove_start;

        // ウィンドウのサイズ変更
        private bool flag_grip;
        private System.Windows.Point point_grip_start = new System.Windows.Point();
        private System.Windows.Size size_window = new System.Windows.Size();

        // ホールド
        private bool flag_holding;

        // スイングを検出
        private bool flag_swinging;
        private bool flag_onwindow;
        private bool flag_calling;
        private bool flag_called_byhold;
        private DateTime time_swing_start = System.DateTime.MinValue;
        private System.Windows.Point point_swing_start;
        private System.Windows.Point point_swing_previous;
        private bool flag_swing_right;
        private bool flag_swing_left;
        private int count_swing;

        private System.Windows.Media.Matrix hardwareToWpfMatrix;
        private System.Windows.Point point_leftbutton_down;

        // タイマー集
        private DispatcherTimer holdTimer;
        private DispatcherTimer decreaseWindowOpacityTimer;
        private DispatcherTimer decreaseBaseBoardOpacityTimer;
        private DispatcherTimer imeMonitorTimer;

        // マウス監視
        private LowLevelMouseHook mouseHook;

        // IME状態監視
        private bool? flag_ime_on;

        #endregion グローバル変数

        #region Windows関数

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr processId);

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
        public struct GUITHREADINFO
        {
            public int cbSize;
            public int flags;
            public IntPtr hwndActive;
            public IntPtr hwndFocus;
            public IntPtr hwndCapture;
            public IntPtr hwndMenuOwner;
            public IntPtr hwndMoveSize;
            public IntPtr hwndCaret;
            public System.Drawing.Rectangle rcCaret;
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool GetGUIThreadInfo(uint idThread, ref GUITHREADINFO lpgui);

        [System.Runtime.InteropServices.DllImport("imm32.dll")]
        public static extern IntPtr ImmGetDefaultIMEWnd(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        #endregion Windows関数

        #region MainWindow関連イベント

        /// <summary>
        /// MainWindow_Loadedイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.InitializeWindow();
        }

        /// <summary>
        /// MainWindow_Closedイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.FinalizeWindowData();
        }

        /// <summary>
        /// MainWindow・MouseLeftButtonDownイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            flag_windowmove = true;
            point_windowmove_start = e.GetPosition(this);
            this.CaptureMouse();
        }

        /// <summary>
        /// MainWindow・MouseMoveイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (flag_windowmove == true)
            {
                System.Windows.Point point = e.GetPosition(this);
                // Moving the window keeps the grab offset fixed: point is window-relative, so the
                // offset moved since the press is added to the position.
                this.Left += point.X - point_windowmove_start.X;
                this.Top += point.Y - point_windowmove_start.Y;
            }
        }

        /// <summary>
        /// MainWindow・MouseLeftButtonUpイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (flag_windowmove == true)
            {
                flag_windowmove = false;
                this.ReleaseMouseCapture();

                // The position is saved only at the end of a drag, not on every move.
                config.WindowLeft = this.Left;
                config.WindowTop = this.Top;
                SaveConfigData();
            }
        }

        /// <summary>
        /// MainWindow・MouseEnterイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void Window_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // MouseEnter during an animated call is ignored, so flag_onwindow stays false.
            if (flag_calling == true)
            {
                return;
            }

            flag_onwindow = true;
            this.ResetWindowOpacity();
            this.ResetBaseBoardOpacity();
        }

        /// <summary>
        /// MainWindow・MouseLeaveイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void Window_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // MouseLeave without a matching counted enter does nothing, so fade timers start only
            // after a real visit.
            if (flag_onwindow == false)
            {
                return;
            }

            flag_onwindow = false;
            // Leaving the window releases any held toggle key.
            this.baseBoard1.ReleaseToggleKeep();
            // この行がなければホールドタイマーが動作中に横スワイプを行うとトグルキーが解除されない
            if (config.IsAutoDecreaseWindowOpacity == true)
            {
                this.decreaseWindowOpacityTimer.Start();
            }
            if (config.IsAutoDecreaseBaseBoardOpacity == true)
            {
                this.decreaseBaseBoardOpacityTimer.Start();
            }
        }
        #endregion

        #region Grip関連イベント

        /// <summary>
        /// Grip・MouseLeftButtonDownイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void Grip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.flag_grip = true;
            this.point_grip_start = Mouse.GetPosition(this);
            this.size_window = new System.Windows.Size(this.ActualWidth, this.ActualHeight);
            // Handled stops the event reaching the window, whose handler would otherwise start a
            // window move as well.
            e.Handled = true;
            this.grip1.CaptureMouse();
        }

        /// <summary>
        /// Grip・MouseMoveイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void Grip_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.flag_grip == true)
            {
                System.Windows.Point nowPoint = Mouse.GetPosition(this);

                // The new width is the width at drag start plus the pointer's horizontal travel,
                // so the height follows the width and is never set directly.
                AdjustWindowBasedWidth(this.size_window.Width + (nowPoint.X - this.point_grip_start.X));

                e.Handled = true;
            }
        }

        /// <summary>
        /// Grip・MouseLeftButtonUpイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントデータ</param>
        private void Grip_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.flag_grip == true)
            {
                this.flag_grip = false;
                e.Handled = true;
                this.grip1.ReleaseMouseCapture();

                config.WindowWidth = this.ActualWidth;
                config.WindowHeight = this.ActualHeight;
                SaveConfigData();
            }
        }
        #endregion

        private void InitializeWindow()
        {
            // タスクトレイアイコンのセットアップ
            ContextMenuStrip notifyMenu = new ContextMenuStrip();
            ToolStripMenuItem exitItem = new ToolStripMenuItem();
            exitItem.Text = "evvenoを終了する";
            exitItem.Click += delegate(object o, EventArgs ea)
            {
                this.Close();
            };
            this.windowHideItem = new ToolStripMenuItem();
            this.windowHideItem.Text = "ウィンドウを隠す";
            this.windowHideItem.Click += delegate(object o, EventArgs ea)
            {
                this.HideWindow();
            };
            this.alphabetItem = new ToolStripMenuItem();
            this.alphabetItem.Text = "アルファベット表記";
            this.alphabetItem.Click += delegate(object o, EventArgs ea)
            {
                this.ChangeToKana(false);
                this.SaveConfigData();
            };
            this.kanaItem = new ToolStripMenuItem();
            this.kanaItem.Text = "ひらがな表記（IME ON時のみ）";
            this.kanaItem.Click += delegate(object o, EventArgs ea)
            {
                this.ChangeToKana(true);
                this.SaveConfigData();
            };
            this.windowShowItem = new ToolStripMenuItem();
            this.windowShowItem.Text = "ウィンドウを表示する";
            this.windowShowItem.Click += delegate(object o, EventArgs ea)
            {
                this.ResetWindowOpacity();
            };
            ToolStripMenuItem configItem = new ToolStripMenuItem();
            configItem.Text = "設定画面を表示する";
            configItem.Click += delegate(object o, EventArgs ea)
            {
                this.ShowConfigDialog();
            };
            this.isAutoDecreaseWindowOpacityItem = new ToolStripMenuItem();
            this.isAutoDecreaseWindowOpacityItem.Text = "マウスが離れたらウィンドウを透明にする";
            this.isAutoDecreaseWindowOpacityItem.Click += delegate(object o, EventArgs ea)
            {
                if (this.isAutoDecreaseWindowOpacityItem.Checked == false)
                {
                    this.isAutoDecreaseWindowOpacityItem.Checked = true;
                    config.IsAutoDecreaseWindowOpacity = true;
                }
                else
                {
                    this.isAutoDecreaseWindowOpacityItem.Checked = false;
                    this.ResetWindowOpacity();
                    config.IsAutoDecreaseWindowOpacity = false;
                }
                this.SaveConfigData();
            };

            notifyMenu.Items.Add(configItem);
            notifyMenu.Items.Add(this.isAutoDecreaseWindowOpacityItem);
            notifyMenu.Items.Add(new ToolStripSeparator());
            notifyMenu.Items.Add(this.alphabetItem);
            notifyMenu.Items.Add(this.kanaItem);
            notifyMenu.Items.Add(new ToolStripSeparator());
            notifyMenu.Items.Add(this.windowShowItem);
            notifyMenu.Items.Add(this.windowHideItem);
            notifyMenu.Items.Add(new ToolStripSeparator());
            notifyMenu.Items.Add(exitItem);

            this.notify = new NotifyIcon();
            this.notify.Text = @"evveno";
            this.notify.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Environment.GetCommandLineArgs()[0]);
            this.notify.ContextMenuStrip = notifyMenu;
            this.notify.Visible = true;
            this.notify.Click += delegate(object o, EventArgs ee)
            {
                // The tray menu state is refreshed on each click of the icon, since the settings
                // and the opacity can change without the menu being open.
                this.isAutoDecreaseWindowOpacityItem.Checked = config.IsAutoDecreaseWindowOpacity;

                // Only fully transparent counts as hidden, so a partial auto opacity still offers
                // hiding.
                if (this.Opacity == 0)
                {
                    this.windowShowItem.Enabled = true;
                    this.windowHideItem.Enabled = false;
                }
                else
                {
                    this.windowHideItem.Enabled = true;
                    this.windowShowItem.Enabled = false;
                }
            };

            // PresentationSource exists only once the window has an HWND, which is why this runs
            // from Loaded and not from the constructor.
            PresentationSource source = PresentationSource.FromVisual(this);
            CompositionTarget target = source.CompositionTarget;
            // Converts device pixels from the low-level hook and the screen work area into WPF
            // units; for example at 144 DPI the matrix scales by 2/3, so a hook point of 300,150
            // becomes 200,100.
            this.hardwareToWpfMatrix = target.TransformFromDevice;

            this.holdTimer = new DispatcherTimer();
            this.holdTimer.Tick += new EventHandler(HoldCallback);

            this.decreaseWindowOpacityTimer = new DispatcherTimer();
            this.decreaseWindowOpacityTimer.Tick += delegate(object o, EventArgs ea)
            {
                this.decreaseWindowOpacityTimer.Stop();
                this.DecreaseWindowOpacity();
            };

            this.decreaseBaseBoardOpacityTimer = new DispatcherTimer();
            this.decreaseBaseBoardOpacityTimer.Tick += delegate(object o, EventArgs ea)
            {
                this.decreaseBaseBoardOpacityTimer.Stop();
                this.DecreaseBaseBoardOpacity();
            };

            // Config must load after the timers are created, because ReflectConfigData sets their
            // intervals.
            this.InitializeConfigData();

            if (config.IsLaunchWithAutoTransparent == true)
            {
                if (config.IsAutoDecreaseWindowOpacity == true)
                {
                    this.Opacity = config.AutoDecreaseWindowOpacity;
                }
                if (config.IsAutoDecreaseBaseBoardOpacity == true)
                {
                    this.baseBoard1.Opacity = config.AutoDecreaseBaseBoardOpacity;
                }
            }

            // onBorder's brush must exist before ReflectConfigData, since BorderImeOn and
            // BorderImeOff animate its colour in place.
            this.onBorder.BorderBrush = new SolidColorBrush(COLOR_IME_ON);

            this.ReflectConfigDataWithWindowProperty();

            if (config.IsMonitorMouse == true)
            {
                HookStart();
            }

            imeMonitorTimer = new DispatcherTimer();
            imeMonitorTimer.Interval = new TimeSpan(0, 0, 0, 0, IME_MONITOR_INTERVAL);
            imeMonitorTimer.Tick += new EventHandler(ImeMonitorCallback);
            imeMonitorTimer.Start();
        }

        #region 着脱

        private void InitializeConfigData()
        {
            // A failed load also covers the first launch; the defaults below are written back to
            // disk at once.
            config = ConfigData.GetObject("./config.xml");
            if (config.DeserializeConfigData() == false)
            {
                System.Windows.MessageBox.Show("設定を読み込むことができませんでした。\r\n設定を初期化します。（初回起動時には必ず初期化されます）", this.Title + "：設定読み込みエラー");

                config.WindowLeft = this.Left;
                config.WindowTop = this.Top;
                config.WindowWidth = 400;
                // ActualHeight here is the XAML layout height, and
                // ReflectConfigDataWithWindowProperty then recomputes the height from the width
                // anyway.
                config.WindowHeight = this.ActualHeight;
                config.IsUseBackgroundImage = true;
                config.BackgroundImagePath = @".\image\image_on.jpg";
                config.BackgroundColor = System.Windows.Media.Color.FromRgb(255, 255, 255);
                config.BackgroundOpacity = 0.9;
                config.KeyOpacity = 0.75;
                config.IsBackgroundImageUniform = true;
                config.IsMonitorMouse = true;
                config.IsAutoMoveWindow = true;
                config.MoveWindowJudgeTime = 1000;
                config.IsAutoDecreaseWindowOpacity = true;
                // An opacity of 0.0 means the window fully vanishes after the pointer has been
                // away for 750 ms.
                config.AutoDecreaseWindowOpacity = 0.0;
                config.DecreaseWindowOpacityJudgeTime = 750;
                config.IsAutoDecreaseBaseBoardOpacity = true;
                config.AutoDecreaseBaseBoardOpacity = 0.0;
                config.DecreaseBaseBoardOpacityJudgeTime = 100;
                config.IsAutoMoveWindowBySwing = true;
                config.SwingJudgeCount = 1;
                config.IsChangeBackground = true;
                config.BackgroundColor_Off = System.Windows.Media.Color.FromRgb(211, 211, 211);
                config.BackgroundImagePath_Off = @".\image\image_off.jpg";
                config.IsBackgroundImageUniform_Off = true;
                config.IsLaunchWithAutoTransparent = false;
                config.IsUseKanaKey = false;

                SaveConfigData();
            }
        }

        /// <summary>
        /// Window関連のデータを設定から映し出す
        /// </summary>
        private void ReflectConfigDataWithWindowProperty()
        {
            this.Left = config.WindowLeft;
            this.Top = config.WindowTop;

            ReflectConfigData();

            AdjustWindowBasedWidth(config.WindowWidth);
        }

        /// <summary>
        /// 設定を反映する
        /// </summary>
        private void ReflectConfigData()
        {
            this.SetBackground();

            this.onBorder.Background.Opacity = config.BackgroundOpacity;
            this.baseBoard1.SetBaseButtonsOpacity(config.KeyOpacity);

            // Config times are milliseconds and a TimeSpan counts ticks of 100 ns.
            this.holdTimer.Interval = new TimeSpan(config.MoveWindowJudgeTime * TimeSpan.TicksPerMillisecond);
            this.decreaseWindowOpacityTimer.Interval = new TimeSpan(config.DecreaseWindowOpacityJudgeTime * TimeSpan.TicksPerMillisecond);
            this.decreaseBaseBoardOpacityTimer.Interval = new TimeSpan(config.DecreaseBaseBoardOpacityJudgeTime * TimeSpan.TicksPerMillisecond);

            this.ChangeToKana(config.IsUseKanaKey);
        }

        private void FinalizeWindowData()
        {
            try
            {
                // Disposing the tray icon removes it at once, otherwise the icon can stay in the
                // tray after exit; errors here are ignored so closing still finishes.
                this.notify.Dispose();
                if (this.holdTimer.IsEnabled == true)
                {
                    holdTimer.Stop();
                }
            }
            catch
            { }
            return;
        }

        private void SaveConfigData()
        {
            if (config.SerializeConfigData() == false)
            {
                System.Windows.MessageBox.Show("設定を保存することができませんでした。", this.Title + "：設定保存エラー");
            }
        }

        #endregion 着脱

        #region マウスモニター関連

        private void HookStart()
        {
            mouseHook = new LowLevelMouseHook();
            mouseHook.LowLevelMouseHooked += new BELMENIA.Hook.LowLevelMouseHookedEventHandler(MouseHookCallback);
            if (mouseHook.MouseHook() == false)
            {
                System.Windows.MessageBox.Show("マウスモニターを開始できませんでした。\r\nマウスモニターを必要とする機能が無効になります。\r\n無効になる機能は「設定画面-マウスモニター」の項目にて確認して下さい。", this.Title + "：マウスモニターエラー");
            }
        }
        #endregion

        #region 画面制御メソッド

        /// <summary>
        /// タスクトレイアイコンのクリック時の処理
        /// </summary>
        private void NotifyIconClickedCallback()
        {
            if (config.IsAutoDecreaseWindowOpacity == true)
            {
                this.isAutoDecreaseWindowOpacityItem.Checked = true;
            }

            if (this.Opacity == 0)
            {
                this.windowShowItem.Enabled = true;
                this.windowHideItem.Enabled = false;
            }
            else
            {
                this.windowHideItem.Enabled = true;
                this.windowShowItem.Enabled = false;
            }
        }

        /// <summary>
        /// 設定画面を表示する
        /// </summary>
        private void ShowConfigDialog()
        {
            try
            {
                this.flag_configwindow_show = true;

                this.ResetWindowOpacity();
                this.ResetBaseBoardOpacity();

                ConfigWindow configWindow = new ConfigWindow(this);

                // 透明度変更時のみプレビューを行うハンドラの追加
                configWindow.TemporaryBackgroundOpacityChanged += delegate(object o, System.Windows.RoutedPropertyChangedEventArgs<double> e)
                {
                    // IMEがONの時にウィンドウが表示されている場合は背景色変更無効
                    if (config.IsChangeBackground == false || flag_ime_on == true)
                    {
                        // While the IME is on, or when the background does not change with the
                        // IME, the on layer is the visible one, so the preview goes there.
                        this.onBorder.Background.Opacity = e.NewValue;
                    }
                    else
                    {
                        this.offBorder.Background.Opacity = e.NewValue;
                    }
                };
                configWindow.TemporaryKeyOpacityChanged += delegate(object o, System.Windows.RoutedPropertyChangedEventArgs<double> e)
                {
                    this.baseBoard1.SetBaseButtonsTemporaryOpacity(e.NewValue);
                };

                // 設定変更時のアクションを実行
                if (configWindow.ShowDialog() == true)
                {
                    this.SaveConfigData();
                    this.ReflectConfigData();
                }
                // 設定変更がキャンセルされたらコンフィグを読みなおして反映
                else
                {
                    // IMEがONの時にウィンドウが表示されている場合は背景色変更無効
                    if (config.IsChangeBackground == false || flag_ime_on == true)
                    {
                        this.onBorder.Background.Opacity = config.BackgroundOpacity;
                    }
                    else
                    {
                        this.offBorder.Background.Opacity = config.BackgroundOpacity;
                    }
                    this.baseBoard1.SetBaseButtonsOpacity(config.KeyOpacity);
                }

                // After the dialog the window fades straight back to the auto values, because the
                // pointer is taken to be outside the window.
                if (config.IsAutoDecreaseWindowOpacity == true)
                {
                    this.DecreaseWindowOpacity();
                }
                if (config.IsAutoDecreaseBaseBoardOpacity == true)
                {
                    this.DecreaseBaseBoardOpacity();
                }

                this.flag_configwindow_show = false;
            }
            catch (Exception)
            {
                this.flag_configwindow_show = false;
            }
        }

        /// <summary>
        /// Windowの幅をいっぱいに広げる。高さは比率で設定
        /// </summary>
        private void AdjustWindowBasedWidth(double arg_width)
        {
            // Widths below 150 are raised to 150, so a drag of the grip past the left edge cannot
            // shrink or invert the window.
            if (arg_width < 150)
            {
                // 適正値であることを保証
                arg_width = 150;
            }

            // Height is computed from the new Width: ActualWidth still holds the previous width
            // until the next layout pass.
            this.Width = arg_width;
            // Height keeps the board's aspect ratio inside the margins and then adds the margins,
            // both border thicknesses and 2 more; for example width 400 with margin 8, border 2
            // and a 2:1 board gives (400-16)/2+16+4+2 = 214.
            this.Height = ((this.Width - (baseBoard1.Margin.Left + baseBoard1.Margin.Right)) * (baseBoard1.BaseHeight / baseBoard1.BaseWidth))
                + (baseBoard1.Margin.Top + baseBoard1.Margin.Bottom)
                + (onBorder.BorderThickness.Left + onBorder.BorderThickness.Right) + 2;
        }

        /// <summary>
        /// 背景をセットする
        /// </summary>
        private void SetBackground()
        {
            System.Windows.Media.Brush back_on = null;
            System.Windows.Media.Brush back_off = null;

            if (config.IsUseBackgroundImage == true)
            {
                try
                {
                    back_on = new ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new System.Uri(config.BackgroundImagePath, UriKind.RelativeOrAbsolute)));

                    if (config.IsBackgroundImageUniform == true)
                    {
                        ((ImageBrush)back_on).Stretch = System.Windows.Media.Stretch.UniformToFill;
                    }
                    else
                    {
                        ((ImageBrush)back_on).Stretch = System.Windows.Media.Stretch.Fill;
                    }

                    if (config.IsChangeBackground == true)
                    {
                        back_off = new ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new System.Uri(config.BackgroundImagePath_Off, UriKind.RelativeOrAbsolute)));
                        if (config.IsBackgroundImageUniform_Off == true)
                        {
                            ((ImageBrush)back_off).Stretch = System.Windows.Media.Stretch.UniformToFill;
                        }
                        else
                        {
                            ((ImageBrush)back_off).Stretch = System.Windows.Media.Stretch.Fill;
                        }
                    }
                }
                catch (Exception)
                {
                    System.Windows.MessageBox.Show("背景に指定された画像ファイルを読み込むことができませんでした。\r\n背景色を設定します。", this.Title + "：背景ファイル読み込みエラー");
                    // On an image load failure the flag is cleared here, so the solid colour
                    // branch below runs in the same call.
                    config.IsUseBackgroundImage = false;
                }
            }
            if (config.IsUseBackgroundImage == false)
            {
                back_on = new SolidColorBrush(config.BackgroundColor);
                if (config.IsChangeBackground == true)
                {
                    back_off = new SolidColorBrush(config.BackgroundColor_Off);
                }
            }

            this.onBorder.Background = back_on;

            // The brushes are new and have no animated state, so the IME tracker is reset and the
            // next monitor tick reapplies the right background.
            flag_ime_on = null;
            this.offBorder.Background = back_off;
            if (this.offBorder.Background != null)
            {
                // The off background starts hidden, and the IME monitor fades it in when the IME
                // is off.
                this.offBorder.Background.Opacity = 0;
            }
        }

        /// <summary>
        /// 呼出時間が来た時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HoldCallback(object sender, EventArgs e)
        {
            if (holdTimer.IsEnabled == true)
            {
                holdTimer.Stop();
            }

            this.flag_called_byhold = true;
            CallWindow(point_leftbutton_down);
        }

        /// <summary>
        /// 指定した位置を中心にウィンドウを呼び出す
        /// </summary>
        /// <param name="arg_toPoint">指定位置</param>
        private void CallWindow(System.Windows.Point arg_toPoint)
        {
            System.Windows.Point toPoint = hardwareToWpfMatrix.Transform(arg_toPoint);

            // The work area is looked up with device pixels, because Screen uses physical
            // coordinates, and only then converted to WPF units.
            Rectangle scrArea = System.Windows.Forms.Screen.GetWorkingArea(new System.Drawing.Point((int)arg_toPoint.X, (int)arg_toPoint.Y));
            System.Windows.Point lefttop = hardwareToWpfMatrix.Transform(new System.Windows.Point(scrArea.Left, scrArea.Top));
            System.Windows.Point rightbottom = hardwareToWpfMatrix.Transform(new System.Windows.Point(scrArea.Right, scrArea.Bottom));

            // 呼び出すポイントをウィンドウ中央に
            if (0 < toPoint.Y - (this.ActualHeight + 15))
            {
                toPoint.Y -= (this.ActualHeight + 15);
            }
            else
            {
                toPoint.Y += 15;
            }
            // When fewer than the window width plus 100 remain to the right, the window is moved
            // to the left of the point.
            if (rightbottom.X < toPoint.X + (this.ActualWidth + 100))
            {
                toPoint.X -= (this.ActualWidth + 15);
            }

            // ウィンドウがディスプレイからはみ出ないように調整
            if (toPoint.X < lefttop.X)
            {
                toPoint.X = lefttop.X;
            }
            if (toPoint.Y < lefttop.Y)
            {
                toPoint.Y = lefttop.Y;
            }
            if (rightbottom.X < toPoint.X + this.ActualWidth)
            {
                toPoint.X = rightbottom.X - this.ActualWidth;
            }
            if (rightbottom.Y < toPoint.Y + this.ActualHeight)
            {
                toPoint.Y = rightbottom.Y - this.ActualHeight;
            }

            // A hidden window is placed at once, because an animated move would be visible only as
            // the fade-in.
            if (this.Opacity != 0)
            {
                MoveWindow(toPoint);
            }
            else
            {
                this.Left = toPoint.X;
                this.Top = toPoint.Y;
            }

            this.ResetWindowOpacity();
            this.ResetBaseBoardOpacity();
        }

        /// <summary>
        /// マウスフックのコールバック
        /// </summary>
        /// <param name="e">イベントハンドラに渡される各種引数</param>
        public void MouseHookCallback(LowLevelMouseHookedEventArgs e)
        {
            switch (e.MouseMessage)
            {
                // ホイールが回転した
                case MouseMessage.Wheel:
                    if (this.baseBoard1.IsMouseOver == true)
                    {
                        // ホイールの回転方向に対して適切な処理を実行
                        this.baseBoard1.MouseWheelCallback((int)e.WheelData.Direction);
                        e.Cancel = true;
                    }
                    break;
                // 左ボタンが押された
                case MouseMessage.LDown:
                    // Presses on the keyboard itself, or while the settings dialog is open, never
                    // start a hold or a swing.
                    if (this.IsMouseOver == false && this.flag_configwindow_show == false)
                    {
                        // ホールド
                        if (config.IsAutoMoveWindow == true)
                        {
                            this.flag_holding = true;
                            // Hook coordinates are device pixels; CallWindow converts them.
                            this.point_leftbutton_down = new System.Windows.Point(e.MousePoint.X, e.MousePoint.Y);
                            this.holdTimer.Start();
                        }

                        // スイング
                        if (config.IsAutoMoveWindowBySwing == true)
                        {
                            this.flag_swinging = true;
                            this.flag_swing_left = true;
                            this.flag_swing_right = false;
                            this.point_swing_start = new System.Windows.Point(e.MousePoint.X, e.MousePoint.Y);
                            this.point_swing_previous = this.point_swing_start;
                        }
                    }
                    break;
                // 左ボタンから指を離した
                case MouseMessage.LUp:
                    // スイング
                    if (config.IsAutoMoveWindowBySwing == true)
                    {
                        // The window is called only when the button is released after exactly
                        // SwingJudgeCount full swings.
                        if (this.count_swing == config.SwingJudgeCount)
                        {
                            this.CallWindow(new System.Windows.Point(e.MousePoint.X, e.MousePoint.Y));
                        }
                    }

                    // ホールドとスイングをもろもろリセット
                    this.HoldEnd();
                    this.SwingEnd();

                    break;
                // マウスが動いた
                case MouseMessage.Move:
                    // ホールド
                    if (this.flag_holding == true)
                    {
                        // ボタンが押されたのち5ピクセルなんとやら
                        if (this.holdTimer.IsEnabled == true)
                        {
                            // Moving more than 5 pixels from the press point before the hold timer
                            // fires cancels the hold.
                            if (5 < (new System.Windows.Point(e.MousePoint.X, e.MousePoint.Y) - point_leftbutton_down).Length)
                            {
                                this.HoldEnd();
                            }
                        }
                        else if (this.flag_called_byhold == true && this.Opacity == 1)
                        {
                            if (5 < (new System.Windows.Point(e.MousePoint.X, e.MousePoint.Y) - point_leftbutton_down).Length)
                            {
                                this.HoldEnd();
                                if (config.IsAutoDecreaseWindowOpacity == true)
                                {
                                    this.DecreaseWindowOpacity();
                                }
                                if (config.IsAutoDecreaseBaseBoardOpacity == true)
                                {
                                    this.DecreaseBaseBoardOpacity();
                                }
                            }
                        }
                    }

                    // スイング
                    if (this.flag_swinging == true)
                    {
                        // 規定の時間が経過
                        DateTime time_now = DateTime.Now;
                        // MinValue means no timing yet, so the first move starts the one-second
                        // window for the swing.
                        if (this.time_swing_start == System.DateTime.MinValue)
                        {
                            this.time_swing_start = time_now;
                        }
                        else if (1 * 1000 < (time_now - this.time_swing_start).TotalMilliseconds)
                        {
                            this.SwingEnd();
                        }

                        // 上下にふらついた
                        if (10 < Math.Abs(point_swing_start.Y - e.MousePoint.Y))
                        {
                            this.SwingEnd();
                        }

                        // A swing begins with a leftward pass; any rightward step on the first
                        // leftward leg cancels it.
                        if (this.flag_swing_left == true)
                        {
                            // 出発から左へ移動中だったら左へ移動中
                            if (this.count_swing == 0)
                            {
                                // 初回
                                if (point_swing_previous.X < e.MousePoint.X)
                                {
                                    this.SwingEnd();
                                }
                            }
                            else
                            {
                                // 右から左へ進出
                                if (e.MousePoint.X < this.point_swing_start.X && point_swing_previous.X < e.MousePoint.X)
                                {
                                    this.SwingEnd();
                                }
                                else if (this.point_swing_start.X < e.MousePoint.X)
                                {
                                    point_swing_start = new System.Windows.Point(e.MousePoint.X, e.MousePoint.Y);
                                }
                            }

                            // 最深部を超えたらshikoりに
                            if (e.MousePoint.X < this.point_swing_start.X - 25)
                            {
                                if (config.SwingJudgeCount < this.count_swing + 1)
                                {
                                    this.SwingEnd();
                                }
                                else
                                {
                                    this.point_swing_start = new System.Windows.Point(e.MousePoint.X, e.MousePoint.Y);
                                    flag_swing_left = false;
                                    flag_swing_right = true;
                                }
                            }
                        }
                        else if (this.flag_swing_right == true)
                        {
                            // 右から左へ
                            if (this.point_swing_start.X < e.MousePoint.X && e.MousePoint.X < this.point_swing_previous.X)
                            {
                                this.SwingEnd();
                            }
                            // ここ最大翼
                            else if (e.MousePoint.X < this.point_swing_start.X)
                            {
                                point_swing_start = new System.Windows.Point(e.MousePoint.X, e.MousePoint.Y);
                            }

                            // shikori
                            if (this.point_swing_start.X + 25 < e.MousePoint.X)
                            {
                                this.count_swing++;
                                this.time_swing_start = System.DateTime.Now;
                                this.point_swing_start = new System.Windows.Point(e.MousePoint.X, e.MousePoint.Y);
                                this.flag_swing_left = true;
                                this.flag_swing_right = false;
                            }
                        }

                        // The previous point is updated even after SwingEnd on this move, but
                        // nothing reads it until the next press resets it.
                        point_swing_previous = new System.Windows.Point(e.MousePoint.X, e.MousePoint.Y);
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// ホールドの終了処理
        /// </summary>
        private void HoldEnd()
        {
            flag_holding = false;
            this.flag_called_byhold = false;

            if (this.holdTimer.IsEnabled == true)
            {
                this.holdTimer.Stop();
            }
        }

        /// <summary>
        /// スイングの終了処理
        /// </summary>
        private void SwingEnd()
        {
            this.flag_swinging = false;
            this.flag_swing_left = false;
            this.flag_swing_right = false;
            this.count_swing = 0;
            // Resetting the time to MinValue makes the next swing start its timer on its first
            // move.
            this.time_swing_start = System.DateTime.MinValue;
        }

        /// <summary>
        /// IMEの状態をモニターするメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImeMonitorCallback(object sender, EventArgs e)
        {
            // A Tick already queued can still arrive after Stop, so the enabled state is checked
            // first.
            if (imeMonitorTimer.IsEnabled == false)
            {
                return;
            }
            // Polling stops while the window is hidden or the settings dialog is open, so the
            // dialog's opacity preview is not overwritten by IME transitions.
            if (this.Opacity == 0 || flag_configwindow_show == true)
            {
                return;
            }

            IntPtr hWnd = GetForegroundWindow();
            uint id = GetWindowThreadProcessId(hWnd, System.IntPtr.Zero);

            GUITHREADINFO stInfo = new GUITHREADINFO();
            stInfo.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(stInfo);
            GetGUIThreadInfo(id, ref stInfo);

            // Asks the IME window of the focused control in the foreground thread whether the IME
            // is open; only a result of exactly 1 counts as on, so a zero focus handle or a failed
            // call reads as off.
            bool isIMEOn = SendMessage(ImmGetDefaultIMEWnd(stInfo.hwndFocus), WM_IME_CONTROL, IMC_GETOPENSTATUS, 0) == (IntPtr)1;
            if (isIMEOn == true)
            {
                // flag_ime_on is null after SetBackground, which forces the next tick to replay
                // the border, background and button effects even if the IME state did not change.
                if (flag_ime_on == null || flag_ime_on == false)
                {
                    flag_ime_on = true;
                    BorderImeOn();
                    // ウィンドウ表示時に制御する
                    if (config.IsChangeBackground == true && this.onBorder.Background.Opacity == 0)
                    {
                        BackgroundImeOn();
                    }

                    this.baseBoard1.ImeButtonEffect(true);
                }

                // This runs on every tick, not only on a change, so kana labels follow the IME
                // even after the board was switched to alphabet by other means.
                if (config.IsUseKanaKey == true && baseBoard1.IsAlphabet == true)
                {
                    baseBoard1.IsAlphabet = false;
                }
            }
            else
            {
                if (flag_ime_on == null || flag_ime_on == true)
                {
                    flag_ime_on = false;
                    BorderImeOff();
                    // ウィンドウ表示時に制御する
                    if (config.IsChangeBackground == true && this.offBorder.Background.Opacity == 0)
                    {
                        BackgroundImeOff();
                    }

                    this.baseBoard1.ImeButtonEffect(false);
                }

                if (config.IsUseKanaKey == true && baseBoard1.IsAlphabet == false)
                {
                    baseBoard1.IsAlphabet = true;
                }
            }

        }

        /// <summary>
        /// ひらがな表記に変更する
        /// </summary>
        private void ChangeToKana(bool arg_flag_kana)
        {
            this.kanaItem.Checked = arg_flag_kana;
            // The two menu items are kept mutually exclusive.
            this.alphabetItem.Checked = !kanaItem.Checked;

            config.IsUseKanaKey = arg_flag_kana;

            this.baseBoard1.IsAlphabet = !arg_flag_kana;

            // flag_alphabet mirrors the board's setting but is not read in this class.
            this.flag_alphabet = !arg_flag_kana;
        }

        /// <summary>
        /// ウィンドウの透明度を元に戻す
        /// </summary>
        private void IncreaseWindowOpacity()
        {
            DoubleAnimation animation = new DoubleAnimation(1, new TimeSpan(0, 0, 0, 0, ANIMATION_TIME));
            // FillBehavior.Stop lets later direct writes to Opacity take effect; the handler below
            // keeps the end value.
            animation.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            animation.Completed += delegate(System.Object o, EventArgs ea)
            {
                this.Opacity = 1;
            };
            this.BeginAnimation(System.Windows.Window.OpacityProperty, animation);
        }

        /// <summary>
        /// ウィンドウの透明度をconfigで指定した値まで減少
        /// </summary>
        private void DecreaseWindowOpacity()
        {
            DoubleAnimation animation = new DoubleAnimation(config.AutoDecreaseWindowOpacity, new TimeSpan(0, 0, 0, 0, ANIMATION_TIME));
            animation.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            animation.Completed += delegate(System.Object o, EventArgs ea)
            {
                this.Opacity = config.AutoDecreaseWindowOpacity;
            };
            this.BeginAnimation(System.Windows.Window.OpacityProperty, animation);
        }

        /// <summary>
        /// ウィンドウの透明度をオート（動いているなら元に戻す。止まってたら控えめに）
        /// </summary>
        private void ResetWindowOpacity()
        {
            // Toggling Topmost raises the window above other topmost windows again, which is
            // skipped when the pointer is already over it.
            if (this.IsMouseOver == false)
            {
                this.Topmost = false;
                this.Topmost = true;
            }

            // If a fade-out is still waiting, stopping it is enough, because the window has not
            // faded yet; only otherwise is the fade-in started.
            if (decreaseWindowOpacityTimer.IsEnabled == true)
            {
                decreaseWindowOpacityTimer.Stop();
            }
            else
            {
                this.IncreaseWindowOpacity();
            }
        }

        /// <summary>
        /// キーボードの透明度を元に戻す
        /// </summary>
        private void IncreaseBaseBoardOpacity()
        {
            DoubleAnimation animation = new DoubleAnimation(1, new TimeSpan(0, 0, 0, 0, ANIMATION_TIME));
            // With no FillBehavior.Stop this animation holds the board's opacity, and the next
            // BeginAnimation replaces it.
            this.baseBoard1.BeginAnimation(System.Windows.UIElement.OpacityProperty, animation);
        }

        /// <summary>
        /// キーボードの透明度を元に戻す
        /// </summary>
        private void DecreaseBaseBoardOpacity()
        {
            DoubleAnimation animation = new DoubleAnimation(config.AutoDecreaseBaseBoardOpacity, new TimeSpan(0, 0, 0, 0, ANIMATION_TIME));
            this.baseBoard1.BeginAnimation(System.Windows.UIElement.OpacityProperty, animation);
        }

        /// <summary>
        /// キーボードの透明度をオート
        /// </summary>
        private void ResetBaseBoardOpacity()
        {
            if (decreaseBaseBoardOpacityTimer.IsEnabled == true)
            {
                decreaseBaseBoardOpacityTimer.Stop();
            }
            else
            {
                this.IncreaseBaseBoardOpacity();
            }
        }

        /// <summary>
        /// 指定した座標にウィンドウを移動させる
        /// </summary>
        /// <param name="arg_point">指定座標</param>
        private void MoveWindow(System.Windows.Point arg_point)
        {
            // flag_calling blocks Window_MouseEnter while the window slides under the pointer, so
            // the move does not count as the user entering the window.
            this.flag_calling = true;

            DoubleAnimation daLeft = new DoubleAnimation(arg_point.X, new TimeSpan(0, 0, 0, 0, 100));
            daLeft.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            // FillBehavior.Stop drops the animated value when the animation completes, so the
            // final value is written to the local property here; without it the window would jump
            // back.
            daLeft.Completed += delegate(System.Object o, EventArgs ea)
            {
                this.Left = arg_point.X;
                // Either of the two animations clears the flag, and both run for the same 100 ms.
                this.flag_calling = false;
            };
            this.BeginAnimation(System.Windows.Window.LeftProperty, daLeft);

            DoubleAnimation daTop = new DoubleAnimation(arg_point.Y, new TimeSpan(0, 0, 0, 0, 100));
            daTop.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            daTop.Completed += delegate(System.Object o, EventArgs ea)
            {
                this.Top = arg_point.Y;
                this.flag_calling = false;
            };
            this.BeginAnimation(System.Windows.Window.TopProperty, daTop);
        }

        /// <summary>
        /// 窓をHideする
        /// </summary>
        private void HideWindow()
        {
            DoubleAnimation animation = new DoubleAnimation(0, new TimeSpan(0, 0, 0, 0, ANIMATION_TIME));
            animation.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            animation.Completed += delegate(System.Object o, EventArgs ea)
            {
                this.Opacity = 0;
            };
            this.BeginAnimation(System.Windows.Window.OpacityProperty, animation);
        }

        /// <summary>
        /// IMEがONになったときの背景色の処理
        /// </summary>
        private void BackgroundImeOn()
        {
            DoubleAnimation daOn = new DoubleAnimation(config.BackgroundOpacity, new TimeSpan(0, 0, 0, 0, IME_ANIMATION_TIME));
            daOn.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            daOn.Completed += delegate(System.Object o, EventArgs ea)
            {
                this.onBorder.Background.Opacity = config.BackgroundOpacity;
            };
            this.onBorder.Background.BeginAnimation(System.Windows.Media.Brush.OpacityProperty, daOn);

            if (this.offBorder.Background != null)
            {
                DoubleAnimation daOff = new DoubleAnimation(0.0, new TimeSpan(0, 0, 0, 0, IME_ANIMATION_TIME));
                daOff.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
                daOff.Completed += delegate(System.Object o, EventArgs ea)
                {
                    this.offBorder.Background.Opacity = 0.0;
                };
                this.offBorder.Background.BeginAnimation(System.Windows.Media.Brush.OpacityProperty, daOff);
            }
        }

        /// <summary>
        /// IMEがOFFになったときの背景色の処理
        /// </summary>
        private void BackgroundImeOff()
        {
            DoubleAnimation daOn = new DoubleAnimation(0.0, new TimeSpan(0, 0, 0, 0, IME_ANIMATION_TIME));
            daOn.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            daOn.Completed += delegate(System.Object o, EventArgs ea)
            {
                this.onBorder.Background.Opacity = 0.0;
            };
            this.onBorder.Background.BeginAnimation(System.Windows.Media.Brush.OpacityProperty, daOn);

            if (this.offBorder.Background != null)
            {
                DoubleAnimation daOff = new DoubleAnimation(config.BackgroundOpacity, new TimeSpan(0, 0, 0, 0, IME_ANIMATION_TIME));
                daOff.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
                daOff.Completed += delegate(System.Object o, EventArgs ea)
                {
                    this.offBorder.Background.Opacity = config.BackgroundOpacity;
                };
                this.offBorder.Background.BeginAnimation(System.Windows.Media.Brush.OpacityProperty, daOff);
            }
        }

        /// <summary>
        /// IMEがONになったときの縁取り色の処理
        /// </summary>
        private void BorderImeOn()
        {
            ColorAnimation animation = new ColorAnimation(COLOR_IME_ON, new TimeSpan(0, 0, 0, 0, IME_ANIMATION_TIME));
            this.onBorder.BorderBrush.BeginAnimation(System.Windows.Media.SolidColorBrush.ColorProperty, animation);
        }

        /// <summary>
        /// IMEがOFFになったときの縁取り色の処理
        /// </summary>
        private void BorderImeOff()
        {
            ColorAnimation animation = new ColorAnimation(COLOR_IME_OFF, new TimeSpan(0, 0, 0, 0, IME_ANIMATION_TIME));
            this.onBorder.BorderBrush.BeginAnimation(System.Windows.Media.SolidColorBrush.ColorProperty, animation);
        }
        #endregion
    }
}
