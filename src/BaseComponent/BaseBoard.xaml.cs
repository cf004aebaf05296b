/*
 * Builds an on-screen keyboard: a fixed table of WPF Keys becomes a grid of BaseButton controls on
 * baseCanvas, each labelled and coloured by key, plus Up and Enter buttons placed separately. The
 * constructor runs setup in a fixed order: it creates the buttons and fills baseButtonsDic, adds
 * Up and Enter, colours the buttons, hooks every Clicked event to BaseButtonClickCallback, then
 * lays them out with AssignBaseButtons, which also sets baseWidth and baseHeight. A clicked button
 * becomes a KeyInput call, with any toggled Shift, Ctrl, Alt or Win buttons sent as modifiers;
 * those toggles are then released unless their keep flag holds them. The mouse handlers add a
 * second mode: a right press or a wheel step clicks Space or an arrow and moves the Enter button
 * under the pointer (flag_enter). In that mode a left press on the control clicks Enter, and
 * moving the pointer more than 5 units from where the mode began ends it.
 */
using BELMENIA.BaseComponent;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace BELMENIA.BaseComponent
{
    /// <summary>
    /// BaseBoard.xaml の相互作用ロジック
    /// </summary>
    public partial class BaseBoard : UserControl
    {
        /// <summary>
        /// Gap between buttons and around the board, as a fraction of button height; with the
        /// height used in InitializeBaseBoard the gap is about 1.575 units.
        /// </summary>
        private const double MARGIN_RATIO = 0.05;

        /// <summary>
        /// Layout table with one inner array per row, left to right; AssignBaseButtons places
        /// buttons in exactly this order, and it places Enter after the last key of row 3 and Up
        /// over the key after Key.Left, so editing rows 3 and 5 also moves those two.
        /// </summary>
        private Key[][] baseKeys;
        /// <summary>
        /// Buttons stored at the same row and column indices as baseKeys.
        /// </summary>
        private BaseButton[][] baseButtons;
        /// <summary>
        /// Every button by its Key, including Up and Return, which are not in baseKeys; the other
        /// methods reach buttons through it. Entries are assigned by indexer, so a Key listed twice
        /// would keep only the later button here while both stay on the canvas.
        /// </summary>
        private Dictionary<Key, BaseButton> baseButtonsDic;

        /// <summary>
        /// Board size in canvas units, worked out by AssignBaseButtons from the laid-out rows;
        /// BaseWidth is also the divisor in SetEnterFlag's scale ratio.
        /// </summary>
        private double baseWidth;
        private double baseHeight;

        /// <summary>
        /// flag_enter is true while the Enter button follows the pointer and is set only through
        /// SetEnterFlag; flag_shift and flag_alphabet hold the last values pushed to the buttons
        /// through IsShift and IsAlphabet.
        /// </summary>
        private bool flag_enter;
        private bool flag_shift;
        private bool flag_alphabet;

        /// <summary>
        /// Pointer position relative to this control at the moment enter mode started;
        /// UserControl_MouseMove measures distance from it in that same coordinate space.
        /// </summary>
        private Point point_enter_move = new Point();  // 手離れ位置判定に使う座標格納用

        // プロパティ
        public double BaseWidth { get { return baseWidth; } set { baseWidth = value; } }
        public double BaseHeight { get { return baseHeight; } set { baseHeight = value; } }
        /// <summary>
        /// Setting stores the flag and copies it to every button in baseButtonsDic, Up and Enter
        /// included; the getter returns the stored value and does not read any button.
        /// </summary>
        public bool IsShift
        {
            get { return flag_shift; }
            set
            {
                flag_shift = value;

                foreach (KeyValuePair<Key, BaseButton> kvp in baseButtonsDic)
                {
                    kvp.Value.IsShift = flag_shift;
                }
            }
        }
        /// <summary>
        /// Same pattern as IsShift for the alphabet flag; nothing in this class assigns it, so only
        /// outside callers change it.
        /// </summary>
        public bool IsAlphabet
        {
            get { return flag_alphabet; }
            set
            {
                flag_alphabet = value;

                foreach (KeyValuePair<Key, BaseButton> kvp in baseButtonsDic)
                {
                    kvp.Value.IsAlphabet = flag_alphabet;
                }
            }
        }

        /// <summary>
        /// InitializeComponent must run first because InitializeBaseBoard adds buttons to
        /// baseCanvas, a named XAML element that exists only after that call.
        /// </summary>
        public BaseBoard()
        {
            InitializeComponent();

            InitializeBaseBoard();
        }

        // コンストラクタ内初期化処理
        private void InitializeBaseBoard()
        {
            #region キー定義

            // Six rows from top to bottom, holding 14, 15, 13, 13, 12 and 11 keys: Escape with the
            // function keys, the digit row, the three letter rows, and the bottom row with Space
            // and Left, Down, Right.
            baseKeys = new Key[6][];
            baseKeys[0] = new Key[]
            {
                Key.Escape, Key.F1, Key.F2, Key.F3, Key.F4, Key.F5, Key.F6, Key.F7, Key.F8, Key.F9, Key.F10, Key.F11, Key.F12, Key.Delete
            };
            baseKeys[1] = new Key[]
            {
                Key.HanjaMode, Key.D1, Key.D2, Key.D3, Key.D4, Key.D5, Key.D6, Key.D7, Key.D8, Key.D9, Key.D0, Key.OemMinus, Key.Oem7, Key.Oem5, Key.Back
            };
            baseKeys[2] = new Key[]
            {
                Key.Tab, Key.Q, Key.W, Key.E, Key.R, Key.T, Key.Y, Key.U, Key.I, Key.O, Key.P, Key.Oem3, Key.Oem4
            };
            baseKeys[3] = new Key[]
            {
                Key.Capital, Key.A, Key.S, Key.D, Key.F, Key.G, Key.H, Key.J, Key.K, Key.L, Key.OemPlus, Key.Oem1, Key.Oem6
            };
            baseKeys[4] = new Key[]
            {
                Key.LeftShift, Key.Z, Key.X, Key.C, Key.V, Key.B, Key.N, Key.M, Key.OemComma, Key.OemPeriod, Key.Oem2, Key.Oem102
            };
            baseKeys[5] = new Key[]
            {
                Key.LeftCtrl, Key.LWin, Key.LeftAlt, Key.ImeNonConvert, Key.Space, Key.ImeConvert, Key.KanaMode, Key.Apps, Key.Left, Key.Down, Key.Right
            };

            #endregion

            baseButtons = new BaseButton[baseKeys.Length][];
            baseButtonsDic = new Dictionary<Key, BaseButton>();

            // For each table entry the loop creates the button, gives it its virtual-key code,
            // records it in both lookup structures, adds it to the canvas and sets its labels;
            // positions are assigned later by AssignBaseButtons.
            for (int i = 0; i < baseKeys.Length; i++)
            {
                baseButtons[i] = new BaseButton[baseKeys[i].Length];

                for (int j = 0; j < baseKeys[i].Length; j++)
                {
                    BaseButton button = new BaseButton();
                    // KeyInterop maps the WPF Key to its Windows virtual-key code;
                    // BaseButtonClickCallback hands this code to KeyInput, and the default branch
                    // below reads the same code to choose labels.
                    button.VirtualKey = (UInt16)KeyInterop.VirtualKeyFromKey(baseKeys[i][j]);
                    baseButtons[i][j] = button;
                    baseButtonsDic[baseKeys[i][j]] = button;
                    baseCanvas.Children.Add(button);

                    #region キー表示部分
                    // Keys with fixed labels are handled by name, and some of these cases also set
                    // AspectRatio or make the button a toggle; keys without a case fall to
                    // default, which derives labels from the virtual-key code.
                    switch (baseKeys[i][j])
                    {
                        case Key.Escape:
                            button.Text = "Esc";
                            break;
                        case Key.Delete:
                            button.Text = "Del";
                            break;
                        case Key.HanjaMode:
                            button.Text = "IME";
                            break;
                        case Key.Tab:
                            button.Text = "Tab";
                            button.AspectRatio = 0.75;
                            break;
                        case Key.Back:
                            button.Text = "⇦";
                            break;
                        case Key.Capital:
                            button.Text = "Caps";
                            button.AspectRatio = 0.6;
                            break;
                        case Key.ImeNonConvert:
                            button.Text = "無変換";
                            break;
                        case Key.Space:
                            button.Text = " ";
                            button.AspectRatio = 0.2;
                            break;
                        case Key.ImeConvert:
                            button.Text = "変換";
                            button.AspectRatio = 0.9;
                            break;
                        case Key.KanaMode:
                            button.Text = "かな";
                            button.AspectRatio = 0.9;
                            break;
                        case Key.Left:
                            button.Text = "←";
                            break;
                        case Key.Down:
                            button.Text = "↓";
                            break;
                        case Key.Right:
                            button.Text = "→";
                            break;

                        // Symbol keys carry four labels: Text, ShiftText, KanaText and
                        // KanaShiftText; where the kana has no shifted form, both kana labels are
                        // the same.
                        case Key.OemMinus:
                            button.Text = "-";
                            button.ShiftText = "=";
                            button.KanaText = "ほ";
                            button.KanaShiftText = "ほ";
                            break;
                        case Key.Oem7:
                            button.Text = "^";
                            button.ShiftText = "~";
                            button.KanaText = "へ";
                            button.KanaShiftText = "へ";
                            break;
                        case Key.Oem5:
                            button.Text = "\\";
                            button.ShiftText = "|";
                            button.KanaText = "ー";
                            button.KanaShiftText = "ー";
                            break;
                        case Key.Oem3:
                            button.Text = "@";
                            button.ShiftText = "`";
                            button.KanaText = "゛";
                            button.KanaShiftText = "゛";
                            break;
                        case Key.Oem4:
                            button.Text = "[";
                            button.ShiftText = "{";
                            button.KanaText = "゜";
                            button.KanaShiftText = "「";
                            break;
                        case Key.OemPlus:
                            button.Text = ";";
                            button.ShiftText = "+";
                            button.KanaText = "れ";
                            button.KanaShiftText = "れ";
                            break;
                        case Key.Oem1:
                            button.Text = ":";
                            button.ShiftText = "*";
                            button.KanaText = "け";
                            button.KanaShiftText = "け";
                            break;
                        case Key.Oem6:
                            button.Text = "]";
                            button.ShiftText = "}";
                            button.KanaText = "む";
                            button.KanaShiftText = "」";
                            break;

                        // LeftShift is a toggle whose ToggleClicked handler reads that button's
                        // own IsToggled and assigns it to IsShift, so each toggle pushes the shift
                        // state to every button.
                        case Key.LeftShift:
                            button.Text = "Shift";
                            button.AspectRatio = 0.5;
                            button.IsToggleButton = true;
                            button.ToggleClicked += (o, ea) =>
                            {
                                IsShift = baseButtonsDic[Key.LeftShift].IsToggled;
                            };
                            break;
                        case Key.OemComma:
                            button.Text = ",";
                            button.ShiftText = "<";
                            button.KanaText = "ね";
                            button.KanaShiftText = "、";
                            break;
                        case Key.OemPeriod:
                            button.Text = ".";
                            button.ShiftText = ">";
                            button.KanaText = "る";
                            button.KanaShiftText = "。";
                            break;
                        case Key.Oem2:
                            button.Text = "/";
                            button.ShiftText = "?";
                            button.KanaText = "め";
                            button.KanaShiftText = "・";
                            break;
                        case Key.Oem102:
                            button.Text = "＼";
                            button.ShiftText = "_";
                            button.KanaText = "ろ";
                            button.KanaShiftText = "ろ";
                            break;
                        case Key.RightShift:
                            button.Text = "Shift";
                            button.AspectRatio = 0.5;
                            button.IsToggleButton = true;
                            break;
                        case Key.LeftCtrl:
                            button.Text = "Ctrl";
                            button.AspectRatio = 0.9;
                            button.IsToggleButton = true;
                            break;
                        case Key.LWin:
                            button.Text = "Win";
                            button.IsToggleButton = true;
                            break;
                        case Key.LeftAlt:
                            button.Text = "Alt";
                            button.AspectRatio = 0.9;
                            button.IsToggleButton = true;
                            break;
                        case Key.RightAlt:
                            button.Text = "Alt";
                            button.AspectRatio = 0.9;
                            button.IsToggleButton = true;
                            break;
                        case Key.Apps:
                            button.Text = "App";
                            break;
                        case Key.RightCtrl:
                            button.Text = "Ctrl";
                            button.AspectRatio = 0.9;
                            button.IsToggleButton = true;
                            break;

                        // Labels come from the virtual-key code in three ranges: digits 0x30–0x39,
                        // letters 0x41–0x5A and function keys 0x70–0x87; a key outside all three
                        // gets no label here.
                        default:
                            UInt16 vc = (UInt16)KeyInterop.VirtualKeyFromKey(baseKeys[i][j]);
                            // バーチャルキーが数値と一致
                            if (0x30 <= vc && vc <= 0x39)
                            {
                                // Example: Key.D7 has code 0x37, so Text is 0x37 − 0x30 = 7, shown
                                // as "7"; the inner switch then adds the shift and kana labels.
                                button.Text = (vc - 0x30).ToString();

                                switch (baseKeys[i][j])
                                {
                                    case Key.D1:
                                        button.ShiftText = "!";
                                        button.KanaText = "ぬ";
                                        button.KanaShiftText = "ぬ";
                                        break;
                                    case Key.D2:
                                        button.ShiftText = "\"";
                                        button.KanaText = "ふ";
                                        button.KanaShiftText = "ふ";
                                        break;
                                    case Key.D3:
                                        button.ShiftText = "#";
                                        button.KanaText = "あ";
                                        button.KanaShiftText = "ぁ";
                                        break;
                                    case Key.D4:
                                        button.ShiftText = "$";
                                        button.KanaText = "う";
                                        button.KanaShiftText = "ぅ";
                                        break;
                                    case Key.D5:
                                        button.ShiftText = "%";
                                        button.KanaText = "え";
                                        button.KanaShiftText = "ぇ";
                                        break;
                                    case Key.D6:
                                        button.ShiftText = "&";
                                        button.KanaText = "お";
                                        button.KanaShiftText = "ぉ";
                                        break;
                                    case Key.D7:
                                        button.ShiftText = "'";
                                        button.KanaText = "や";
                                        button.KanaShiftText = "ゃ";
                                        break;
                                    case Key.D8:
                                        button.ShiftText = "(";
                                        button.KanaText = "ゆ";
                                        button.KanaShiftText = "ゅ";
                                        break;
                                    case Key.D9:
                                        button.ShiftText = ")";
                                        button.KanaText = "よ";
                                        button.KanaShiftText = "ょ";
                                        break;
                                    case Key.D0:
                                        button.ShiftText = "";
                                        button.KanaText = "わ";
                                        button.KanaShiftText = "を";
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // バーチャルキーがアルファベットと一致
                            else if (0x41 <= vc && vc <= 0x5A)
                            {
                                // A letter Key's name is its upper-case letter, so for Key.Q
                                // ShiftText is "Q" and Text becomes "q".
                                button.ShiftText = baseKeys[i][j].ToString();
                                button.Text = button.ShiftText.ToLower();

                                // Kana labels are chosen by code, from 0x41 for A through 0x5A for
                                // Z.
                                switch (vc)
                                {
                                    case 0x41:
                                        button.KanaText = "ち";
                                        button.KanaShiftText = "ち";
                                        break;
                                    case 0x42:
                                        button.KanaText = "こ";
                                        button.KanaShiftText = "こ";
                                        break;
                                    case 0x43:
                                        button.KanaText = "そ";
                                        button.KanaShiftText = "そ";
                                        break;
                                    case 0x44:
                                        button.KanaText = "し";
                                        button.KanaShiftText = "し";
                                        break;
                                    case 0x45:
                                        button.KanaText = "い";
                                        button.KanaShiftText = "ぃ";
                                        break;
                                    case 0x46:
                                        button.KanaText = "は";
                                        button.KanaShiftText = "は";
                                        break;
                                    case 0x47:
                                        button.KanaText = "き";
                                        button.KanaShiftText = "き";
                                        break;
                                    case 0x48:
                                        button.KanaText = "く";
                                        button.KanaShiftText = "く";
                                        break;
                                    case 0x49:
                                        button.KanaText = "に";
                                        button.KanaShiftText = "に";
                                        break;
                                    case 0x4A:
                                        button.KanaText = "ま";
                                        button.KanaShiftText = "ま";
                                        break;
                                    case 0x4B:
                                        button.KanaText = "の";
                                        button.KanaShiftText = "の";
                                        break;
                                    case 0x4C:
                                        button.KanaText = "り";
                                        button.KanaShiftText = "り";
                                        break;
                                    case 0x4D:
                                        button.KanaText = "も";
                                        button.KanaShiftText = "も";
                                        break;
                                    case 0x4E:
                                        button.KanaText = "み";
                                        button.KanaShiftText = "み";
                                        break;
                                    case 0x4F:
                                        button.KanaText = "ら";
                                        button.KanaShiftText = "ら";
                                        break;
                                    case 0x50:
                                        button.KanaText = "せ";
                                        button.KanaShiftText = "せ";
                                        break;
                                    case 0x51:
                                        button.KanaText = "た";
                                        button.KanaShiftText = "た";
                                        break;
                                    case 0x52:
                                        button.KanaText = "す";
                                        button.KanaShiftText = "す";
                                        break;
                                    case 0x53:
                                        button.KanaText = "と";
                                        button.KanaShiftText = "と";
                                        break;
                                    case 0x54:
                                        button.KanaText = "か";
                                        button.KanaShiftText = "か";
                                        break;
                                    case 0x55:
                                        button.KanaText = "な";
                                        button.KanaShiftText = "な";
                                        break;
                                    case 0x56:
                                        button.KanaText = "ひ";
                                        button.KanaShiftText = "ひ";
                                        break;
                                    case 0x57:
                                        button.KanaText = "て";
                                        button.KanaShiftText = "て";
                                        break;
                                    case 0x58:
                                        button.KanaText = "さ";
                                        button.KanaShiftText = "さ";
                                        break;
                                    case 0x59:
                                        button.KanaText = "ん";
                                        button.KanaShiftText = "ん";
                                        break;
                                    case 0x5A:
                                        button.KanaText = "つ";
                                        button.KanaShiftText = "っ";
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // ファンクションキーの場合は2段式にする
                            else if (0x70 <= vc && vc <= 0x87)
                            {
                                // Text starts as the Key name, for example "F5".
                                button.Text = baseKeys[i][j].ToString();

                                // Codes up to 0x78 are F1–F9; their one-digit names get an ASCII
                                // space before and a full-width space after, while F10 and above
                                // keep the bare name.
                                if (vc <= 0x78)
                                {
                                    button.Text = " " + button.Text + "　";
                                }
                            }

                            break;
                    }
                    #endregion
                }
            }

            #region 追加キー定義
            // 上向きキー
            BaseButton upButton = new BaseButton();
            // Up and Enter are not in baseKeys, so they are created here, added to the dictionary
            // and the canvas, and positioned by hand at the end of AssignBaseButtons instead of by
            // the row loop.
            baseButtonsDic[Key.Up] = upButton;
            upButton.VirtualKey = (UInt16)KeyInterop.VirtualKeyFromKey(Key.Up);
            upButton.Text = "↑";

            // 決定キー
            BaseButton enterButton = new BaseButton();
            // Enter is the button that SetEnterFlag moves and that the left-press handler clicks
            // while enter mode is on.
            baseButtonsDic[Key.Return] = enterButton;
            enterButton.VirtualKey = (UInt16)KeyInterop.VirtualKeyFromKey(Key.Return);
            enterButton.Text = "Enter";
            enterButton.AspectRatio = 1.3;

            // 追加キーをキャンバスに配置
            baseCanvas.Children.Add(baseButtonsDic[Key.Up]);
            baseCanvas.Children.Add(baseButtonsDic[Key.Return]);
            #endregion

            #region 特殊色設定

            // 色変更対象キー
            Key[] greyKeys = new Key[]
            {
                Key.F1, Key.F2, Key.F3, Key.F4, Key.F5, Key.F6, Key.F7, Key.F8, Key.F9, Key.F10, Key.F11, Key.F12, Key.Escape, Key.Tab, Key.Capital, Key.LeftShift, Key.LeftCtrl, Key.LWin, Key.LeftAlt,
                Key.ImeNonConvert, Key.ImeConvert, Key.KanaMode, Key.Apps
            };
            Key[] lightSalmonKeys = new Key[]
            {
                Key.Up, Key.Down, Key.Left, Key.Right
            };
            Key[] lightCoralKeys = new Key[]
            {
                Key.Return, Key.Back, Key.Delete, Key.HanjaMode
            };

            // 色分け
            foreach (Key value in greyKeys)
            {
                // Each colour list is checked against the dictionary, so a listed key without a
                // button is skipped instead of throwing; Up and Return get colours because they
                // were added above.
                if (baseButtonsDic.ContainsKey(value))
                {
                    baseButtonsDic[value].BackgroundColor = Colors.DarkGray;
                }
            }
            foreach (Key value in lightSalmonKeys)
            {
                if (baseButtonsDic.ContainsKey(value))
                {
                    baseButtonsDic[value].BackgroundColor = Colors.LightSalmon;
                }
            }
            foreach (Key value in lightCoralKeys)
            {
                if (baseButtonsDic.ContainsKey(value))
                {
                    baseButtonsDic[value].BackgroundColor = Colors.LightCoral;
                }
            }
            #endregion

            // コールバック登録
            foreach (KeyValuePair<Key, BaseButton> kvp in baseButtonsDic)
            {
                // Registered after Up and Enter are added, so every button, the extra keys
                // included, reports its clicks to BaseButtonClickCallback.
                kvp.Value.Clicked += BaseButtonClickCallback;
            }

            // With six rows and a gap of 0.05 × height above each row and below the last, the
            // board height is 6h + 7 × 0.05h = 6.35h; this h equals 200 / 6.35, so baseHeight
            // comes out as 200.
            double baseButtonHeight = 31.49606299212598;

            AssignBaseButtons(baseButtonHeight);
        }

        /// <summary>
        /// Places the row buttons left to right with a gap between them, places Up and Enter from
        /// positions recorded during that pass, and sizes baseCanvas to the result. baseWidth is
        /// only ever raised here, so it ends up as the widest row.
        /// </summary>
        private void AssignBaseButtons(double arg_height)
        {
            BaseButton baseButton;

            double leftX = 0;
            double enterX = 0;

            for (int y = 0; y < baseKeys.Length; y++)
            {
                // Each row starts one gap in from the left edge.
                double X = arg_height * MARGIN_RATIO;
                // A row's top is one gap for each boundary above it plus the heights of the rows
                // above: with h ≈ 31.496 and a gap of ≈ 1.575, row 0 sits at 1.575 and row 1 at 2
                // × 1.575 + 31.496 ≈ 34.646.
                double Y = (y + 1) * (arg_height * MARGIN_RATIO) + y * arg_height;

                if (y == baseKeys.Length - 1)
                {
                    // Bottom of the last row plus one gap; for row 5 this is 6 × 1.575 + 5 ×
                    // 31.496 + 1.575 + 31.496 = 200.
                    baseHeight = Y + arg_height * MARGIN_RATIO + arg_height;
                }

                for (int x = 0; x < baseKeys[y].Length; x++)
                {
                    baseButton = baseButtonsDic[baseKeys[y][x]];
                    // Width is read only after SetBaseButtonHeight, so the advance below uses
                    // whatever width the button has once it has been given this height.
                    baseButton.SetBaseButtonHeight(arg_height);

                    Canvas.SetTop(baseButton, Y);
                    Canvas.SetLeft(baseButton, X);

                    // X now sits one gap past this button's right edge, which is where the next
                    // button starts.
                    X += baseButton.Width + arg_height * MARGIN_RATIO;

                    // 4段目の末尾のボタンであればエンターキー、左方向キーであれば上方向キーの配置のときに参照する
                    if (y == 3 && x == baseKeys[y].Length - 1)
                    {
                        // X after the last key of row 3 becomes the left edge of Enter, just to
                        // the right of that row.
                        enterX = X;
                    }

                    if (baseKeys[y][x] == Key.Left)
                    {
                        // X after Left is the left edge of the next key, Down, so Up ends up
                        // directly above Down.
                        leftX = X;
                    }

                    // 最大サイズの決定
                    if (baseWidth < X)
                    {
                        // Widest row end, trailing gap included; Up and Enter are not part of this
                        // maximum.
                        baseWidth = X;
                    }
                }
            }

            // 上方向キー
            baseButton = baseButtonsDic[Key.Up];
            baseButton.SetBaseButtonHeight(arg_height);

            // Same formula as a row top with y = 4, so Up sits in the LeftShift row.
            Canvas.SetTop(baseButton, 5 * (arg_height * MARGIN_RATIO) + 4 * arg_height);
            Canvas.SetLeft(baseButton, leftX);

            // エンターキー
            baseButton = baseButtonsDic[Key.Return];
            // 2.05h equals two rows plus the gap between them (2h + 0.05h), so Enter spans rows 2
            // and 3 exactly.
            baseButton.SetBaseButtonHeight(arg_height * 2.05);

            // Top of row 2, the Tab row.
            Canvas.SetTop(baseButton, 3 * (arg_height * MARGIN_RATIO) + 2 * arg_height);
            Canvas.SetLeft(baseButton, enterX);

            // サイズ調整
            baseCanvas.Width = baseWidth;
            // The canvas is sized to the measured board, and SetEnterFlag's clamping reads
            // baseCanvas.Width and Height.
            baseCanvas.Height = baseHeight;
        }

        /// <summary>
        /// While Enter follows the pointer, a left press on the control clicks Enter, and marking
        /// the event handled in this preview phase stops ordinary handlers further along the route
        /// from treating it as a press on the button beneath. This handler does not clear
        /// flag_enter, and outside enter mode it lets the press through untouched.
        /// </summary>
        private void UserControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (flag_enter)
            {
                baseButtonsDic[Key.Return].Clicking();
                e.Handled = true;
            }
        }

        /// <summary>
        /// A right press clicks Space, then starts enter mode if it is off; if the mode is already
        /// on, Enter stays where it was and point_enter_move is not reset.
        /// </summary>
        private void UserControl_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            baseButtonsDic[Key.Space].Clicking();
            e.Handled = true;

            if (!flag_enter)
            {
                SetEnterFlag(true);
            }
        }

        /// <summary>
        /// Ends enter mode once the pointer is more than 5 units from point_enter_move: a move of
        /// (3, 4) has length 5 and keeps the mode, while (4, 4) is about 5.66 and ends it.
        /// </summary>
        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            // 決定キー押し込み状態で判定実行：一定距離以上の移動で押し込み解除
            if (flag_enter)
            {
                Vector relativePoint = point_enter_move - e.GetPosition(this);

                if (relativePoint.Length > 5)
                {
                    SetEnterFlag(false);
                }
            }
        }

        /// <summary>
        /// Turning on emphasizes Enter, records the pointer, and computes the offset that would put
        /// Enter's centre on the pointer, clamped so the moved button stays inside the canvas
        /// widened by the control's margins. Turning off clears the flag and calls TranslateEnd and
        /// Deemphasize. Every caller checks flag_enter first, so the mode is never turned on twice
        /// in a row.
        /// </summary>
        private void SetEnterFlag(bool arg_enterFlag)
        {
            BaseButton button = baseButtonsDic[Key.Return];

            if (arg_enterFlag)
            {
                flag_enter = true;
                button.Emphasize();

                // Recorded relative to this control to match what UserControl_MouseMove compares
                // against; pt is relative to baseCanvas, so it uses the same units as
                // Canvas.GetLeft and GetTop.
                point_enter_move = Mouse.GetPosition(this);
                Point pt = Mouse.GetPosition(baseCanvas);

                // Mouseに位置合わせ
                double buttonLeft = Canvas.GetLeft(button);
                double buttonTop = Canvas.GetTop(button);

                // Offset from the button's centre to the pointer: a button at left 500 with width
                // 60 and the pointer at x 560 gives 560 − 530 = 30.
                double xAjust = pt.X - (buttonLeft + button.Width / 2);
                double yAjust = pt.Y - (buttonTop + button.Height / 2);

                // 描画領域外へのはみ出し補正
                double rate = this.ActualWidth / BaseWidth;
                // If the shift would carry the left edge beyond the canvas edge plus the margin
                // allowance, the offset is cut to reach exactly that limit; the else branch does
                // the same for the right edge, and the two checks below repeat this vertically.
                if (buttonLeft + this.Margin.Left / rate < -xAjust)
                {
                    xAjust = -(buttonLeft + this.Margin.Left / rate);
                }
                else if (baseCanvas.Width + this.Margin.Right / rate - (buttonLeft + button.Width) < xAjust)
                {
                    xAjust = baseCanvas.Width + this.Margin.Right / rate - (buttonLeft + button.Width);
                }
                if (buttonTop + this.Margin.Top / rate < -yAjust)
                {
                    yAjust = -(buttonTop + this.Margin.Top / rate);
                }
                else if (baseCanvas.Height + this.Margin.Bottom / rate - (buttonTop + button.Height) < yAjust)
                {
                    yAjust = baseCanvas.Height + this.Margin.Bottom / rate - (buttonTop + button.Height);
                }

                // TranslateStart receives the clamped offset from the button's laid-out position;
                // this code leaves Canvas.Left and Canvas.Top unchanged.
                button.TranslateStart(xAjust, yAjust);
            }
            else
            {
                flag_enter = false;
                button.TranslateEnd();
                button.Deemphasize();
            }
        }

        /// <summary>
        /// Applies to every button in the dictionary, Up and Enter included, by setting
        /// BackgroundOpacity directly.
        /// </summary>
        public void SetBaseButtonsOpacity(double arg_opacity)
        {
            foreach (KeyValuePair<Key, BaseButton> kvp in baseButtonsDic)
            {
                kvp.Value.BackgroundOpacity = arg_opacity;
            }
        }

        /// <summary>
        /// These two overloads also reach every button, calling SetTemporaryOpacity without or with
        /// a value.
        /// </summary>
        public void SetBaseButtonsTemporaryOpacity()
        {
            foreach (KeyValuePair<Key, BaseButton> kvp in baseButtonsDic)
            {
                kvp.Value.SetTemporaryOpacity();
            }
        }

        public void SetBaseButtonsTemporaryOpacity(double arg_opacity)
        {
            foreach (KeyValuePair<Key, BaseButton> kvp in baseButtonsDic)
            {
                kvp.Value.SetTemporaryOpacity(arg_opacity);
            }
        }

        /// <summary>
        /// Public entry for wheel input: a positive delta clicks Up, and zero or a negative delta
        /// clicks Down, so −120 clicks Down. Like a right press, it then starts enter mode if the
        /// mode is off.
        /// </summary>
        public void MouseWheelCallback(int arg_delta)
        {
            BaseButton button;

            if (arg_delta > 0)
            {
                button = baseButtonsDic[Key.Up];
            }
            else
            {
                button = baseButtonsDic[Key.Down];
            }

            // Clears the keep flags and, through ReleaseToggle, all modifier toggles before the
            // arrow's Clicking runs, so no modifier button is left toggled when that click
            // happens.
            ReleaseToggleKeep();

            button.Clicking();

            // 決定キーの状態設定
            if (!flag_enter)
            {
                SetEnterFlag(true);
            }
        }

        // ボタンクリック時のコールバック
        private void BaseButtonClickCallback(object sender, EventArgs e)
        {
            BaseButton button;

            // A sender that is not a BaseButton is ignored.
            if ((button = sender as BaseButton) != null)
            {
                // 決定キーの処理
                if (button == baseButtonsDic[Key.Return])
                {
                    // Enter is sent on its own: no modifiers are added and no toggles are
                    // released, so a toggled modifier stays for the next key.
                    KeyInput.SendKeyInput(button.VirtualKey);
                }
                // 決定キー以外
                else
                {
                    // 修飾ボタンが押されているか調べ、ボタンダウン
                    List<UInt16> modifierKeys = new List<UInt16>();

                    // Each toggled modifier adds its virtual-key code, in the order Shift, Ctrl,
                    // Alt, Win; the != button test keeps a clicked modifier from being listed as
                    // its own modifier. With Ctrl toggled and C clicked, the result is
                    // SendKeyInputWithModifier(code of C, [code of LeftCtrl]).
                    if (baseButtonsDic.ContainsKey(Key.LeftShift) && baseButtonsDic[Key.LeftShift].IsToggled && baseButtonsDic[Key.LeftShift] != button)
                    {
                        modifierKeys.Add(baseButtonsDic[Key.LeftShift].VirtualKey);
                    }
                    if (baseButtonsDic.ContainsKey(Key.LeftCtrl) && baseButtonsDic[Key.LeftCtrl].IsToggled && baseButtonsDic[Key.LeftCtrl] != button)
                    {
                        modifierKeys.Add(baseButtonsDic[Key.LeftCtrl].VirtualKey);
                    }
                    if (baseButtonsDic.ContainsKey(Key.LeftAlt) && baseButtonsDic[Key.LeftAlt].IsToggled && baseButtonsDic[Key.LeftAlt] != button)
                    {
                        modifierKeys.Add(baseButtonsDic[Key.LeftAlt].VirtualKey);
                    }
                    if (baseButtonsDic.ContainsKey(Key.LWin) && baseButtonsDic[Key.LWin].IsToggled && baseButtonsDic[Key.LWin] != button)
                    {
                        modifierKeys.Add(baseButtonsDic[Key.LWin].VirtualKey);
                    }

                    // With no modifiers the plain send is used; either way, ReleaseToggle then
                    // drops one-shot toggles, while buttons with IsKeepToggle stay toggled for the
                    // keys that follow.
                    if (modifierKeys.Count > 0)
                    {
                        KeyInput.SendKeyInputWithModifier(button.VirtualKey, modifierKeys.ToArray());
                    }
                    else
                    {
                        KeyInput.SendKeyInput(button.VirtualKey);
                    }

                    // 修飾ボタンのトグル解除
                    ReleaseToggle();
                }
            }
        }

        // トグルボタンの解除
        private void ReleaseToggle()
        {
            // Untoggles each of the four modifier buttons that is toggled and not held by
            // IsKeepToggle; held buttons are left for ReleaseToggleKeep.
            if (baseButtonsDic.ContainsKey(Key.LeftShift) && baseButtonsDic[Key.LeftShift].IsToggled && !baseButtonsDic[Key.LeftShift].IsKeepToggle)
            {
                baseButtonsDic[Key.LeftShift].IsToggled = false;
            }

            if (baseButtonsDic.ContainsKey(Key.LeftCtrl) && baseButtonsDic[Key.LeftCtrl].IsToggled && !baseButtonsDic[Key.LeftCtrl].IsKeepToggle)
            {
                baseButtonsDic[Key.LeftCtrl].IsToggled = false;
            }

            if (baseButtonsDic.ContainsKey(Key.LeftAlt) && baseButtonsDic[Key.LeftAlt].IsToggled && !baseButtonsDic[Key.LeftAlt].IsKeepToggle)
            {
                baseButtonsDic[Key.LeftAlt].IsToggled = false;
            }

            if (baseButtonsDic.ContainsKey(Key.LWin) && baseButtonsDic[Key.LWin].IsToggled && !baseButtonsDic[Key.LWin].IsKeepToggle)
            {
                baseButtonsDic[Key.LWin].IsToggled = false;
            }
        }

        // トグルキープボタンの解除
        public void ReleaseToggleKeep()
        {
            // Clears the keep flag on the four modifier buttons first, so the ReleaseToggle call
            // at the end untoggles every one of them.
            if (baseButtonsDic.ContainsKey(Key.LeftShift) && baseButtonsDic[Key.LeftShift].IsKeepToggle)
            {
                baseButtonsDic[Key.LeftShift].IsKeepToggle = false;
            }

            if (baseButtonsDic.ContainsKey(Key.LeftCtrl) && baseButtonsDic[Key.LeftCtrl].IsKeepToggle)
            {
                baseButtonsDic[Key.LeftCtrl].IsKeepToggle = false;
            }

            if (baseButtonsDic.ContainsKey(Key.LeftAlt) && baseButtonsDic[Key.LeftAlt].IsKeepToggle)
            {
                baseButtonsDic[Key.LeftAlt].IsKeepToggle = false;
            }

            if (baseButtonsDic.ContainsKey(Key.LWin) && baseButtonsDic[Key.LWin].IsKeepToggle)
            {
                baseButtonsDic[Key.LWin].IsKeepToggle = false;
            }

            ReleaseToggle();
        }

        // IMEボタンの色を変更
        public void ImeButtonEffect(bool arg_ime_state)
        {
            // Forwards the IME state to the Key.HanjaMode button, the one labelled "IME"; the
            // ContainsKey guard skips the call if that key has no button.
            if (baseButtonsDic.ContainsKey(Key.HanjaMode))
            {
                baseButtonsDic[Key.HanjaMode].ChangeColorForImeButton(arg_ime_state);
            }
        }
    }
}
