/*
 * Hosts a canvas of movable frames that show images, video and music. Media opened from the file
 * dialog, drag-drop, the startup argument, WM_COPYDATA from another process, the MRU menu or a
 * saved frame file goes through OpenMedia or MediaOpen, which create one MediaFrame per file and
 * add it to _vFrame and the canvas. Each frame reports its life cycle (Start, Open, Active, Ended,
 * Failed, Destroy) to event_Media, where playback position, thumbnails and MRU entries are
 * restored or saved. Keys, sliders, taskbar buttons and effects act on one frame, _Active, and
 * Change_Zoder switches it. Programmatic slider writes must set isHoldUpdate first so the
 * ValueChanged handlers don't seek or change speed, and closing runs in two passes, the first
 * saving state and writing scene files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Shell;
using System.Reflection;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using ControlLibrary;

namespace ImageTouch
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Frame that receives keyboard, slider, effect and taskbar commands; null when no frame is
        /// open, in which case most commands return early.
        /// </summary>
        private MediaFrame? _Active = null;
        /// <summary>
        /// Shader effect chosen in EffectBox; null means no effect. It is handed to each frame that
        /// becomes active or starts.
        /// </summary>
        private MyEffect? _MyEffect = null;
        /// <summary>
        /// Ticks once a second (interval set in the constructor) to refresh the position slider and
        /// time labels; it runs only while the control panel is expanded.
        /// </summary>
        private readonly DispatcherTimer sliderTimer = new DispatcherTimer();
        /// <summary>
        /// All open frames; sort_Clicked reorders the list by path. The capacity is only an initial
        /// size, not a limit.
        /// </summary>
        private List<MediaFrame> _vFrame = new List<MediaFrame>(6);
        /// <summary>
        /// Entries read from a saved frame file. While it is non-empty, event_Media takes each
        /// frame's position, transform, pause state and marks from the entry matching its path
        /// (ignoring case) instead of from the movie list. Opening through OpenMedia or the file
        /// dialog clears it.
        /// </summary>
        private List<FrameData> _vSdata = new List<FrameData>();
        /// <summary>
        /// Opacity chosen in TranceBox, applied to whichever frame becomes active.
        /// </summary>
        private double _Opacity = 1;
        /// <summary>
        /// Folder that file dialogs start in; replaced by the user's videos folder when it no
        /// longer exists.
        /// </summary>
        private string _MediaPath = string.Empty;
        /// <summary>
        /// Path of the frame file currently loaded, empty when media was opened directly;
        /// Shift+save overwrites it without a dialog.
        /// </summary>
        private string _FrameFile = string.Empty;
        /// <summary>
        /// Cleared when the shader rendering check fails at startup; it then blocks both the effect
        /// list and the active-frame highlight.
        /// </summary>
        private bool isEffectOk = true;
        /// <summary>
        /// Tracks whether screen saver and sleep suppression is on, so SaverDeterrent switches it
        /// only on a real change.
        /// </summary>
        private bool isSupresses = false;
        private bool isMuted = false;
        private bool isExpanded = false;
        /// <summary>
        /// While true, the slider ValueChanged handlers and UpdateTime do nothing. It starts true,
        /// is cleared at the end of MainWindow_Loaded, and is set around every programmatic slider
        /// write.
        /// </summary>
        private bool isHoldUpdate = true;
        private bool isSpeedDisp = true;
        private bool isPosisDisp = true;
        /// <summary>
        /// Start offsets for newly opened frames, picked by index modulo 5 so files dropped
        /// together don't stack exactly; OpenMedia counts the index down to 0.
        /// </summary>
        private readonly Point[] DispMargin = new[] { new Point(0, 0), new Point(-50, -50), new Point(50, 50), new Point(-50, 50), new Point(50, -50) };
        private ColorTheme _Theme = new ColorTheme();
        /// <summary>
        /// Maximized state as last reported by window messages; GetBackground reads it to pick the
        /// full-screen viewbox.
        /// </summary>
        private bool isMaximized = false;
        /// <summary>
        /// Background color choices: every named Colors property, plus the saved color appended
        /// unnamed if it matches none of them.
        /// </summary>
        private List<ColorData> vBackList = new List<ColorData>();
        /// <summary>
        /// Set by ThumbUpdate once scene files are written; it lets the second OnClosing pass close
        /// the window.
        /// </summary>
        private bool isCloseOK = false;
        /// <summary>
        /// Tooltip texts of the five taskbar thumbnail buttons. taskToolBar_Click tells the buttons
        /// apart by comparing their Description with these, so the order here fixes each button's
        /// action and image tile.
        /// </summary>
        private readonly string[] DescripTips = new[] { Properties.Resources.T_Change, Properties.Resources.T_Frame, Properties.Resources.T_FClose, Properties.Resources.T_ZoomIn, Properties.Resources.T_ZoomOut };
        /// <summary>
        /// True when the chosen background color is Transparent; the window then paints a screen
        /// capture behind its content and refreshes it on size and move messages.
        /// </summary>
        private bool Transparency = false;

        /// <summary>
        /// Window message, system command and WM_SIZE wParam codes used by the system menu handlers
        /// and WndProc.
        /// </summary>
        private const uint WM_SYSCOMMAND = 0x0112;
        private const int SC_SIZE = 0xF000;
        private const int SC_MOVE = 0xF010;
        private const int SC_MINIMIZE = 0xF020;
        private const int SC_MAXIMIZE = 0xF030;
        private const int SC_RESTORE = 0xF120;
        private const int WM_SIZE = 0x0005;
        private const int WM_COPYDATA = 0x004A;
        private const int WM_EXITSIZEMOVE = 0x0232;
        private const int SIZE_RESTORED = 0;
        private const int SIZE_MINIMIZED = 1;
        private const int SIZE_MAXIMIZED = 2;

        /// <summary>
        /// Horizontal scale of the primary screen, read at construction. It is divided into the
        /// current monitor's scale to get a per-monitor ratio, and used to turn window coordinates
        /// into pixels.
        /// </summary>
        public double SystemDpi { get; private set; } = 1.0;
        /// <summary>
        /// True when the active frame is video or music, that is when play controls apply; these
        /// state properties all read false or 0 without an active frame.
        /// </summary>
        public bool UseControl => isVideo || isMusic;
        private bool isVideo => _Active == null ? false : _Active.isVideo;
        private bool isMusic => _Active == null ? false : _Active.isMusic;
        private bool isPlaying => _Active == null ? false : _Active.isPlaying;
        private bool isPaused => _Active == null ? false : _Active.isPaused;
        private double Volume
        {
            get { return _Active == null ? 0.0 : _Active.Volume; }
            set { if (_Active != null) _Active.Volume = value; }
        }
        /// <summary>
        /// Maps the slider to a speed in two linear parts: slider 0 to 5 gives speed 0 to 1 (value
        /// / 5), and above 5 each slider unit adds 1 (value − 4). So slider 2.5 gives 0.5 and
        /// slider 7 gives 3.0. The setter inverts it: speed 0.5 writes 2.5 and speed 2 writes 6; a
        /// value at or under 0.1 reads and writes as 0.1.
        /// </summary>
        private double SpeedSlider
        {
            get { var rate = sliderSpeedRatio.Value; return rate <= 0.1 ? 0.1 : rate < 5 ? rate / 5.0 : rate + 1.0 - 5; }
            set { sliderSpeedRatio.Value = value <= 0.1 ? 0.1 : value < 1.0 ? value * 5.0 : value - 1.0 + 5.0; }
        }
        /// <summary>
        /// The slider runs 0 to 100 and the frame volume takes 0.0 to 1.0, so 50 becomes 0.5.
        /// </summary>
        private double VolumSlider { get { return sliderVolume.Value / 100.0; } }
        /// <summary>
        /// Built on each access from the window's HWND; it is zero until the native window exists,
        /// which OnSourceInitialized marks.
        /// </summary>
        private IntPtr Handle { get { return new WindowInteropHelper(this).Handle; } }
        /// <summary>
        /// The custom system menu from the window resources; the code addresses its items by index
        /// (0 restore, 1 move, 2 size, 4 maximize, 6 file, 7 MRU).
        /// </summary>
        private ContextMenu? SystemMenu => Resources["systemMenu"] as ContextMenu;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Loaded += MainWindow_Loaded;
            KeyDown += MainWindow_KeyDown;
            // Passes the maximized state as the delay flag, so after maximizing the slider is
            // resized 200 ms later once layout has settled, and otherwise immediately.
            SizeChanged += (s, e) => { SliderSizeChange(WindowState == WindowState.Maximized); };
            AllowDrop = true;
            DragOver += media_DragOver;
            Drop += media_Drop;
            Title = Properties.Resources.AppName;

            if (App.SecretMode) Icon = new BitmapImage(new Uri("pack://application:,,,/Images/secret2.ico"));

            // Cached once; GetBackground and SliderSizeChange compare it with the scale of the
            // monitor the window is on.
            var dpi = Libs.GetPrimaryScreenScale();
            SystemDpi = dpi.DpiScaleX;

            sliderTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            sliderTimer.Tick += sliderTimer_Tick;

            // Reflection over the static Colors properties fills the color list with each named
            // color and its name; a null value is skipped.
            var colP = typeof(Colors).GetProperties();
            foreach (var item in colP)
            {
                object? code = item.GetValue(null, null);
                if (code != null) vBackList.Add(new ColorData((Color)code, item.Name));
            }
            SystemEvents.DisplaySettingsChanged += displaySettingsChanged;

            TaskbarItemInfo = new TaskbarItemInfo();
            // The button image is a strip of 16×16 icons: button i crops the tile starting at x =
            // i × 16, so tile 0 goes with DescripTips[0], tile 1 with DescripTips[1], and so on.
            var bitmapImage = new BitmapImage(new Uri("pack://application:,,,/Images/toolbarBtn.png"));
            for (int i = 0; i < DescripTips.Length; i++)
            {
                var thumbButton = new ThumbButtonInfo();
                thumbButton.Click += taskToolBar_Click;
                thumbButton.Description = DescripTips[i];
                thumbButton.IsEnabled = true;
                thumbButton.ImageSource = new CroppedBitmap(bitmapImage, new Int32Rect(i * 16, 0, 16, 16));
                TaskbarItemInfo.ThumbButtonInfos.Add(thumbButton);
            }

            // Lets the scene list ask which file is active; it gets null when nothing is open.
            thumbList.GetMediaPath += () => { return _Active?.Path; };

            Properties.Settings.Default.MRUManage.ClickEvent += MRUFile_Click;
            Properties.Settings.Default.MRUManage.OpenFileEvent += async (s, e) => { await OpenFile(); };
            // Item 7 of the system menu is the MRU submenu; it is filled only if the resource
            // exists and that item is a MenuItem.
            if ((SystemMenu?.Items[7] as MenuItem)?.Items is ItemCollection mruItems)
                Properties.Settings.Default.MRUManage.SetMenu(mruItems);
        }

        /// <summary>
        /// ウインドウハンドル取得直後
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs once the native window exists, so the saved placement is applied before first
            // show; isMaximized then mirrors the restored state for GetBackground.
            base.OnSourceInitialized(e);
            Win32API.SetWindowPosition(Properties.Settings.Default.MainWindow, this, true, false);
            isMaximized = (WindowState.Maximized == WindowState);
        }

        /// <summary>
        /// ウインドウ閉じる前
        /// </summary>
        /// <param name="e"></param>
        /// <remarks>isClosingか判定OnClosing</remarks>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Second pass, reached through ThumbUpdate after its work is done: return at once and
            // let the window close.
            if (isCloseOK) return;  //終了処理可能

            // Collects video paths with their positions; only these get a scene file written after
            // the window is hidden.
            var indexList = new List<(string, TimeSpan)>();
            foreach (var elm in _vFrame)
            {
                // Music keeps only its position in the movie list; video also keeps its scene
                // thumbnails when it has them.
                if (elm.UseControl)
                {
                    var path = elm.Path;
                    var position = elm.Position;
                    if (elm.isMusic)
                    {
                        Properties.Settings.Default.MovieList.Rep(path, position, null);
                    }
                    else
                    {
                        Properties.Settings.Default.MovieList.Rep(path, position,
                            elm.isThumb ? elm.vThumb1 : null);
                        indexList.Add((path, position));
                    }
                    elm.Cancel();
                }
            }
            Properties.Settings.Default.MainWindow = Win32API.GetWindowPosition(this);
            Properties.Settings.Default.VolumeMute = isMuted;
            Properties.Settings.Default.MediaPath = _MediaPath;
            Properties.Settings.Default.Speed = isSpeedDisp;
            Properties.Settings.Default.Position = isPosisDisp;
            Properties.Settings.Default.Playrate = SpeedSlider;
            Properties.Settings.Default.SaveSetting();

            // The first close is cancelled and the window hidden so the scene files can be written
            // asynchronously; ThumbUpdate then calls Close again with isCloseOK set.
            e.Cancel = true;
            Visibility = Visibility.Hidden; //終了時の画面凍結防止
            Dispatcher.InvokeAsync(async () =>
            {
                await Task.Delay(10);
                await ThumbUpdate(indexList);
            });
            base.OnClosing(e);
        }

        /// <summary>
        /// MRUに保存されていなくてもシーンを保存する
        /// </summary>
        /// <param name="list">画像と再生位置</param>
        /// <remarks>シーンを保存するとプレイリストに追加されるので、そのコピーを回す</remarks>
        private async Task ThumbUpdate(List<(string, TimeSpan)> list)
        {
            // Keeps the first entry per path, so a video open in two frames gets one scene file,
            // taken at the position of the frame earlier in _vFrame. Files that no longer exist
            // are skipped.
            var sub = list.GroupBy(p => p.Item1).Select(group => group.First());
            foreach (var item in sub)
            {
                if (File.Exists(item.Item1) == true)
                    await FileThumbnail.ThumbnailImage.SceneToFile(item.Item1, App.WorkPath, item.Item2);
            }
            isCloseOK = true;   //終了処理完了して閉じる
            Close();
        }

        private void taskToolBar_Click(object? sender, EventArgs e)
        {
            // Buttons are told apart by their Description text, not by index or reference.
            if (sender is not ThumbButtonInfo thumbButton) return;
            if (_Active == null) return;

            if (thumbButton.Description == DescripTips[0])  //切り替え
            {
                // Cycles to the next frame in _vFrame order and wraps: with three frames and the
                // third active, index 2 + 1 equals Count, so the first frame gets ActiveFrame().
                if (_vFrame.Count < 2) return; //切り替える画像が２以下

                var index = _vFrame.FindIndex(n => n == _Active);
                if (index < 0) return;

                var next = _vFrame[index + 1 < _vFrame.Count ? index + 1 : 0];
                next.ActiveFrame();
            }
            else if (thumbButton.Description == DescripTips[1])     //並べる
            {
                sort_Clicked(null, null);
            }
            else if (thumbButton.Description == DescripTips[2])     //消去
            {
                close_Executed(null, null);
            }
            else if (thumbButton.Description == DescripTips[3])     //拡大
            {
                // Zoom in and out use the same 1.1 and 0.9 factors as the +/− keys and the mouse
                // wheel.
                _Active.Scale(new Vector(1.1, 1.1));
            }
            else if (thumbButton.Description == DescripTips[4])     //縮小
            {
                _Active.Scale(new Vector(0.9, 0.9));
            }
        }

        /// <summary>
        /// ウインドウ読み込み直後
        /// </summary>
        private void MainWindow_Loaded(object? sender, RoutedEventArgs e)
        {
            _Theme.Setup(this);
            // The hook can be added only now that the HWND exists; WndProc handles copied data,
            // theme, DPI and the transparent background.
            HwndSource.FromHwnd(Handle).AddHook(new HwndSourceHook(WndProc));
            ResizeMode = ResizeMode.CanResizeWithGrip;
            expVideo.Visibility = Visibility.Collapsed;
            isExpanded = Properties.Settings.Default.ExpVideo;
            // The video thumbnail delegates are attached only when VideoLibrary.Thumbnail.DllPath
            // is true.
            if (VideoLibrary.Thumbnail.DllPath)
            {
                FileThumbnail.ImageGenerator.SceneToImage += VideoLibrary.Thumbnail.SceneToImage;
                FileThumbnail.ThumbnailImage.ToThumbnails += VideoLibrary.Thumbnail.ToThumbnails;
            }

            //--Loadは画像を起動した状態
            _MediaPath = Properties.Settings.Default.MediaPath; //前回ファイル場所
            isMuted = Properties.Settings.Default.VolumeMute;   //前回の消音状態
            // Hides or shows the volume slider and colours the volume label to match the restored
            // mute state.
            MutedStyle();   //volume初期設定
            closeMedia.IsEnabled = sortMedia.IsEnabled = saveFrame.IsEnabled = false;
            isSpeedDisp = Properties.Settings.Default.Speed;
            // This slider write runs while isHoldUpdate is still true, so the speed handler
            // ignores it.
            SpeedSlider = Properties.Settings.Default.Playrate;
            sliderSpeedRatio.Visibility = isSpeedDisp ? Visibility.Visible : Visibility.Collapsed;
            SpeedRateDisp();    //speed初期設定

            isPosisDisp = Properties.Settings.Default.Position;
            sliderPosition.Visibility = isPosisDisp ? Visibility.Visible : Visibility.Collapsed;
            SetBackColor();     //背景セット
            isHoldUpdate = false;
        }

        protected override async void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            // When the rendering check fails, effects are off for the session. isEffectOk false
            // also stops the active-frame highlight, and the list's text is greyed through its
            // template's ContentPresenter.
            if (!Libs.ExecutionCheck())
            {   //グラウンド用コードのレンダリング失敗したらコンボボックスは使用不可
                isEffectOk = false;
                var cp = VisualTreeHelper.GetChild(
                    (EffectBox.Template.FindName("ContentSite", EffectBox) as ContentPresenter), 0)
                    as TextBlock;
                if (cp != null) cp.Foreground = Brushes.Gray;
                EffectBox.IsEnabled = false;
                MsgBox.Show(this, ControlLibrary.Properties.Resources.W_ResEmpty, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            Properties.Settings.Default.MRUManage.CheckMRU(this, Title);
            // Opens whatever came in as the startup argument; several names may be joined by '*'.
            await OpenMedia(App.argName);
        }

        /// <summary>
        /// ウインドウキー操作
        /// </summary>
        private async void MainWindow_KeyDown(object? sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.O:     //O Open
                    open_Executed(null, null);
                    break;
                case Key.P:     //P OpenFile
                    // Hands the active file to the shell so it opens in the program associated
                    // with its type.
                    if (File.Exists(_Active?.Path))
                        Process.Start(new ProcessStartInfo() { FileName = _Active.Path, UseShellExecute = true });
                    break;
                case Key.W:     //W Save
                    save_Executed(null, null);
                    break;
                case Key.C:     //C Close
                    close_Executed(null, null);
                    break;
                case Key.Q:     //Q Reset
                    // Rotation(0) resets the frame; R turns it by 10 degrees and Shift+R by −10
                    // degrees.
                    if (_Active != null) _Active.Rotation(0);
                    break;
                case Key.R:     //R Rotation
                    if (_Active != null)
                    {
                        var angle = 10.0;       //x<0で反時計回り
                        if (Keyboard.Modifiers == ModifierKeys.Shift) angle = -10.0;
                        _Active.Rotation(angle);
                    }
                    break;
                case Key.Add:   //+ AsnyUp
                    if (_Active != null) _Active.Scale(new Vector(1.1, 1.1));
                    break;
                case Key.Subtract:  //- AsnyDown
                    if (_Active != null) _Active.Scale(new Vector(0.9, 0.9));
                    break;
                case Key.Left:  //Left
                    if (_Active != null) _Active.Move(new Vector(-10, 0));
                    break;
                case Key.Right: //Right
                    if (_Active != null) _Active.Move(new Vector(10, 0));
                    break;
                case Key.Up:    //Up
                    if (_Active != null) _Active.Move(new Vector(0, -10));
                    break;
                case Key.Down:  //Down
                    if (_Active != null) _Active.Move(new Vector(0, 10));
                    break;
                case Key.Z:     //Z Stop
                    stop_Executed(null, null);
                    break;
                case Key.M:     //M Mute
                case Key.VolumeMute:
                    MutedChange();
                    break;
                case Key.VolumeUp:
                case Key.VolumeDown:
                    // Steps of 5, clamped to 0..100: at 98, VolumeUp gives 103 and stores 100; at
                    // 3, VolumeDown stores 0.
                    var volume = Properties.Settings.Default.Volume + (Key.VolumeUp == e.Key ? 5 : -5);
                    Properties.Settings.Default.Volume = 100 < volume ? 100 : volume < 0 ? 0 : volume;
                    break;
                case Key.Space: //Space Pause (or Play)
                    // Space toggles. A paused frame resumes with the slider volume and speed
                    // applied, anything else is paused, and the buttons are then redrawn from the
                    // frame's new state.
                    if (!UseControl) break;
                    if (isPaused) await video_Play();
                    else video_Pause();
                    changePlayButton(isPlaying, isPaused);
                    break;
                case Key.D:     //D Speed-
                case Key.U:     //U Speed+
                case Key.N:     //N Speed1.0
                    ChangeSpeed(e.Key);
                    break;
                case Key.F:     //F Favorite
                    if (!isVideo) break;    //ビデオのみ
                    // Favorite works only for video and only once the scene list reports it is
                    // ready.
                    if (!thumbList.isReady(this)) break;
                    _Active?.Favorite();
                    break;
                case Key.G:     //G Scene
                    VideoScene();
                    break;
                case Key.L:     //L Favorite / Shift+L MRU の保存
                    // Shift+L copies the whole movie list as MRU data; L alone copies the active
                    // frame as a favourite.
                    SendListener(_Active, Keyboard.Modifiers == ModifierKeys.Shift);
                    break;
                case Key.F2:    //F2 Media Shortcut
                    App.MediaShortCut(_Active?.Path, Keyboard.Modifiers == ModifierKeys.Shift);
                    break;
                case Key.F3:    //F3 SendTo File
                    App.SendToFile(this, App.SecretMode, Keyboard.Modifiers == ModifierKeys.Control);
                    break;
                case Key.F4:    //F4 Single/Multi
                    // Only flips and announces the stored setting.
                    Properties.Settings.Default.SingleMode = !Properties.Settings.Default.SingleMode;
                    var mes = Properties.Settings.Default.SingleMode ? Properties.Resources.M_SetSingle : Properties.Resources.M_SetMulti;
                    MsgBox.PopupTip(this, mes, PlacementMode.Center, 2000, 12);
                    break;
                case Key.V:     //V Version
                    App.AboutDlg(Handle);
                    break;
            }
        }

        /// <summary>
        /// リスナーにファイルとシーンを送る
        /// </summary>
        /// <param name="media"></param>
        /// <param name="mruData"></param>
        private void SendListener(MediaFrame? media, bool mruData)
        {
            // Builds a text for the clipboard: a "MRUData:" or "Favorite:" header followed by one
            // line per item, "Image:<png>>File:<media>>Pos:<time>>". Each image is copied or
            // written into the work folder under a name made of the current UTC ticks as 16 hex
            // digits. Any exception is swallowed; if it happens before the clipboard step, the
            // clipboard is left as it was.
            if (media == null) return;

            try
            {
                var strSend = new StringBuilder();
                strSend.Append(mruData ? "MRUData:" : "Favorite:");

                if (mruData)    //mru thumbnail
                {
                    // An entry is sent only when both its scene image and its media file exist.
                    // Its stored position is a tick count, so 900,000,000 ticks prints as
                    // 00:01:30.
                    foreach (var data in Properties.Settings.Default.MovieList.PlayList)
                    {
                        var strTmp = Path.Combine(App.WorkPath, $"{DateTime.Now.ToUniversalTime().Ticks:x16}.png");
                        var strScene = Path.Combine(App.WorkPath, FileThumbnail.ThumbnailImage.NameConvert(data.strPath) + ".png");
                        if (File.Exists(strScene) && File.Exists(data.strPath))
                        {
                            File.Copy(strScene, strTmp, true);
                            strSend.Append($"Image:{strTmp}>File:{data.strPath}>Pos:{new TimeSpan(data.Position)}>\n");
                        }
                    }
                }
                else        //favorite
                {
                    // Music uses its saved scene image when there is one; otherwise the embedded
                    // music picture is encoded as PNG into the temporary file.
                    if (media.isMusic)
                    {
                        var strTmp = Path.Combine(App.WorkPath, $"{DateTime.Now.ToUniversalTime().Ticks:x16}.png");
                        var strScene = Path.Combine(App.WorkPath, FileThumbnail.ThumbnailImage.NameConvert(media.Path) + ".png");
                        if (File.Exists(strScene)) File.Copy(strScene, strTmp, true);
                        else
                        {
                            var bi = new BitmapImage(new Uri("pack://application:,,,/images/music.png"));
                            using (var fileStream = new FileStream(strTmp, FileMode.Create))
                            {
                                var encoder = new PngBitmapEncoder();
                                encoder.Frames.Add(BitmapFrame.Create(bi));
                                encoder.Save(fileStream);
                            }
                        }
                        strSend.Append($"Image:{strTmp}>File:{media.Path}>Pos:{media.Position}>\n");
                    }
                    else if (media.Thumb.isThumb)
                    {
                        // Video sends one line per scene thumbnail, each with that scene's time.
                        foreach (var data in media.Thumb.vThumb1)
                        {
                            var strTmp = Path.Combine(App.WorkPath, $"{DateTime.Now.ToUniversalTime().Ticks:x16}.png");
                            FileThumbnail.ThumbnailImage.SceneToFile(strTmp, data.Image);
                            strSend.Append($"Image:{strTmp}>File:{media.Path}>Pos:{data.time}>\n");
                        }
                    }
                }

                System.Windows.Clipboard.Clear();
                System.Windows.Clipboard.SetDataObject(strSend.ToString());

            }
            catch { /*error*/ }
        }

        /// <summary>
        /// WIN OS対応
        /// システムメニュー用イベント (現在の状態によって項目が有効だったり無効だったり)
        /// </summary>
        private void Restores_Click(object sender, RoutedEventArgs e)
        {
            // These handlers send the standard system commands, so Windows performs restore, move,
            // size, minimize and maximize as it does from the native system menu.
            Win32API.SendMessage(Handle, WM_SYSCOMMAND, SC_RESTORE, 0);
        }
        private void Move_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(Handle, WM_SYSCOMMAND, SC_MOVE, 0);
        }
        private void Size_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(Handle, WM_SYSCOMMAND, SC_SIZE, 0);
        }
        private void Minimum_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(Handle, WM_SYSCOMMAND, SC_MINIMIZE, 0);
        }
        private void Maximum_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(Handle, WM_SYSCOMMAND, SC_MAXIMIZE, 0);
        }
        private async void Openfile_Click(object sender, RoutedEventArgs e)
        {
            await OpenFile();
        }
        private async void MRUFile_Click(object sender, RoutedEventArgs e)
        {
            // The MRU manager raises this with the path string as sender; anything else is
            // ignored.
            if (sender is not String strOpen) return;
            await OpenMedia(strOpen);
        }
        private void Version_Click(object sender, RoutedEventArgs e)
        {
            App.AboutDlg(Handle);
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Custom popup placement callback: one placement at the target's top-left corner,
        /// preferring the vertical axis.
        /// </summary>
        public CustomPopupPlacement[] placePopup(Size popupSize, Size targetSize, Point offset)
        {
            var p = new CustomPopupPlacement(new Point(0, 0), PopupPrimaryAxis.Vertical);
            return new[] { p };
        }

        /// <summary>
        /// Alt+空白キー押下時のメニュー表示
        /// </summary>
        private void ShowContextMenu()
        {
            if (SystemMenu == null) return;

            // Items are enabled by state: restore only when maximized, and move, size and maximize
            // only when not. The MRU submenu is rebuilt each time and disabled when the list is
            // empty.
            SystemMenu.PlacementTarget = this;
            var maximized = WindowState.Maximized == this.WindowState;
            if (SystemMenu.Items[0] is MenuItem miRestore) miRestore.IsEnabled = maximized;
            if (SystemMenu.Items[1] is MenuItem miMove) miMove.IsEnabled = !maximized;
            if (SystemMenu.Items[2] is MenuItem miSize) miSize.IsEnabled = !maximized;
            if (SystemMenu.Items[4] is MenuItem miMaximum) miMaximum.IsEnabled = !maximized;
            if (SystemMenu.Items[6] is MenuItem miFile) miFile.IsEnabled = true;
            if (SystemMenu.Items[7] is MenuItem miMru)
            {
                miMru.IsEnabled = 0 < Properties.Settings.Default.MRUManage.Count;
                miMru.Items.Clear();
                Properties.Settings.Default.MRUManage.Update(miMru.Items);
            }
            SystemMenu.IsOpen = true;
        }

        /// <summary>
        /// Alt+空白キー処理
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Alt+Space arrives as Key.System with SystemKey Space; marking it handled shows this
            // menu instead of the default one.
            if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Space)
            {
                ShowContextMenu();
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Each message kind is checked in turn, and several can set handled; the size and move
            // checks run only while the background is transparent.
            Win32API.SystemMenu(() => { ShowContextMenu(); }, msg, wParam, ref handled);

            if (WM_COPYDATA == msg)
            {
                // Text sent by another instance is a path, optionally followed by '>' and a start
                // time. "a.mp4>00:01:30" sets App.StartTime to 1 min 30 s and opens a.mp4, and an
                // unparsable time becomes zero. Opening is queued on the dispatcher so the message
                // returns at once.
                string strData = Win32API.ReceiveString(lParam);
                var span = strData.IndexOf('>');

                Dispatcher.BeginInvoke(new Func<Task>(async () =>
                {
                    if (span < 0)
                    {
                        await OpenMedia(strData);
                    }
                    else
                    {
                        App.StartTime = TimeSpan.TryParse(strData.Substring(span + 1), out var time) ? time : TimeSpan.Zero;
                        await OpenMedia(strData.Substring(0, span));
                    }
                }));
                handled = true;
            }

            // A system theme change reapplies the combo box theme for the current background
            // color.
            if (_Theme.CheckTheme(this, msg, lParam, false))
            {
                ComboBoxTheme(Properties.Settings.Default.BackColor);
                handled = true;
            }

            if ((int)DpiHelper.DpiChanged == msg)
            {
                SliderSizeChange();
                handled = true;
            }

            // The rest only keeps the screen-capture background in step with the window, so it is
            // skipped for solid colors.
            if (!Transparency) return IntPtr.Zero;

            if (WM_SIZE == msg)   //サイズ変更時
            {
                // isMaximized is set before SetTransparent because GetBackground reads it;
                // minimizing instead schedules a new screen capture after 800 ms.
                switch (wParam.ToInt32())       //0:復元、1:最小化、2:最大化
                {
                    case SIZE_RESTORED:
                        isMaximized = false;
                        SetTransparent();
                        break;
                    case SIZE_MAXIMIZED:
                        isMaximized = true;
                        SetTransparent();
                        break;
                    case SIZE_MINIMIZED:
                        isMaximized = false;
                        Capture();
                        break;
                }
            }

            if (WM_EXITSIZEMOVE == msg)             //移動・サイズ変更終了時
            {
                SetTransparent();
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Makes a brush showing the part of the captured screen behind the window. The image is
        /// loaded with OnLoad caching, so the file can be closed at once. The viewbox is in
        /// fractions of the screen: window position in pixels (Left × SystemDpi, minus the screen's
        /// left) plus the frame border scaled by the monitor ratio, divided by screen size. With
        /// SystemDpi 1.5, Left 100, border 8, ratio 1 and screen width 1920: (150 + 8) / 1920 ≈
        /// 0.082. Any exception returns false.
        /// </summary>
        private bool GetBackground(out ImageBrush? brs, Size size)
        {
            brs = null;
            try
            {
                if (App.GetScreen(Handle, out var strPath) == false) return false; //この中でEXCEPTION

                var bitmap = new BitmapImage();
                using var stream = File.OpenRead(strPath);
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                stream.Close();

                var dpi = Libs.GetDpi(Handle);
                var imageDpi = dpi.DpiScaleX / SystemDpi;

                //--画像サイズ取得
                var rect = Libs.GetScreen(Handle);

                //--Brushの表示位置の指定
                double posX = Left * SystemDpi - rect.Left;                  // ウインドウの位置
                double posY = Top * SystemDpi - rect.Top;
                Libs.BorderSize(out var bsx, out var bsy);    //fameサイズ取得
                var orgX = posX + bsx * imageDpi;
                posY += bsy * imageDpi;
                double viewX = orgX / rect.Width;
                double viewY = posY / rect.Height;
                double viewW = size.Width / rect.Width;
                double viewH = size.Height / rect.Height;

                //--Maximizeの場合
                if (isMaximized)
                {
                    // A maximized window shows the screen from the caption height down, across the
                    // full width.
                    var top = Libs.CaptionHeight;     //キャプション位置
                    var left = 0.0;
                    //--表示位置と表示サイズ調整
                    viewX = left / rect.Width;       //グレー時画面ずれ修正
                    viewY = top / rect.Height;
                    viewW = 1.0;
                    viewH = (rect.Height - top) / rect.Height;
                }

                // Stretch None with top-left alignment draws the image at its own size, starting
                // from the viewbox corner.
                brs = new ImageBrush(bitmap)
                {
                    Viewbox = new Rect(viewX, viewY, viewW, viewH),
                    AlignmentX = AlignmentX.Left,
                    AlignmentY = AlignmentY.Top,
                    Stretch = Stretch.None
                };
            }
            catch
            {
                return false;
            }
            return true;
        }

        private void Capture(int msec = 800)
        {
            // Delayed so the capture happens after the minimize; App.ScreenImage may be null, and
            // then nothing is captured.
            Dispatcher.InvokeAsync(async () =>
            {
                await Task.Delay(msec);
                App.ScreenImage?.CaptureAll(false);
            });
        }

        private void SetTransparent()
        {
            // On failure the background drops to black and Transparency is cleared, so later size
            // messages stop retrying.
            if (GetBackground(out ImageBrush? brs, new Size(Width, Height)) == false)
            {
                myGrid.Background = Brushes.Black;
                Transparency = false;
            }
            else
            {
                myGrid.Background = brs;
            }
        }

        private void SetBackColor()
        {
            if (Transparency)
                SetTransparent();
            else
                myGrid.Background = new SolidColorBrush(Properties.Settings.Default.BackColor);
        }

        private void mruPopup_Loaded(object sender, RoutedEventArgs e)
        {
            mruPopup.Items.Clear();
            Properties.Settings.Default.MRUManage.Update(mruPopup.Items, true);
        }
        private async void open_Executed(object? sender, ExecutedRoutedEventArgs? e)
        {
            await OpenFile();
        }
        private void close_Executed(object? sender = null, ExecutedRoutedEventArgs? e = null)
        {
            // Holding A while closing releases every frame; otherwise the active frame's
            // AnimateToPosition(false) is called. The control panel is collapsed either way.
            if ((0 < (Keyboard.GetKeyStates(Key.A) & KeyStates.Down)))
                RemoveAll();    //A キーを押しながら Close で全開放
            else
                if (_Active != null) _Active.AnimateToPosition(false);

            expVideo.Visibility = Visibility.Collapsed;
        }
        private void save_Executed(object? sender, ExecutedRoutedEventArgs? e)
        {
            var strName = string.Empty;
            try
            {
                // Shift with an existing frame file overwrites it without asking; otherwise a
                // dialog opens in the last media folder, or in the videos folder if that is gone.
                if (File.Exists(_FrameFile) && Keyboard.Modifiers == ModifierKeys.Shift)
                    strName = _FrameFile;
                else
                {
                    if (!Directory.Exists(_MediaPath))
                        _MediaPath = Environment.GetFolderPath(System.Environment.SpecialFolder.MyVideos);

                    var dlg = new SaveFileDialog
                    {
                        InitialDirectory = _MediaPath,
                        Filter = MediaExtensions.FrameFilter,
                        Title = Properties.Resources.M_Save
                    };
                    if (dlg.ShowDialog(this) == false)
                        return;
                    strName = dlg.FileName;
                }
                // A successful save puts the frame file into the MRU list. The exception message
                // itself is shown only if the failure came before a file name was known.
                if (App.SaveFrame(strName, Win32API.GetWindowPosition(this), _vFrame))
                {
                    Properties.Settings.Default.MRUManage.Update(strName);
                    MsgBox.PopupTip(this, Properties.Resources.M_SaveEnd, PlacementMode.Center, 2000, 12);
                }
                else
                {
                    MsgBox.Show(this, Properties.Resources.E_Save + "\n\n" + strName, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                MsgBox.Show(this, string.IsNullOrEmpty(strName) ? ex.Message :
                    Properties.Resources.E_Save + "\n\n" + strName, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private async Task LoadFrameData(string path)
        {
            // _vSdata is filled here and kept while the frames open, because event_Media looks up
            // each frame's saved state in it. MediaOpen is called directly rather than OpenMedia,
            // which would clear the list.
            _vSdata.Clear();
            _FrameFile = path;
            _MediaPath = Path.GetDirectoryName(path) ?? string.Empty;

            var winText = App.LoadFrame(path, _vSdata);
            // An empty window text means the load failed; the file is then dropped from the MRU
            // list and the frame file forgotten.
            if (!string.IsNullOrEmpty(winText))
            {
                Win32API.SetWindowPosition(winText, this, true, false);
                foreach (var data in _vSdata)
                {
                    // Every frame opens with margin index 0, 800 ms apart; their saved offsets are
                    // applied later in event_Media's Start branch.
                    await MediaOpen(data.path, 0);
                    await Task.Delay(800);          //0.8s
                }
                Title = @$"{Properties.Resources.AppName} - {Path.GetFileNameWithoutExtension(path)}";
            }
            else
            {
                MsgBox.Show(this, Properties.Resources.E_Load + "\n\n" + path, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                Properties.Settings.Default.MRUManage.Remove(path);
                Properties.Settings.Default.MRUManage.Update("");
                _FrameFile = string.Empty;
            }
        }

        private void sort_Clicked(object? sender, RoutedEventArgs? e)
        {
            // Lays the frames out in a grid. countX is the number of rows and countY the number of
            // columns, since width is divided by countY and height by countX. 2 frames give one
            // row of two, 3–4 a 2×2 grid, and 5–6 three rows of two. From 7 on, the smallest side
            // i ≥ 3 with count ≤ i² gives the columns, with one row fewer when count ≤ i(i−1): 7
            // gives 3×3 and 11 gives 3 rows of 4. Beyond 100 no size fits, countX stays 1 and
            // nothing moves.
            var frameCount = _vFrame.Count;
            if (frameCount == 0) return;
            //--フレームを均等に並べる
            int countX = 1, countY = 1;
            switch (frameCount)
            {
                case 1: countX = countY = 1; break;
                case 2: countX = 1; countY = 2; break;
                case 3:
                case 4: countX = countY = 2; break;
                case 5:
                case 6: countX = 3; countY = 2; break;
                default:
                    for (int i = 3; i <= 10; i++)
                    {
                        if (frameCount <= i * i)
                        {
                            countY = i;
                            countX = frameCount <= i * (i - 1) ? i - 1 : i;
                            break;
                        }
                    }
                    if (countX == 1) return;
                    break;
            }

            // Frames are placed in path order, ignoring case, and _vFrame keeps that order
            // afterwards.
            _vFrame.Sort(delegate (MediaFrame a, MediaFrame b)
            {
                return string.Compare(a.Path, b.Path, StringComparison.OrdinalIgnoreCase);
            });

            // Cell sizes leave 10 px horizontally and 80 px vertically for margins. Each frame's
            // animation starts place × tim later, so four frames start at 0, 250, 500 and 750, and
            // the last always begins within 1000.
            var width = (rulerCanvas.ActualWidth - 10) / countY;
            var height = (rulerCanvas.ActualHeight - 80) / countX;
            var place = 0;
            int count_x = 0, count_y = 0;
            var tim = 1000 / frameCount;

            foreach (var each in _vFrame)
            {
                // Cell centre minus a fixed offset. On a 1210×880 canvas with four frames each
                // cell is 600×400, so the frame in row 0, column 1 with a ratio under 1.1 goes to
                // x = 300 + 600 − 100 = 800 and y = 200 − 70 + 80 = 210.
                var margX = width / 2 + width * count_y - 100;
                // Frames whose FrameRatio (height over width) is above 1.1 are raised 70 px more,
                // which leaves room for their taller layout.
                var margY = height / 2 + height * count_x - (each.FrameRatio() < 1.1 ? 70 : 140) + 80;
                //表示サイズ: 上下の場合縦長に小さく、左右の場合横長に小さく
                var len = each.Height < each.Width ? each.Width : each.Height;
                // Scale fits the frame's longer side into the cell's shorter side: an 800×600
                // frame in a 600×400 cell gets 400 / 800 = 0.5.
                var scale = height < width ? height / len : width / len;

                var miniature = new FrameAnimate(700, place * tim);
                miniature.Position(new Point(each.X ?? 0, each.Y ?? 0), new Point(margX, margY));
                miniature.Angle(each.Angle ?? 0, 0);
                miniature.Scale(new Size(each.ScaleX ?? 1, each.ScaleY ?? 1), new Size(scale, scale));
                each.AnimateToPosition(miniature);

                count_y++;
                // Columns fill first; when count_y reaches countY the next row starts.
                if (countY <= count_y) { count_x++; count_y = 0; }
                place++;
            }
        }

        /// <summary>
        /// フレームを作成
        /// </summary>
        private void CreateFrame(MediaFrame media)
        {
            _vFrame.Add(media);
            rulerCanvas.Children.Add(media);
            // The new frame becomes the active one at once.
            Change_Zoder(media);
        }

        /// <summary>
        /// 画像をすべて削除
        /// </summary>
        private void RemoveAll()
        {
            // Releases every frame and clears the list afterwards, since removing from _vFrame
            // inside the loop would break the enumeration.
            foreach (var frame in _vFrame)
            {
                RemoveFrame(frame);
            }
            _vFrame.Clear();
            _Active = null;
            thumbList.Active(null);
        }
        /// <summary>
        /// 表示中の画像を削除
        /// </summary>
        private void DestroyFrame(MediaFrame elm)
        {
            var media = _vFrame.Find(f => f == elm);
            if (media != null)
            {
                // RemoveFrame is called before the list removal; the loop below then activates the
                // first remaining frame, if there is one.
                RemoveFrame(media);
                _vFrame.Remove(media);
                if (media == _Active)
                {
                    _Active = null;
                    thumbList.Active(null);
                }
            }
            // After removal, the first remaining frame, if any, gets ActiveFrame(); the close,
            // sort and save buttons are enabled only while frames remain.
            foreach (var first in _vFrame) { first.ActiveFrame(); break; }
            closeMedia.IsEnabled = sortMedia.IsEnabled = saveFrame.IsEnabled = (0 < _vFrame.Count);
        }

        /// <summary>
        /// フレームを削除
        /// </summary>
        private void RemoveFrame(MediaFrame media)
        {
            if (media == null) return;
            media.Release();
            rulerCanvas.Children.Remove(media);
        }

        /// <summary>
        /// Only the active frame takes the requested mute state and every other frame is always
        /// muted, so at most one frame is heard.
        /// </summary>
        private void setMute(bool bMute)
        {
            foreach (MediaFrame elm in _vFrame)
                elm.IsMuted = (elm == _Active) ? bMute : true;
        }

        /// <summary>
        /// 再生処理
        /// </summary>
        private async Task video_Play()
        {
            if (_Active != null)
            {
                // Volume and speed come from the sliders before Play, so a frame resumes with the
                // current panel settings.
                _Active.Volume = VolumSlider;
                await _Active.SpeedSet(SpeedSlider);
                _Active.Play();
            }
        }

        /// <summary>
        /// ポーズ処理
        /// </summary>
        private void video_Pause()
        {
            if (_Active != null)
            {
                _Active.Pause();
            }
        }

        /// <summary>
        /// ドロップ＆ドラグ開始
        /// </summary>
        /// <param name="strName">ファイル名、複数候補の場合は＊で連結</param>
        private async Task OpenMedia(string? strName)
        {
            // Restores a minimized window even when there is nothing to open.
            if (WindowState.Minimized == WindowState)
                WindowState = WindowState.Normal;

            if (string.IsNullOrEmpty(strName))
                return;

            // Several names can arrive joined by '*': "a.jpg*b.mp4" opens two files, and empty
            // pieces from "**" are dropped.
            string[] files = strName.Split('*', StringSplitOptions.RemoveEmptyEntries);
            await OpenMedia(files);
        }

        /// <summary>
        /// スクリーンセーバーとスリープの抑止／解除
        /// </summary>
        private void SaverDeterrent(bool on)
        {
            // Suppression turns on only while some video plays and off only when none does, so
            // closing one of two playing videos keeps the screen awake.
            bool videoPlaying = false;
            foreach (var media in _vFrame)
            {
                if (media.isVideo && media.isPlaying)
                {
                    videoPlaying = true; break;
                }
            }

            if (videoPlaying && on && isSupresses == false)
            {
                Suppresses.Saver(true, true);
                isSupresses = true;
            }
            if (!videoPlaying && !on && isSupresses == true)
            {
                Suppresses.Saver(false, true);
                isSupresses = false;
            }
        }

        /// <summary>
        /// ボタン押下のイベント
        /// </summary>
        private async void event_Media(object? sender, MediaEventArgs e)
        {
            // Single handler for each frame's life-cycle events; the state says which step was
            // reached.
            if (sender is not MediaFrame elm) return;

            if (MediaEventArgs.EndState.Active == e.State)
            {   //--選択されたフレームを前面へ
                Change_Zoder(elm);
                expVideo.Visibility = elm.UseControl ? Visibility.Visible : Visibility.Collapsed;
                // A still image gets no play controls, and every frame is muted because the active
                // one has nothing to play.
                if (!elm.UseControl)
                {
                    btnPlay.IsEnabled = btnPause.IsEnabled = btnStop.IsEnabled = false;
                    setMute(true);
                    return;
                }
                // Slider values are copied from the newly active frame with updates held, so the
                // ValueChanged handlers don't seek or change speed while switching.
                isHoldUpdate = true;
                SpeedSlider = elm.SpeedRatio;
                sliderPosition.Maximum = elm.PlayTime;
                sliderPosition.Value = elm.Position.TotalMilliseconds;
                isHoldUpdate = false;
                SpeedRateDisp();
                UpdateTime();
                setMute(isMuted);
                elm.Volume = VolumSlider;
                changePlayButton(isPlaying, isPaused);
            }
            else if (MediaEventArgs.EndState.Start == e.State)
            {
                // With a frame file loaded, the MRU gets the frame file once its last listed media
                // starts, and that media also restores the panel's expanded state and volume.
                // Otherwise the media path itself goes to the MRU.
                if (0 < _vSdata.Count)
                {
                    var last = _vSdata.Last();
                    if (last.path != null && last.path.Equals(elm.Path, StringComparison.OrdinalIgnoreCase))
                    {   //--フレームファイルの最後の画像
                        Properties.Settings.Default.MRUManage.Update(_FrameFile);
                        if (elm.UseControl)     //--VIDEO
                        {
                            expVideo.IsExpanded = isExpanded;
                            elm.Volume = VolumSlider;
                        }
                    }
                }
                else
                {
                    Properties.Settings.Default.MRUManage.Update(elm.Path);     //MRUに保存
                }

                // Setting the slider to 1 also resets the speed display. The mute is lifted later
                // by setMute, either when OpenMedia finishes or when the frame becomes active.
                if (elm.UseControl)             //Imageの場合無条件に消音
                {   //--Speedを一旦標準にしてサムネイル用にMute
                    elm.IsMuted = true;
                    SpeedSlider = 1;
                    SpeedRateDisp();
                }
                elm.Play();

                //保存ファイルから位置と回転、移動を復帰
                var jump = true;
                // A frame found in the loaded frame file animates from the origin, 10 degrees and
                // 0.2 scale to its saved offset, angle and scale. Any other frame has its start
                // margin set to zero and takes its default placement.
                var data = _vSdata.Find(f => f.path != null && f.path.Equals(elm.Path, StringComparison.OrdinalIgnoreCase));
                if (data != null)
                {
                    var anim = new FrameAnimate(700, 50);
                    anim.ease.EasingMode = EasingMode.EaseIn;    //ゆっくり始まり加速
                    anim.Position(new Point(0, 0), new Point(data.offsetX, data.offsetY));
                    anim.Angle(10, data.angle);
                    anim.Scale(new Size(0.2, 0.2), new Size(data.scaleX, data.scaleY));
                    elm.AnimateToPosition(anim);
                    jump = false;
                }
                if (jump)
                {
                    elm.DispMargin = new Point(0, 0);
                    elm.AnimateToPosition(true);
                }

                //--エフェクト反映
                elm.MyEffect = _MyEffect;
            }
            else if (MediaEventArgs.EndState.Open == e.State)
            {
                // Open is raised once the media is loaded, so its length is known here.
                closeMedia.IsEnabled = sortMedia.IsEnabled = saveFrame.IsEnabled = (0 < _vFrame.Count);
                if (!elm.UseControl) return;    //もどる卍

                var paused = false;
                if (_vSdata.Count == 0)
                {
                    // A start time sent through WM_COPYDATA is used only if it is positive and
                    // shorter than the media, and is then reset to zero. A time past the end, such
                    // as 00:01:30 on a 60 s clip, is ignored and left in place.
                    var span = TimeSpan.Zero;
                    if ((TimeSpan.Zero < App.StartTime) &&
                        (App.StartTime.TotalMilliseconds < elm.PlayTime))
                    {
                        span = App.StartTime;
                        App.StartTime = TimeSpan.Zero;
                    }
                    var vMark = new List<long>();
                    var old = TimeSpan.Zero;
                    // A file already in the movie list gets its stored position and scene marks; a
                    // new file is added with the chosen start.
                    if (Properties.Settings.Default.MovieList.Search(elm.Path, ref old, vMark))
                    {
                        // With the Top style (/top) the stored point is not applied here; Check
                        // (/chk) resumes without asking, and Normal asks first.
                        if ((TimeSpan.Zero == span) && (PlayStyle.Top != App.Playback))
                        {
                            if ((PlayStyle.Check == App.Playback) ||
                                (MessageBoxResult.Yes == MsgBox.Show(this, Properties.Resources.M_Play, Title,
                                    MessageBoxButton.YesNo, MessageBoxImage.Question)))
                                span = old;
                        }
                    }
                    else
                    {
                        Properties.Settings.Default.MovieList.Add(elm.Path, span);
                    }

                    //--film down (SceneToImage Update)
                    if (elm.isVideo)
                    {
                        // Scene thumbnails are generated on the dispatcher with the stored marks
                        // before the position is set.
                        await Dispatcher.BeginInvoke(new Func<Task>(async () => { await elm.Thumbnail(vMark); }));
                    }
                    elm.Position = span;        //→MediaElement(.DataContext無)の場合、ここに到達する

                    //--Volume,Speed
                    elm.Volume = VolumSlider;
                    elm.Play();
                }
                else
                {
                    // With a frame file loaded, position, marks and pause state come from its
                    // entry instead of from the movie list.
                    var data = _vSdata.Find(d => d.path != null && d.path.Equals(elm.Path, StringComparison.OrdinalIgnoreCase));
                    if (data != null)
                    {
                        if (elm.isVideo)
                        {
                            await Dispatcher.BeginInvoke(new Func<Task>(async () => { await elm.Thumbnail(data.vMark); }));
                        }
                        elm.Position = data.position;   //MediaElementの場合、ここに到達する
                        if (data.pause)
                        {       // 一時停止状態にするため
                            paused = true;
                            elm.Pause();
                        }
                    }
                }
                // Slider range and value are set with updates held, so this doesn't trigger a
                // seek.
                isHoldUpdate = true;
                sliderPosition.Maximum = elm.PlayTime;
                sliderPosition.Value = elm.Position.TotalMilliseconds;
                isHoldUpdate = false;
                changePlayButton(true, paused);
                SaverDeterrent(true);
            }
            else if (MediaEventArgs.EndState.Destroy == e.State)
            {
                expVideo.Visibility = Visibility.Collapsed;
                // Before the frame goes, its position (and for video its thumbnails) is stored in
                // the movie list; for video a scene file and the MRU image are also written.
                if (elm.UseControl)
                {
                    var path = elm.Path;
                    var position = elm.Position;
                    if (elm.isMusic)    //〔再生位置、サムネイル〕更新
                    {
                        Properties.Settings.Default.MovieList.Rep(path, position, null);
                    }
                    else
                    {
                        Properties.Settings.Default.MovieList.Rep(path, position,
                            elm.isThumb ? elm.vThumb1 : null);

                        await FileThumbnail.ThumbnailImage.SceneToFile(path, App.WorkPath, position);
                        await Properties.Settings.Default.MRUManage.ImageUpdate(path, true);
                    }
                }
                DestroyFrame(elm);
                SaverDeterrent(false);
            }
            //Ended or Failed
            else if (MediaEventArgs.EndState.Ended == e.State)
            {
                // GIFs loop by seeking to 1 ms and playing again. Other media stop, then either
                // replay when Repeat is set or show the play button and release screen-saver
                // suppression.
                if (elm.isGif)          //GIF LOOP
                {
                    elm.Position = TimeSpan.FromMilliseconds(1);
                    elm.Play();
                }
                else if (elm.UseControl)
                {
                    elm.Stop();
                    if (Properties.Settings.Default.Repeat)
                    {
                        elm.Play();
                    }
                    else
                    {
                        changePlayButton(false, true);
                        SaverDeterrent(false);
                    }
                }
            }
            else if (MediaEventArgs.EndState.Failed == e.State)
            {
                // A file that can't be played is reported, removed from the MRU list, and its
                // frame destroyed.
                MsgBox.Show(this, Properties.Resources.E_Play + "\n\n" + elm.Path, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                expVideo.Visibility = Visibility.Collapsed;
                Properties.Settings.Default.MRUManage.Remove(elm.Path);
                Properties.Settings.Default.MRUManage.Update("");
                DestroyFrame(elm);
                SaverDeterrent(false);
            }
        }

        /// <summary>
        /// Z-オーダーを変更する
        /// </summary>
        private void Change_Zoder(MediaFrame? uie)
        {
            if (uie == null) return;

            // The previous active frame goes back to z-index 0 and loses its highlight but keeps
            // the shader effect. The new one is raised to 11 and takes the current opacity, scene
            // list and tip images.
            if (_Active != null)
            {
                Panel.SetZIndex(_Active, 0);
                //avtive effect
                _Active.MyEffect = _MyEffect;
                _Active.Effect = null;
            }
            Panel.SetZIndex(uie, 11);
            _Active = uie;
            _Active.Opacity = _Opacity;

            thumbList.Active(_Active.Thumb);
            buttonScene.IsEnabled = _Active.Thumb.isThumb;
            floatingTip.ImageList = _Active.vThumb2;
            ActiveFrame(_Active);
        }

        /// <summary>
        /// 選択中フレームを目立たせる
        /// </summary>
        private void ActiveFrame(MediaFrame? uie)
        {
            //--非操作中のエレメントの色
            if (isEffectOk && (uie != null))
            {
                // Highlights the active frame with a soft plum glow; a shadow depth of 0 means no
                // offset. Skipped when effects failed the startup check.
                var fadePic = new DropShadowEffect();
                fadePic.Color = Colors.Plum;
                fadePic.BlurRadius = 12.30;
                fadePic.ShadowDepth = 0;
                fadePic.Direction = 327.90;
                uie.Effect = fadePic;
                uie.MyEffect = _MyEffect;
            }
        }

        /// <summary>
        /// エフェクト反映
        /// </summary>
        /// <remarks>Shader Build に　/nologo /I "$(SolutionDir)/MyEffect/" を設定しておいて\Image/Touch\ を定義しておく</remarks>
        private void EffectBox_SelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            // Index 0 clears the effect: _MyEffect is null, and ActiveFrame hands that null to the
            // active frame. Indices 1–10 load the matching pixel shader, and any other index
            // leaves it null.
            var i = EffectBox.SelectedIndex;
            if ((i < 0) || (isEffectOk == false)) return;
            _MyEffect = null;
            switch (i)
            {
                case 0:     //無
                    ActiveFrame(_Active);
                    return;
                case 1:     //GrayScale
                    _MyEffect = new MyEffect("pack://application:,,,/effect/Grayscale.ps");
                    break;
                case 2:     //Sepia
                    _MyEffect = new MyEffect("pack://application:,,,/effect/Sepia.ps");
                    break;
                case 3:     //Mosaic
                    _MyEffect = new MyEffect("pack://application:,,,/effect/Mosaic.ps");
                    break;
                case 4:     //Invert
                    _MyEffect = new MyEffect("pack://application:,,,/effect/Invert.ps");
                    break;
                case 5:     //Sobel
                    _MyEffect = new MyEffect("pack://application:,,,/effect/SobelFilter.ps");
                    break;
                case 6:     //ZoomBlur
                    _MyEffect = new MyEffect("pack://application:,,,/effect/ZoomBlur.ps");
                    break;
                case 7:     //Ripple
                    _MyEffect = new MyEffect("pack://application:,,,/effect/Ripple.ps");
                    break;
                case 8:     //Watery
                    _MyEffect = new MyEffect("pack://application:,,,/effect/Watery.ps");
                    break;
                case 9:     //Wave
                    _MyEffect = new MyEffect("pack://application:,,,/effect/Wave.ps");
                    break;
                case 10:    //Zoom
                    _MyEffect = new MyEffect("pack://application:,,,/effect/Zoom.ps");
                    break;
            }
            if (_Active != null) _Active.MyEffect = _MyEffect;
        }

        /// <summary>
        /// 透過度が変更されたら反映する
        /// </summary>
        private void TranceBox_SelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            // Five steps from opaque down to 0.2. Only the active frame changes now; other frames
            // keep the opacity they had.
            int i = TranceBox.SelectedIndex;
            if (i < 0) return;

            switch (i)
            {
                case 0: _Opacity = 1.0; break;
                case 1: _Opacity = 0.8; break;
                case 2: _Opacity = 0.6; break;
                case 3: _Opacity = 0.45; break;
                case 4: _Opacity = 0.2; break;
            }
            if (_Active != null) _Active.Opacity = _Opacity;
        }

        private void ColorBox_Loaded(object? sender, RoutedEventArgs e)
        {
            if (sender is not ComboBox comboBox) return;

            comboBox.ItemsSource = vBackList;

            // A saved color that matches no named color is appended unnamed and the list rebound
            // so the combo sees it; FindLast picks that appended entry.
            var code = Properties.Settings.Default.BackColor;
            comboBox.SelectedItem = vBackList.Find(s => s.Code == code);
            if (comboBox.SelectedItem != null) return;

            vBackList.Add(new ColorData(code, ""));
            comboBox.ItemsSource = null;        //いったんクリア
            comboBox.ItemsSource = vBackList;   //登録しなおし
            comboBox.SelectedItem = vBackList.FindLast(s => s.Code == code);

        }

        private void ColorBox_SelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            if (sender is not ComboBox comboBox) return;
            if (comboBox.SelectedItem is not ColorData settings) return;

            // The ruler line uses the inverted color so it stays visible. The text colour is
            // chosen against the background and published through DataContext as ForegroundBrush.
            Properties.Settings.Default.BackColor = settings.Code;
            var code = ColorCheck.Inverted(settings.Code);
            rulerCanvas.LineColor(code);
            Transparency = (Colors.Transparent == settings.Code);

            SetBackColor();
            ComboBoxTheme(settings.Code);
            code = ColorCheck.chooseTextColor(settings.Code);
            DataContext = new
            {
                ForegroundBrush = new SolidColorBrush(code),
            };
        }

        private void ComboBoxTheme(Color color)
        {
            // The dark combo theme applies only when the system is in dark mode and the background
            // is transparent.
            ColorTheme.ComboBoxTheme(_Theme.DarkMode && (Colors.Transparent == color), color);
        }

        /// <summary>
        /// メディアファイルを開く
        /// </summary>
        private async Task OpenFile()
        {
            var file = string.Empty;
            try
            {
                if (!Directory.Exists(_MediaPath))
                    _MediaPath = Environment.GetFolderPath(System.Environment.SpecialFolder.MyVideos);

                var dlg = new OpenFileDialog
                {
                    InitialDirectory = _MediaPath,
                    Filter = MediaExtensions.Filter,
                    Title = Properties.Resources.M_Media
                };
                if (dlg.ShowDialog(this) == false)
                    return;

                file = dlg.FileName;
                // A file picked here is not part of a frame file, so saved frame data is cleared;
                // the folder is remembered only after opening succeeds.
                _vSdata.Clear();
                _FrameFile = string.Empty; //単画像の場合
                await OpenMedia(file);
                _MediaPath = Path.GetDirectoryName(file) ?? string.Empty;
            }
            catch (Exception ex)
            {
                MsgBox.Show(this,
                    string.IsNullOrEmpty(file) ? ex.Message : Properties.Resources.E_Load + "\n\n" + file,
                    Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void displaySettingsChanged(object? sender, EventArgs e)
        {
            // Any display settings change maximizes the window.
            WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// スライダー更新
        /// </summary>
        private void sliderTimer_Tick(object? sender, EventArgs e) { UpdateTime(); }
        /// <summary>
        /// 位置更新
        /// </summary>
        private void UpdateTime()
        {
            if (isHoldUpdate || _Active == null) return;

            if (!UseControl)        //サムネイルをドラグする場合は操作許可する
            {
                PlayTime2.Text = string.Empty;
                return;
            }

            // Skipped while the media reports less than 1000 ms, so media that isn't loaded shows
            // no times.
            if (_Active.PlayTime < 1000) return; //キャンセル時に当たる
            // Both labels come from the slider value. A 90 s length at 30 s shows 00:00:30 elapsed
            // and 00:01:00 remaining; under half a second the first label reads "Position".
            isHoldUpdate = true;
            sliderPosition.Value = _Active.Position.TotalMilliseconds;
            TimeSpan startTime = TimeSpan.FromMilliseconds(sliderPosition.Value);
            TimeSpan endTime = TimeSpan.FromMilliseconds(_Active.PlayTime) - startTime;

            PlayTime2.Text = $"{endTime:hh\\:mm\\:ss}";
            PlayTime1.Text = $"{(0.5 < startTime.TotalSeconds ? $"{startTime:hh\\:mm\\:ss}" : "Position")}";
            isHoldUpdate = false;
        }

        /// <summary>
        /// 再生、一時停止ボタンの見た目変更
        /// </summary>
        private void changePlayButton(bool bPlay, bool bPause)
        {
            // bPause picks which of play and pause is shown; stop is enabled only while playing.
            if (bPause)
            {
                btnPlay.Visibility = Visibility.Visible;
                btnPause.Visibility = Visibility.Collapsed;
                btnPlay.IsEnabled = true;
            }
            else
            {
                btnPlay.Visibility = Visibility.Collapsed;
                btnPause.Visibility = Visibility.Visible;
                btnPause.IsEnabled = true;
            }
            btnStop.IsEnabled = bPlay;
        }

        /// <summary>
        /// 再生ボタン操作時
        /// </summary>
        private async void play_Executed(object? sender, ExecutedRoutedEventArgs? e)
        {
            if (!UseControl) return;

            await video_Play();
            changePlayButton(true, false);
        }

        /// <summary>
        /// 一時停止ボタン操作時
        /// </summary>
        private void pause_Executed(object? sender, ExecutedRoutedEventArgs? e)
        {
            if (!UseControl) return;

            video_Pause();
            changePlayButton(true, true);
        }

        /// <summary>
        /// 停止ボタン操作時
        /// </summary>
        private void stop_Executed(object? sender, ExecutedRoutedEventArgs? e)
        {
            if (!UseControl) return;

            if (_Active != null) _Active.Stop();
            changePlayButton(false, true);
        }

        /// <summary>
        /// リピート再生
        /// </summary>
        private void Repeat_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the label toggles the repeat checkbox.
            chkRepeat.IsChecked = !(chkRepeat.IsChecked);
        }

        /// <summary>
        /// テキストブロックがマウスクリックされたら消音、アイコン表示Volumeスライダーを非表示
        /// </summary>
        private void textVolume_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MutedChange();
        }

        /// <summary>
        /// 消音切り替え⇔解除
        /// </summary>
        private void MutedChange()
        {
            isMuted = !isMuted;
            setMute(isMuted);
            MutedStyle();
        }

        private void MutedStyle()
        {
            // Muting hides the volume slider, so the position slider is resized to the new free
            // width.
            sliderVolume.Visibility = isMuted ? Visibility.Collapsed : Visibility.Visible;
            volume.Foreground = new SolidColorBrush(isMuted ? Colors.Red : Colors.White);
            volume.ToolTip = isMuted ? Properties.Resources.T_Unmute : Properties.Resources.T_Mute;
            SliderSizeChange();
        }

        /// <summary>
        /// 音量スライダー
        /// </summary>
        private void sliderVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Volume = VolumSlider;
            sliderVolume.ToolTip = sliderVolumeTip();
        }

        /// <summary>
        /// The tooltip shows the stored Volume setting.
        /// </summary>
        private string sliderVolumeTip()
        {
            return string.Format(Properties.Resources.T_Volum, Properties.Settings.Default.Volume);
        }

        /// <summary>
        /// speed テキストブロックがマウスクリックされたらスピードの数値表示、スライダーの表示、非表示
        /// </summary>
        private void speedText_MouseDown(object sender, MouseButtonEventArgs e)
        {
            isSpeedDisp = !isSpeedDisp;
            sliderSpeedRatio.Visibility = isSpeedDisp ? Visibility.Visible : Visibility.Collapsed;
            SpeedRateDisp();
            SliderSizeChange();
        }

        /// <summary>
        /// 再生速度
        /// </summary>
        private void SpeedRateDisp()
        {
            // With the speed slider hidden, the label shows the number instead, e.g. "Speed x
            // 1.5".
            var strTmp = "Speed";
            if (!isSpeedDisp)
            {
                strTmp += $" x {SpeedSlider:F1}";
            }
            speed.Text = strTmp;
            speed.ToolTip = sliderSpeedRatioTip();
        }

        /// <summary>
        /// 再生速度(Shortcutから)
        /// </summary>
        private void ChangeSpeed(Key key)
        {
            if (_Active == null) return;
            if (!_Active.UseControl) return; //画像ファイル

            // D slows by 0.1 at or below 1 and by 0.5 above it. U speeds up by 0.1 below 1 and by
            // 0.5 from 1 on, and N resets to 1. At 1.0, U gives 1.5 and D gives 0.9, and the
            // setter floors the result at 0.1.
            var sp = SpeedSlider;
            sp = key switch
            {       // D:減速 U:加速 N:標準
                Key.D => (sp <= 1 ? sp - 0.1 : sp - 0.5),
                Key.U => (sp < 1 ? sp + 0.1 : sp + 0.5),
                _ => 1,
            };
            if (SpeedSlider != sp) SpeedSlider = sp;
            SpeedRateDisp();
        }

        /// <summary>
        /// 再生速度スライダー
        /// </summary>
        private async void sliderSpeedRatio_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Ignored while dragging; the speed is applied once in DragCompleted.
            if (isHoldUpdate || _Active == null) return;
            await _Active.SpeedSet(SpeedSlider);
            speed.ToolTip = sliderSpeedRatioTip();
        }

        private void sliderSpeedRatio_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            isHoldUpdate = true;
        }
        private async void sliderSpeedRatio_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            isHoldUpdate = false;
            if (_Active == null) return;
            await _Active.SpeedSet(SpeedSlider);
            speed.ToolTip = sliderSpeedRatioTip();
        }

        private string sliderSpeedRatioTip()
        {
            return string.Format(Properties.Resources.T_Speed, SpeedSlider);
        }

        /// <summary>
        /// position テキストブロックがマウスクリックされたら位置表示、スライダーの表示、非表示
        /// </summary>
        private void positionText_MouseDown(object sender, MouseButtonEventArgs e)
        {
            isPosisDisp = !isPosisDisp;
            sliderPosition.Visibility = isPosisDisp ? Visibility.Visible : Visibility.Collapsed;
            SliderSizeChange();
        }

        /// <summary>
        /// スライダーの長さ調整
        /// </summary>
        private void SliderSizeChange(bool delay = true)
        {
            // Resizes only when the position slider is visible for video or music in an expanded
            // panel. The slider stretches from its left edge to the window's right edge, less the
            // remaining-time label and a 36 px gap, all scaled by the monitor-to-system DPI ratio.
            // A window of 1000, slider at x 300, label 64 and ratio 1 give 1000 − 400 = 600.
            // Widths under 100 are left alone.
            if (!UseControl || !isPosisDisp || expVideo.IsExpanded == false) return; //表示中のみ
            var dpi = Libs.GetDpi(Handle);
            double rate = dpi.DpiScaleX / SystemDpi;
            //見た目が左に移動するとずれる。アニメ終わりではスライダーターが小さくなる

            void SizeChange()
            {   //--PlayTime2距離 36pix 加味
                var playTimeWidth = (PlayTime2.ActualWidth + 36) * rate;
                //ターゲットエレメントをウインドウ座標に変換
                var target = sliderPosition.TranslatePoint(new Point(0, 0), this);
                //ウインドウ末端まで
                var max = this.ActualWidth - (target.X + playTimeWidth);
                if (max < 100) return;

                sliderPosition.Width = max / rate;
            }

            if (!delay) SizeChange();
            else
            {
                // One-shot timer that stops on its first tick, 200 ms later, so the layout has
                // settled before measuring.
                var timer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(200) };
                timer.Start();
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    SizeChange();
                };
            }
        }

        /// <summary>
        /// ポジションスリーダー
        /// </summary>
        private void sliderPosition_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //視聴位置が変化したら反映、再生中でも反応しなくてはならない
            if (isHoldUpdate || _Active == null) return;
            // Seeks on every user change; programmatic updates set isHoldUpdate first so they
            // don't come back here.
            _Active.Position = TimeSpan.FromMilliseconds(sliderPosition.Value);
        }
        private void sliderPosition_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            isHoldUpdate = true;
        }
        private void sliderPosition_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // A drag seeks only when released.
            isHoldUpdate = false;
            if (_Active == null) return;
            _Active.Position = TimeSpan.FromMilliseconds(sliderPosition.Value);
        }

        /// <summary>
        /// ビデオシーン
        /// </summary>
        private void sliderPosition_MouseMove(object sender, MouseEventArgs e)
        {
            if (_Active == null || !_Active.isVideo) return;
            // Shows the scene preview for the cursor's spot on the slider, mapped over the video
            // length; video only.
            if (!floatingTip.IsOpen) floatingTip.IsOpen = true;     //リストが用意できたら、操作有効

            var pt = e.GetPosition(sliderPosition);     //sliderからマウスカーソルの位置
            floatingTip.SetScene(pt, sliderPosition.Width, _Active.PlayTime, SystemDpi);
        }

        private void sliderPosition_MouseLeave(object sender, MouseEventArgs e)
        {
            floatingTip.IsOpen = false;
        }

        /// <summary>
        /// エクスプローラーからドラッグ時
        /// </summary>
        private void media_DragOver(object sender, DragEventArgs e)
        {
            // Accepts only file drops, as copy.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effects = DragDropEffects.Copy;
            else
                e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// エクスプローラーからドロップ
        /// </summary>
        private async void media_Drop(object? sender, DragEventArgs e)
        {
            if (e.Data.GetData(DataFormats.FileDrop) is not string[] strFiles) return;
            await OpenMedia(strFiles);
        }

        /// <summary>
        /// ファイルを開く
        /// </summary>
        /// <param name="files">ファイル名の配列</param>
        private async Task OpenMedia(string[] files)
        {
            _vSdata.Clear();
            _FrameFile = string.Empty;

            //ドロップされた個数とファイルの有効性を判定
            bool bCheck = (files.Length > 1);
            // A single file is passed on unchecked; with several, only existing files with a
            // supported extension open. no counts down, so three files get margins 2, 1 and 0, and
            // the first of seven starts at 6 % 5 = 1. Opens are 500 ms apart, and the mute state
            // is applied to all frames at the end.
            var no = files.Length;
            foreach (var path in files)
            {
                no--;       //Margin用
                if (!bCheck || (File.Exists(path) && MediaExtensions.isSupport(Path.GetExtension(path).ToLower())))
                {
                    await MediaOpen(path, no);
                    await Task.Delay(500);
                }
            }
            setMute(isMuted);
        }

        /// <summary>
        ///  ファイルを開く
        /// </summary>
        private async Task MediaOpen(string strName, int no)
        {
            if (strName == null) return;

            // A frame file replaces everything: the panel's expanded state is saved, the panel
            // collapsed, and all frames released before loading.
            if (MediaExtensions.isFrame(Path.GetExtension(strName).ToLower()))
            {
                isExpanded = expVideo.IsExpanded;       //動画でない場合、変更せずに保存しておいた値を復元する
                expVideo.IsExpanded = false;            //フレーム復帰時は非表示
                RemoveAll();
                await LoadFrameData(strName);
            }
            else
            {
                var media = new MediaFrame(strName); //プレイヤーのインスタンス生成
                media.EventMedia += event_Media;
                media.MouseRightButtonUp += video_MouseRightButtonUp;
                media.DispMargin = DispMargin[no % DispMargin.Length];
                if (media.isVideo)
                {
                    // The scene button stays disabled until thumbnail creation reports its result;
                    // the handler then detaches itself so it runs once.
                    buttonScene.IsEnabled = false;     //サムネイル作成中は無効
                    FileThumbnail.ThumbnailImage.EndThumbnailHandler? handler = null;
                    handler = (s, e) =>
                    {
                        buttonScene.IsEnabled = e;          //作成結果で有効化
                        media.Thumb.EndThumbnail -= handler;//イベントを解除する
                    };
                    media.Thumb.EndThumbnail += handler;                //サムネイル作成完了
                }
                CreateFrame(media);
                expVideo.Visibility = (media.UseControl ? Visibility.Visible : Visibility.Collapsed);
                SliderSizeChange();
            }
        }

        /// <summary>
        /// CONTROの表示
        /// </summary>
        private void expVideo_Expanded(object sender, RoutedEventArgs e)
        {
            // The 1 s timer runs only while the panel is expanded.
            if (!sliderTimer.IsEnabled) sliderTimer.Start();
            UpdateTime();
            expVideo.ToolTip = null;
            SliderSizeChange();
        }
        /// <summary>
        /// CONTROの非表示
        /// </summary>
        private void expVideo_Collapsed(object sender, RoutedEventArgs e)
        {
            if (sliderTimer.IsEnabled) sliderTimer.Stop();
            expVideo.ToolTip = Properties.Resources.T_Ctrl;
        }

        /// <summary>
        /// ホイールで表示中エレメントの拡大操作
        /// </summary>
        private void Grid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel up zooms the active frame by 1.1 and wheel down by 0.9. Ignored while the
            // scene list is open, and handled so parents don't scroll.
            if ((_Active == null)||thumbList.IsOpen) return;
            /*親へ伝搬させない*/
            e.Handled = true;

            if (0 < e.Delta) _Active.Scale(new Vector(1.1, 1.1));            // up→Asny up
            else _Active.Scale(new Vector(0.9, 0.9));           // down→Asny down
        }

        /// <summary>
        /// ルーラー操作
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            rulerCanvas.InvalidateVisual();
        }

        private void video_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            VideoScene();
        }

        private void buttonScene_Click(object sender, RoutedEventArgs e)
        {
            VideoScene();
        }

        private void VideoScene()
        {
            if (!isVideo) return;
            thumbList.PopupMenu(this);
        }

        private void thumbList_SceneChange(object sender, TimeSpan time)
        {
            if (_Active == null) return;

            // A stopped frame is played and paused so it can show an image, then its position is
            // set. A playing frame is paused, moved and resumed. Slider writes are held so they
            // don't cause a second seek.
            if (!isPlaying)
            {
                isHoldUpdate = true;    //スライダー更新の抑止
                _Active.Play();
                _Active.Pause();
                _Active.Position = time;
                sliderPosition.Value = time.TotalMilliseconds;
                isHoldUpdate = false;
            }
            else
            {
                var resume = false;
                if (isPlaying && !isPaused)
                {
                    _Active.Pause();
                    resume = true;
                }
                isHoldUpdate = true;    //スライダー更新の抑止
                _Active.Position = time;
                sliderPosition.Value = time.TotalMilliseconds;
                isHoldUpdate = false;
                if (resume) _Active.Play();
            }
        }
    }
}
