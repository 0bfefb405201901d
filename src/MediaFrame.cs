/*
 * A frame on a parent panel that shows one media file (video, music, GIF or other), which the user
 * can move, scale and rotate, and which reports its lifecycle through EventMedia. The constructor
 * classifies the file by its extension and wires up the touch and mouse handlers. OnApplyTemplate
 * then looks up the template's MediaElement, Image, marker canvases and three transforms, centers
 * the frame, sets the source and raises Start. Playback results come back through MediaOpened,
 * MediaEnded and MediaFailed, which raise Open, Ended or Failed. Touch manipulation, mouse drags
 * and the public Move/Scale/Rotation methods all edit the same rotate, scale and translate
 * transforms, and each first calls AnimateCompleted so that a running open/close animation is
 * frozen before the manual edit.
 */
using ControlLibrary;
using FileThumbnail;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace ImageTouch {
    public class MediaFrame : ContentControl {
        /// <summary>
        /// True only between a left-button press that captured the mouse and the matching release;
        /// MouseMove uses it to drag the frame.
        /// </summary>
        private bool _bMouseCapture = false;
        /// <summary>
        /// Scale and rotate modes are set from Ctrl or Shift on a press. They stay set after the
        /// button is released, so MouseMove keeps scaling or rotating until a later press finds the
        /// matching mark visible and clears them.
        /// </summary>
        private bool _bScale = false;
        private bool _bRotate = false;
        /// <summary>
        /// Set when AnimateToPosition starts the transform animations; AnimateCompleted uses it to
        /// know that animated values must be frozen into base values.
        /// </summary>
        private bool _bAnimation = false;
        /// <summary>
        /// Last mouse position in parent coordinates; each drag move adds the difference to the
        /// offset and then replaces this point.
        /// </summary>
        private Point _dragOffset;

        private MediaElement? _media = null;
        private Image? _image = null;
        private ThumbnailImage? _thumb;

        /// <summary>
        /// Scale bounds shared by Scale, touch manipulation and mouse scaling. A change that would
        /// put either axis outside 0.4–32 is dropped whole rather than clamped.
        /// </summary>
        public const double MinimumScaleFactor = 0.4;
        public const double MaximumScaleFactor = 32.0;

        /// <summary>
        /// Transforms looked up from the template in OnApplyTemplate. They stay null until then,
        /// and the transform methods return early while any one they need is null.
        /// </summary>
        public RotateTransform? _rotation   = null;
        public ScaleTransform? _scale       = null;
        public TranslateTransform? _offset  = null;

        /// <summary>
        /// Markers placed at the frame's center plus offset while mouse scale or rotate mode is on;
        /// MouseMove measures the pointer from their Canvas left/top.
        /// </summary>
        private Canvas? _scaleMark  = null;
        private Canvas? _rotateMark = null;

        private string _fileName = "";

        /// <summary>
        /// The helper is created in the constructor, so these null-forgiving accessors work from
        /// construction on.
        /// </summary>
        public ThumbnailImage Thumb => _thumb!;

        public delegate void EventMediaHandler(object sender, MediaEventArgs e);
        public event EventMediaHandler? EventMedia;

        /// <summary>
        /// Set from the file extension in the constructor, and cleared together with the playback
        /// flags when playback fails.
        /// </summary>
        public bool isVideo { get; private set; }
        public bool isMusic { get; private set; }
        public bool isGif   { get; private set; }
        public bool isPlaying { get; private set; }     // 再生ボタンを押した状態
        public bool isPaused { get; private set; }      // 一時停止した状態

        // ミュート

        public bool IsMuted {
            get { return _media?.IsMuted ?? false; }
            set { if (_media != null) _media.IsMuted = value; }
        }

        // 動画
        public bool UseControl {
            // Video and music get playback controls; GIFs and other files do not. After a failure
            // this turns false because the type flags are cleared.
            get { return isVideo || isMusic; }
        }

        public double Volume {
            get { return _media?.Volume ?? 0.0; }
            set { if (_media != null) _media.Volume = value; }
        }

        public double SpeedRatio {
            // Reports 1.0 until the template supplies a player.
            get { return _media?.SpeedRatio ?? 1.0; }
        }

        /// <summary>
        /// Resets the speed ratio to 1.0 and waits 100 ms before applying the new ratio. If the
        /// media is actively playing, it is paused for that wait and resumed afterwards; otherwise
        /// only the ratio changes. Does nothing before the template supplies a MediaElement.
        /// </summary>
        public async Task SpeedSet( double value ) {
            if (_media == null)
                return;

            _media.SpeedRatio = 1.0;

            var play = isPlaying && !isPaused;
            if( play )
                _media.Pause();

            await Task.Delay(100);

            _media.SpeedRatio = value;

            if( play )
                _media.Play();
        }

        public TimeSpan Position {
            get { return _media?.Position ?? TimeSpan.Zero; }
            set { 
                if( _media == null )
                    return;
                // While actively playing, the seek is done as pause, set position, play; when
                // paused or stopped the position is set directly.
                if( isPlaying && !isPaused ) {
                    _media.Pause();
                    _media.Position = value;
                    _media.Play();
                }
                else 
                    _media.Position = value;
            }
        }

        /// <summary>
        /// Total length in milliseconds, e.g. a 90 s clip gives 90000. Returns 0 when there is no
        /// player or while the player has no known duration.
        /// </summary>
        public double PlayTime {
            get {
                if( _media != null ) { 
                    if( _media.NaturalDuration.HasTimeSpan == false )
                        return 0.0;
                    return _media.NaturalDuration.TimeSpan.TotalMilliseconds;
                }

                return 0.0;
            }
        }
        // トランスフォーム
        public double? X => _offset?.X;
        public double? Y => _offset?.Y;
        public double? Angle => _rotation?.Angle;
        public double? ScaleX => _scale?.ScaleX;
        public double? ScaleY => _scale?.ScaleY;

        // 
        public string Path => _fileName;
        public bool isThumb => _thumb!.isThumb;

        public List<THUMB> vThumb1 => _thumb!.vThumb1;
        public List<THUMB> vThumb2 => _thumb!.vThumb2;

        // その他

        public Point DispMargin { get; set; }

        public Effect? MyEffect { 
            get => _media?.Effect;
            set { if( _media != null ) _media.Effect = value; }
        }

        // メソッド

        public void Play() {
            _media?.Play();
            isPlaying = true;
            isPaused = false;
        }

        public void Stop() {
            // Stop clears both flags, so a later Position change is applied directly without
            // pause/play.
            _media?.Stop();
            isPlaying = false;
            isPaused = false;
        }

        /// <summary>
        /// Only the first call reaches the player; repeated calls just keep isPaused true.
        /// isPlaying is left as is, so "actively playing" elsewhere means isPlaying &amp;&amp;
        /// !isPaused.
        /// </summary>
        public void Pause() {
            if( !isPaused )
                _media?.Pause();
            isPaused = true;
        }

        /// <summary>
        /// Clears the source of both the player and the image; the flags and event handlers are
        /// left unchanged.
        /// </summary>
        public void Release() {
            if( _media != null )
                _media.Source = null;
            if( _image != null )
                _image.Source = null;
        }

        public void Cancel() {
            _thumb!.Cancel();
        }

        /// <summary>
        /// Awaits thumbnail generation for this file with the given marks through the shared
        /// helper, which Cancel can also stop.
        /// </summary>
        public async Task Thumbnail( List<long> vMark ) {
            await _thumb!.Thumbnail(Path, vMark, 200, 26);
        }

        /// <summary>
        /// Records the current playback position through the thumbnail helper, for video files
        /// only.
        /// </summary>
        public void Favorite() {
            if (isVideo ) 
                _thumb!.Favorite(Path, Position);
        }


        /// <summary>
        /// Only classifies the file and hooks up input here; nothing is loaded until
        /// OnApplyTemplate, because the player and transforms come from the template.
        /// </summary>
        public MediaFrame(string file) {
            DefaultStyleKey = typeof(MediaFrame);

            _thumb = new ThumbnailImage(10);

            // The extension is lower-cased so the media checks and the .gif comparison ignore
            // case, e.g. "Clip.GIF" gives ".gif" and sets isGif.
            var ext = System.IO.Path.GetExtension(file).ToLower();

            _fileName = file;

            isVideo = MediaExtensions.isVideo(ext);
            isMusic = MediaExtensions.isMusic(ext);
            isGif =  ext == ".gif";

            // Starting size is 200×150; MediaOpened later keeps the width and recomputes the
            // height from the video's aspect ratio.
            Width = 200;
            Height = 150;

            Canvas.SetLeft(this, 0.0);
            Canvas.SetTop(this, 0.0);

            ManipulationStarting += media_ManipulationStarting;
            ManipulationDelta += media_ManipulationDelta;
            ManipulationCompleted += media_ManipulationCompleted;
            ManipulationInertiaStarting += media_ManipulationInertiaStarting;

            TouchDown += media_TouchDown;
            TouchUp += media_TouchUp;
            // Manipulation events fire on touch only while this is enabled.
            IsManipulationEnabled = true;

            MouseLeftButtonDown += media_MouseLeftButtonDown;
            MouseMove += media_MouseMove;
            MouseLeftButtonUp += media_MouseLeftButtonUp;
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            // Template parts are found by name. A missing or wrongly typed part leaves its field
            // null, and the features that need it return early.
            _media = GetTemplateChild("video") as MediaElement;

            _image = GetTemplateChild("image") as Image;

            _scaleMark = GetTemplateChild("scaleMark") as Canvas;
            _rotateMark = GetTemplateChild("rotateMark") as Canvas;
            _rotation = GetTemplateChild("rotation") as RotateTransform;
            _scale = GetTemplateChild("scale") as ScaleTransform;
            _offset = GetTemplateChild("offset") as TranslateTransform;

            // Without a parent element or a player, the frame is not centered, no source is set
            // and Start is not raised.
            if (!(VisualParent is FrameworkElement frame) || _media == null)
                return;

            //枠のサイズ
            Rect rect = new(frame.RenderSize);

            // Centers the frame in the parent: an 800×600 parent with a 200×150 frame gives
            // offsets 300 and 225. When the parent is smaller than the frame on an axis, half the
            // parent size is used instead, e.g. width 150 gives 75.
            double dispoffsetX = (rect.Width - Width) / 2.0;
            double dispoffsetY = (rect.Height - Height) / 2.0;
            if (dispoffsetX < 0.0)
                dispoffsetX = rect.Width / 2.0;
            if (dispoffsetY < 0.0)
                dispoffsetY = rect.Height / 2.0;

            // Initial pose is no rotation and scale 2 about the frame center, shifted by
            // DispMargin.
            Transform( 0.0, 2.0, dispoffsetX, dispoffsetY);

            // The handlers are attached after the source is assigned. Start is raised at the end,
            // before the media has opened.
            _media.Source = Libs.MediaUri(_fileName);
            _media.MediaOpened += video_MediaOpened;
            _media.MediaEnded += video_MediaEnded;
            _media.MediaFailed += video_MediaFailed;
            // Scrubbing, which renders frames during seeks while paused, is turned on for video
            // only.
            _media.ScrubbingEnabled = isVideo; // GIFも重い

            EventMedia?.Invoke(this, new MediaEventArgs( MediaEventArgs.EndState.Start ) );
        }

        /// <summary>
        /// Sets all three transforms at once, rotating and scaling about the center of the current
        /// Width/Height with one factor for both axes. The offset is the given value plus
        /// DispMargin, e.g. offsetX 300 with margin X 20 gives 320.
        /// </summary>
        public void Transform(double angle, double scale, double offsetX, double offsetY) {
            if (_rotation == null || _scale == null || _offset == null)
                return;

            _rotation.CenterX = Width / 2.0;
            _rotation.CenterY = Height / 2.0;
            _rotation.Angle = angle;

            _scale.CenterX = Width / 2.0;
            _scale.CenterY = Height / 2.0;
            _scale.ScaleX = _scale.ScaleY = scale;

            _offset.X = offsetX + DispMargin.X;
            _offset.Y = offsetY + DispMargin.Y;
        }

        //メディアを選択
        public void ActiveFrame() {
            EventMedia?.Invoke(this, new MediaEventArgs( MediaEventArgs.EndState.Active ) );              // 選択したのでイベント通知
        }

        // 画像の場合は高さ 1.0

        public double FrameRatio() {
            // Height over width of the video's natural size, e.g. 1920×1080 gives 0.5625. Returns
            // 1.0 when there is no player or no video width, as with images, music or media not
            // yet opened.
            if (_media == null || _media.NaturalVideoWidth == 0)
                return 1.0;

            return (double)_media.NaturalVideoHeight / _media.NaturalVideoWidth;
        }

        /// <summary>
        /// A zero angle resets the rotation to 0. Any other value is added to the current angle
        /// without wrapping, e.g. 30 added to 350 gives 380.
        /// </summary>
        public void Rotation(double angle) {
            AnimateCompleted();

            if (_rotation == null)
                return;

            if (0.0 != angle)
                _rotation.Angle += angle;
            else
                _rotation.Angle = 0.0;
        }

        /// <summary>
        /// Multiplies the current scale per axis. E.g. current 2.0 times factor 0.1 gives 0.2,
        /// which is below the minimum, so neither axis changes.
        /// </summary>
        public void Scale(Vector scale) {
            AnimateCompleted();

            if (_scale == null)
                return;

            var scaleX = _scale.ScaleX * scale.X;
            var scaleY = _scale.ScaleY * scale.Y;
            if (MinimumScaleFactor <= scaleX && scaleX <= MaximumScaleFactor && MinimumScaleFactor <= scaleY && scaleY <= MaximumScaleFactor) {
                _scale.ScaleX = scaleX;
                _scale.ScaleY = scaleY;
            }
        }

        /// <summary>
        /// Any running animation is frozen first, so the addition starts from the pose on screen.
        /// </summary>
        public void Move(Vector offset) {
            AnimateCompleted();

            if (_offset == null)
                return;

            _offset.X += offset.X;
            _offset.Y += offset.Y;
        }


        /// <summary>
        /// Runs once the player has opened the file. It fits the frame height to the video,
        /// switches between the player and the cover image, marks video and music as playing, and
        /// raises Open. It is async because it awaits the cover extraction for music.
        /// </summary>
        private async void video_MediaOpened(object sender, RoutedEventArgs e) {
            // Returns without raising Open when the sender is not a MediaElement or a template
            // part is missing.
            if (!(sender is MediaElement mediaElement) || _rotation == null || _scale == null || _image == null || _media == null)
                return;

            mediaElement.ToolTip = Path; // マウスを合わせたらパスが見えるように変更

            // 動画フレーム補おｎ
            if( 0 < mediaElement.NaturalVideoHeight && 0 < mediaElement.NaturalVideoWidth) {
                // The height follows the aspect ratio at the current width, e.g. width 200 with
                // 1920×1080 gives height 112.5, and the rotate/scale centers move to (100, 56.25).
                // Skipped for media with no video size.
                double ratio = (double)mediaElement.NaturalVideoHeight / mediaElement.NaturalVideoWidth;
                Height = Width * ratio;
                _rotation.CenterX = _scale.CenterX = Width / 2.0;
                _rotation.CenterY = _scale.CenterY = Height / 2.0;
            }
            isPaused = false;

            //再生も停止もしない
            if( isMusic ) {
                // Music shows a 256×256 cover taken from the file, or the bundled icon when none
                // is returned; the player itself is hidden.
                _image.Source = await ImageExtractor.GetThumbnailAsync( _fileName, 256, 256, ThumbnailType.Perfect );

                if( _image.Source == null ) 
                    _image.Source = new BitmapImage(new Uri("pack://application:,,,/images/music.png"));

                _image.ToolTip = Path;
                _image.Visibility = Visibility.Visible;
                _media.Visibility = Visibility.Hidden;
            }
            else {
                _image.ToolTip = null;
                _image.Visibility = Visibility.Hidden;
                _media.Visibility = Visibility.Visible;
            }

            // GIFs and other files are not marked as playing here.
            if (UseControl) {
                isPlaying = true;
            }

            // 何かあっても必ずイベント通知
            EventMedia?.Invoke(this, new MediaEventArgs( MediaEventArgs.EndState.Open ) );         // GIFのサイズ判別したりフラグ操作
        }

        // 終了イベント
        private void video_MediaEnded(object sender, RoutedEventArgs e) {
            // 再生が終わった時にイベント通知
            EventMedia?.Invoke(this, new MediaEventArgs( MediaEventArgs.EndState.Ended ) );
        }

        // エラーイベント
        private void video_MediaFailed(object sender, RoutedEventArgs e) {
            if( !(sender is MediaElement mediaFailed) )
                return;

            // Clears every type and playback flag, so UseControl turns false, then removes the
            // source before raising Failed.
            isPlaying = false;
            isPaused = false;
            isGif = false;
            isVideo = false;
            isMusic = false;
            mediaFailed.ToolTip = string.Empty;

            mediaFailed.Source = null;

            EventMedia?.Invoke(this, new MediaEventArgs( MediaEventArgs.EndState.Failed ) );                // 再生失敗のときにイベント通知
        }

        private void media_ManipulationStarting(object? sender, ManipulationStartingEventArgs e) {
            // Freezes any animation, makes the parent the manipulation container so deltas are in
            // its coordinates, and raises Active.
            AnimateCompleted();

            e.ManipulationContainer = VisualParent as UIElement;

            //フォーカスを取る
            ActiveFrame();
            e.Handled = true;
        }

        private void media_ManipulationDelta(object sender, ManipulationDeltaEventArgs e) {
            if (_rotation == null || _scale == null || _offset == null)
                return;

            // Touch scaling uses the same all-or-nothing bounds as Scale, but rotation and
            // translation are applied without limits.
            var scaleX = _scale.ScaleX * e.DeltaManipulation.Scale.X;
            var scaleY = _scale.ScaleY * e.DeltaManipulation.Scale.Y;
            if (MinimumScaleFactor <= scaleX && scaleX <= MaximumScaleFactor && MinimumScaleFactor <= scaleY && scaleY <= MaximumScaleFactor) {
                _scale.ScaleX = scaleX;
                _scale.ScaleY = scaleY;
            }

            _rotation.Angle += e.DeltaManipulation.Rotation;

            _offset.X += e.DeltaManipulation.Translation.X;
            _offset.Y += e.DeltaManipulation.Translation.Y;
            e.Handled = true;

            // 慣性処理
            if (e.IsInertial) {
                // During inertia, the frame's transformed bounds, placed at the current offset,
                // are checked against the container's size. Once they leave it, the remaining
                // motion is reported as boundary feedback and the inertia is completed.
                Rect bounds = new(((FrameworkElement)e.ManipulationContainer).RenderSize);
                var transformedBounds = RenderTransform.TransformBounds(new Rect(RenderSize));
                transformedBounds.X = _offset.X;
                transformedBounds.Y = _offset.Y;
                if (e.IsInertial && !bounds.Contains(transformedBounds)) {
                    // 枠からはみ出たので慣性処理をキャンセル
                    e.ReportBoundaryFeedback(e.DeltaManipulation);
                    e.Complete();
                }
            }
        }
        private void media_ManipulationCompleted(object? sender, ManipulationCompletedEventArgs e) {
        }

        private void media_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e) {
            // 慣性の移動速度を厳しく制限する
            e.TranslationBehavior.DesiredDeceleration = 0.00096; // デフォルト 0.0009765625
            // 慣性の拡大縮小速度を厳しく制限する
            e.ExpansionBehavior.DesiredDeceleration = 9.6; // デフォルト 9.765625
            // 慣性の回転速度を厳しく制限する
            e.RotationBehavior.DesiredDeceleration = 0.00072; // デフォルト 0.0009765625
            // Marked handled so that these decelerations take effect.
            e.Handled = true;
        }

        private void media_TouchDown(object sender, TouchEventArgs e) {
        }

        private void media_TouchUp(object sender, TouchEventArgs e) {
        }

        //マウスキャプチャー開始
        private void media_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Freezes any animation, captures the mouse and stores the press point in parent
            // coordinates as the drag origin. Ctrl or Shift held at the press turns scale or
            // rotate mode on; a mode that is already on is not turned off here.
            AnimateCompleted();

            if (_scaleMark == null || _rotateMark == null || _offset == null)
                return;

            _bMouseCapture = true;
            CaptureMouse();
            var frame = VisualParent as UIElement;
            _dragOffset = e.GetPosition(frame);

            //旧バージョン対策
            if( !_bScale )
                _bScale = (Keyboard.Modifiers & (ModifierKeys.Control)) == ModifierKeys.Control;
            if( !_bRotate )
                _bRotate = (Keyboard.Modifiers & (ModifierKeys.Shift)) == ModifierKeys.Shift;

            ActiveFrame();

            //倍率を変更する
            if (_scaleMark.Visibility == Visibility.Visible) {
                // A press while the scale mark is shown ends scale mode and hides the mark.
                // Otherwise, if scale mode is on, the mark is placed at the frame's center plus
                // offset, e.g. a 200×150 frame at offset (300,225) puts it at (400,300).
                _bScale = false;
                _scaleMark.Visibility = Visibility.Collapsed;
            }
            else if (_bScale) {
                Panel.SetZIndex(_scaleMark, 99);
                Point pt = new(ActualWidth / 2.0, ActualHeight / 2.0);
                Canvas.SetLeft(_scaleMark, pt.X + _offset.X);
                Canvas.SetTop(_scaleMark, pt.Y + _offset.Y);

                _scaleMark.Visibility = Visibility.Visible;
            }

            //回転するぜ
            if (_rotateMark.Visibility == Visibility.Visible) {
                // Same toggle for rotation. Both marks can be shown together, but MouseMove gives
                // scaling precedence.
                _bRotate = false;
                _rotateMark.Visibility = Visibility.Collapsed;
            }
            else if (_bRotate) {
                Panel.SetZIndex(_rotateMark, 99);
                Point pt = new(ActualWidth / 2.0, ActualHeight / 2.0);
                Canvas.SetLeft(_rotateMark, pt.X + _offset.X);
                Canvas.SetTop(_rotateMark, pt.Y + _offset.Y);

                _rotateMark.Visibility = Visibility.Visible;
            }
        }

        private void media_MouseMove(object sender, MouseEventArgs e) {
            // Runs while dragging or while a mode is on, so scaling or rotating keeps following
            // the mouse even with no button pressed.
            if (!_bMouseCapture && !_bScale && !_bRotate)
                return;

            if (_rotation == null || _scale == null || _offset == null)
                return;

            var frame = VisualParent as UIElement;

            Point mousePos = e.GetPosition(frame);

            //倍率変更
            if (_bScale) {
                // The new scale is the current scale times the pointer's distance from the mark,
                // divided by the larger side of a third of the scaled frame. With equal axes this
                // reduces to 3 × distance ÷ max(ActualWidth, ActualHeight): for 200×150, a pointer
                // 133.3 away gives 2.0. Results outside 0.4–32 are ignored.
                Point pt = new(Canvas.GetLeft(_scaleMark), Canvas.GetTop(_scaleMark));

                double diffX = mousePos.X - pt.X;
                double diffY = mousePos.Y - pt.Y;
                double distance = Math.Sqrt(Math.Pow(diffX, 2.0) + Math.Pow(diffY, 2.0));

                Rect rect = new(new Size(ActualWidth / 3.0, ActualHeight / 3.0));
                rect.Scale(_scale.ScaleX, _scale.ScaleY);

                double delta = Math.Max(rect.Width, rect.Height);

                double scale = _scale.ScaleX * distance / delta;
                if (MinimumScaleFactor <= scale && scale <= MaximumScaleFactor) {
                    _scale.ScaleX = scale;
                    _scale.ScaleY = scale;
                }
            }
            // 角度変更
            else if (_bRotate){
                // The angle becomes the pointer's direction from the rotate mark in degrees, e.g.
                // straight below gives 90 and to the left gives 180. It replaces the angle rather
                // than adding to it.
                Point pt = new(Canvas.GetLeft(_rotateMark), Canvas.GetTop(_rotateMark));
                double radian = Math.Atan2(mousePos.Y-pt.Y, mousePos.X-pt.X);
                double angle = radian * 180.0 / Math.PI;
                _rotation.Angle = angle;
            }
            else { 
                // A drag adds the pointer movement since the last event to the offset, then makes
                // the current point the new origin.
                _offset.X += mousePos.X - _dragOffset.X;
                _offset.Y += mousePos.Y - _dragOffset.Y;

                _dragOffset = mousePos;
            }
        }

        private void media_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // Ends only the drag; scale and rotate modes stay on until the next press.
            if (!_bMouseCapture)
                return;
            _bMouseCapture = false;
            ReleaseMouseCapture();
        }

        /// <summary>
        /// アニメーション処理
        /// </summary>
        public void AnimateToPosition(bool open, int animationDuration = 700, int delay = 50) {
            // Opening animates from the origin, 10° and scale 0.2 to the current offset, 360° and
            // current scale. Closing runs the reverse and also fades opacity from 1 to 0 with the
            // same timing, then raises Destroy. E.g. offset (300,225) at scale 2 opens from
            // (0,0)/0.2 to (300,225)/2.
            if (_scale == null || _offset == null)
                return;


            var anime = new FrameAnimate(animationDuration, delay);
            // Opening eases in and closing eases out; the same easing, duration and delay are
            // reused for the fade.
            anime.ease.EasingMode = open? EasingMode.EaseIn : EasingMode.EaseOut;

            anime.Position(new Point(open ? 0.0 : _offset.X, open ? 0.0 : _offset.Y),
                           new Point(open ? _offset.X : 0.0, open ? _offset.Y : 0.0));
            anime.Angle(open ? 10 : 360,
                        open ? 360 : 10);
            anime.Scale(new Size(open ? 0.2 : _scale.ScaleX, open ? 0.2 : _scale.ScaleY),
                        new Size(open ? _scale.ScaleX : 0.2, open ? _scale.ScaleY : 0.2));

            AnimateToPosition(anime);

            //枠を消す時は枠の大きさを変える
            if (!open) {
                // The fade targets the frame's Opacity, and its Completed handler raises Destroy.
                var groupAnimation = new Storyboard();

                var opacityAnimation = new DoubleAnimation {
                    From = 1.0,
                    To = 0.0,
                    Duration = anime.duration,
                    BeginTime = anime.beginTime,
                    EasingFunction = anime.ease
                };
                Storyboard.SetTarget(opacityAnimation, this);
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("Opacity"));
                groupAnimation.Children.Add(opacityAnimation);
                groupAnimation.Completed += DestroyCompleted;

                groupAnimation.Begin(this);
            }
        }

        //アニメーション処理
        public void AnimateToPosition(FrameAnimate anime) {
            // Starts one animation per transform property from anime's from/to values. These hold
            // the properties over their base values until AnimateCompleted removes them, and
            // _bAnimation records that they were started.
            if (_rotation == null || _scale == null || _offset == null)
                return;

            var offsetXAnimation = new DoubleAnimation {
                From = anime.offset_from.X,
                To = anime.offset_to.X,
                Duration = anime.duration,
                BeginTime = anime.beginTime,
                EasingFunction = anime.ease
            };
            Storyboard.SetTarget(offsetXAnimation, _offset);
            Storyboard.SetTargetProperty(offsetXAnimation, new PropertyPath("X"));
            _offset.BeginAnimation(TranslateTransform.XProperty, offsetXAnimation);
            var offsetYAnimation = new DoubleAnimation {
                From = anime.offset_from.Y,
                To = anime.offset_to.Y,
                Duration = anime.duration,
                BeginTime = anime.beginTime,
                EasingFunction = anime.ease
            };
            Storyboard.SetTarget(offsetYAnimation, _offset);
            Storyboard.SetTargetProperty(offsetYAnimation, new PropertyPath("Y"));
            _offset.BeginAnimation(TranslateTransform.YProperty, offsetYAnimation);

            var angleAnimation = new DoubleAnimation {
                From = anime.angle_from,
                To = anime.angle_to,
                Duration = anime.duration,
                BeginTime = anime.beginTime,
                EasingFunction = anime.ease
            };
            Storyboard.SetTarget(angleAnimation, _rotation);
            Storyboard.SetTargetProperty(angleAnimation, new PropertyPath("Angle"));
            _rotation.BeginAnimation(RotateTransform.AngleProperty, angleAnimation);

            var scaleXAnimation = new DoubleAnimation {
                From = anime.scale_from.Width,
                To = anime.scale_to.Width,
                Duration = anime.duration,
                BeginTime = anime.beginTime,
                EasingFunction = anime.ease
            };
            Storyboard.SetTarget(scaleXAnimation, _scale);
            Storyboard.SetTargetProperty(scaleXAnimation, new PropertyPath("ScaleX"));
            _scale.BeginAnimation(ScaleTransform.ScaleXProperty, scaleXAnimation);
            var scaleYAnimation = new DoubleAnimation {
                From = anime.scale_from.Height,
                To = anime.scale_to.Height,
                Duration = anime.duration,
                BeginTime = anime.beginTime,
                EasingFunction = anime.ease
            };
            Storyboard.SetTarget(scaleYAnimation, _scale);
            Storyboard.SetTargetProperty(scaleYAnimation, new PropertyPath("ScaleY"));
            _scale.BeginAnimation(ScaleTransform.ScaleYProperty, scaleYAnimation);

            _bAnimation = true;
        }

        //ここにくるのは消すフラグ
        private void DestroyCompleted(object? sender, EventArgs e) {
            EventMedia?.Invoke(this, new MediaEventArgs( MediaEventArgs.EndState.Destroy ) );            // アニメーション後にイベント通知
        }

        // アニメーションの状態を固定する
        public void AnimateCompleted() {
            // Reads the animated on-screen values, removes the animations, then writes the read
            // values back as base values. Without this, the properties would fall back to their
            // base values on removal. It is a no-op when no animation has been started since the
            // last freeze.
            if (!_bAnimation)
                return;

            if (_rotation == null || _scale == null || _offset == null)
                return;

            var start_angle = _rotation.Angle;
            var start_scaleX = _scale.ScaleX;
            var start_scaleY = _scale.ScaleY;
            var start_offsetx = _offset.X;
            var start_offsety = _offset.Y;

            _offset.BeginAnimation(TranslateTransform.XProperty, null);
            _offset.BeginAnimation(TranslateTransform.YProperty, null);
            _rotation.BeginAnimation(RotateTransform.AngleProperty, null);
            _scale.BeginAnimation(ScaleTransform.ScaleXProperty, null);
            _scale.BeginAnimation(ScaleTransform.ScaleYProperty, null);

            // Written after the removal so they are stored as local values; before it, the
            // animations would hide them.
            _rotation.Angle = start_angle;
            _scale.ScaleX = start_scaleX;
            _scale.ScaleY = start_scaleY;
            _offset.X = start_offsetx;
            _offset.Y = start_offsety;

            _bAnimation = false;
        }

    }
}
