/*
 * Runs the application's startup and shutdown, and holds process-wide state in static properties.
 * OnStartup resolves the working folder and parses command-line switches and file arguments into
 * the target string, start time, playback style, secret mode and culture. It then loads settings
 * and runs the instance check. If that check fails in single mode, the process shuts down;
 * otherwise it sets up theming, screen capture and the jump list, then shows MainWindow. OnExit
 * releases the instance check and the theming hook, and in secret mode clears the jump list.
 * SaveFrame and LoadFrame write and read an XML file of per-media frame state plus a
 * window-placement string, with LoadWinPlace and getFrameData parsing nested elements from the
 * same reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml;
using ControlLibrary;

namespace ImageTouch
{
    public partial class App : Application
    {
        /// <summary>
        /// Jump-list identifier handed to JumpAPI, both to create the list at startup and to clear
        /// it at startup or exit.
        /// </summary>
        private const string AppID = "MelvoLia.ImageTouch.v1";
        /// <summary>
        /// Protocol prefix used when splitting incoming arguments in OnStartup and as the protocol
        /// of store-package shortcuts, so both sides must use the same text.
        /// </summary>
        public const string ArgsURL = "imagetouch-args:";
        /// <summary>
        /// Package family name given to Libs.GetStoreLocal when deciding whether the process runs
        /// as a store package.
        /// </summary>
        private const string StorePackage = "STORE_PACKAGE_FAMILY_PLACEHOLDER";

        /// <summary>
        /// Instance helper checked once in OnStartup under MxKey and closed in OnExit.
        /// </summary>
        private CurrentApp _currentApp = new CurrentApp();

        /// <summary>
        /// Secret mode appends "Secret", so normal and secret runs are checked under different
        /// keys. It reads SecretMode, so it only gives the right key after the arguments have been
        /// parsed.
        /// </summary>
        private string MxKey
        {
            get { return "MELVOLIA.ImageTouch" + (SecretMode ? "Secret" : ""); }
        }

        /// <summary>
        /// Created in OnStartup from WorkPath and null before that, a case GetScreen guards
        /// against.
        /// </summary>
        public static ScreenCapture ScreenImage { get; private set; }

        /// <summary>
        /// For store installs, this icon is copied out of the application resources at startup, and
        /// store shortcuts point to this copy.
        /// </summary>
        public static string ModuleIcon
        {
            get { return Path.Combine(WorkPath, "ModuleIcon.ico"); }
        }

        public static string SecretIcon
        {
            get { return Path.Combine(WorkPath, "SecretIcon.ico"); }
        }

        /// <summary>
        /// Set by /top or /chk; when both appear, the one that comes last wins.
        /// </summary>
        public static PlayStyle Playback { get; private set; } = PlayStyle.Normal;

        /// <summary>
        /// Receives the parsed target just before MainWindow is shown; it can hold several files,
        /// each followed by "*".
        /// </summary>
        public static string argName { get; private set; } = string.Empty;

        /// <summary>
        /// Built at startup from the executing assembly and the store-local path; the screen
        /// capture, the copied icons and the Send To batch files use it. Empty until OnStartup
        /// runs.
        /// </summary>
        public static string WorkPath { get; private set; } = string.Empty;

        /// <summary>
        /// Start position taken from /t:; stays zero when the switch is absent or its text cannot
        /// be parsed.
        /// </summary>
        public static TimeSpan StartTime { get; set; } = TimeSpan.Zero;

        public static bool SecretMode { get; private set; } = false;

        public static bool StoreApp { get; private set; } = false;

        public static VersionInfo VerInfo { get; private set; } = new VersionInfo(Assembly.GetExecutingAssembly());

        protected override void OnStartup(StartupEventArgs e)
        {
            // DPI awareness is set before base.OnStartup and before any window exists, because it
            // must be in place before windows are created.
            Win32API.SetProcessDpiAwarenessContext(-4);
            base.OnStartup(e);

            string localPath;
            // Element 0 of the command-line arguments is the executable path. GetStoreLocal
            // reports whether the process runs as a package and gives the local path that WorkPath
            // is built from.
            StoreApp = Libs.GetStoreLocal(Environment.GetCommandLineArgs()[0], StorePackage, out localPath);
            WorkPath = AssemblyData.GetFilePath(Assembly.GetExecutingAssembly(), localPath);
            ScreenImage = new ScreenCapture(WorkPath);

            string cultureName = string.Empty;
            string startText = string.Empty;
            // Set by /doc. The next argument becomes the target only if it names an existing file,
            // and it then replaces any target collected so far.
            bool docNext = false;
            string target;
            bool clearJumpList;

            // Switches are matched case-insensitively, and continue inside the switch moves on to
            // the next argument, so a switch is never taken as a file. Later language switches
            // override earlier ones: "/ja /en" gives en-US.
            foreach (string arg in Libs.ArgumentSplit(e.Args, ArgsURL, out target))
            {
                switch (arg.ToLower())
                {
                    case "/top":
                        Playback = PlayStyle.Top;
                        continue;
                    case "/chk":
                        Playback = PlayStyle.Check;
                        continue;
                    case "/sec":
                        SecretMode = true;
                        continue;
                    case "/doc":
                        docNext = true;
                        continue;
                    case "/ja":
                        cultureName = "ja-JP";
                        continue;
                    case "/en":
                        cultureName = "en-US";
                        continue;
                }

                // The argument after /doc is consumed here whether or not the file exists; a
                // missing file is simply dropped.
                if (docNext)
                {
                    if (File.Exists(arg))
                    {
                        target = arg;
                    }
                    docNext = false;
                }
                else if (arg.StartsWith("/t:", StringComparison.OrdinalIgnoreCase))
                {
                    startText = arg.Substring(3);
                }
                else if (File.Exists(arg))
                {
                    // Existing files accumulate, each followed by "*": from an empty target,
                    // "a.jpg" then "b.png" give "a.jpg*b.png*".
                    target = target + arg + "*";
                }
                else
                {
                    // Any other argument replaces the whole target and discards the files
                    // collected before it.
                    target = arg;
                }
            }

            // Culture is applied before settings load and before localized text such as AppName is
            // read.
            ImageTouch.Properties.Resources.Culture = Lang.SetCultureInfo(cultureName);
            ImageTouch.Properties.Settings.Default.LoadSetting();

            // Store installs copy both icons into WorkPath so that shortcuts can point at plain
            // files.
            if (StoreApp)
            {
                Libs.CopyModuleIcon(ModuleIcon, "pack://application:,,,/Images/ImageTouch.ico", false);
                Libs.CopyModuleIcon(SecretIcon, "pack://application:,,,/Images/secret2.ico", false);
            }

            clearJumpList = true;
            // In single mode, target and start text go to the check as one "target>startText"
            // string, e.g. "a.jpg*>0:01:00". A false result shuts down before any theme hook,
            // capture or jump list is set up.
            if (ImageTouch.Properties.Settings.Default.SingleMode)
            {
                if (!_currentApp.CheckCurrent(MxKey, target + ">" + startText, true))
                {
                    Shutdown();
                    return;
                }
            }
            else
            {
                // Otherwise the check runs with an empty payload, and its result, or secret mode,
                // decides whether the jump list is cleared below.
                clearJumpList = _currentApp.CheckCurrent(MxKey, "", false) || SecretMode;
            }

            // Paired with ColorTheme.DllFree in OnExit.
            ColorTheme.DllHook(false, true);
            ScreenImage.CaptureAll(false);
            JumpAPI.CreateJumpList(AppID);
            if (clearJumpList)
            {
                JumpAPI.ClearJumpList(AppID);
            }

            if (!string.IsNullOrEmpty(startText))
            {
                TimeSpan time;
                // "/t:00:01:30" gives 90 seconds, and text that TimeSpan cannot parse leaves zero.
                StartTime = TimeSpan.TryParse(startText, out time) ? time : TimeSpan.Zero;
            }

            // argName and StartTime are both set before MainWindow is constructed, so the window
            // can read them.
            argName = target;
            VideoLibrary.Thumbnail.SetFFmpegPath("");
            new MainWindow().Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Releases the instance registration taken in OnStartup.
            _currentApp.Close();
            if (SecretMode)
            {
                JumpAPI.ClearJumpList(AppID);
            }
            ColorTheme.DllFree();
            base.OnExit(e);
        }

        /// <summary>
        /// Returns false with an empty path while no capture exists; otherwise ScreenImage.Search
        /// resolves the window handle.
        /// </summary>
        public static bool GetScreen(nint hwnd, out string strfile)
        {
            strfile = string.Empty;
            if (ScreenImage == null)
            {
                return false;
            }
            return ScreenImage.Search(hwnd, out strfile, false);
        }

        /// <summary>
        /// Writes a FrameData root containing the WinFrame text and one Data element per frame. A
        /// null offset, rotation or scale is written as empty text, which getFrameData reads back
        /// as the defaults (offset 100, angle 0, scale 1). Any exception returns false.
        /// </summary>
        public static bool SaveFrame(string file, string wp, List<MediaFrame> vFrame)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "    ";
            try
            {
                using (XmlWriter writer = XmlWriter.Create(file, settings))
                {
                    writer.WriteStartElement("FrameData");
                    writer.WriteElementString("WinFrame", wp);
                    foreach (MediaFrame frame in vFrame)
                    {
                        writer.WriteStartElement("Data");
                        writer.WriteAttributeString("Path", frame.Path);
                        writer.WriteElementString("Position", $"{frame.Position}");
                        writer.WriteElementString("OffsetX", $"{frame._offset?.X}");
                        writer.WriteElementString("OffsetY", $"{frame._offset?.Y}");
                        writer.WriteElementString("Angle", $"{frame._rotation?.Angle}");
                        writer.WriteElementString("ScaleX", $"{frame._scale?.ScaleX}");
                        writer.WriteElementString("ScaleY", $"{frame._scale?.ScaleY}");
                        writer.WriteElementString("Pause", $"{frame.isPaused}");
                        writer.WriteStartElement("Favorite");
                        // Favorites are stored as raw tick counts, which getFrameData parses back
                        // as long values.
                        foreach (FileThumbnail.THUMB thumb in frame.vThumb1)
                        {
                            writer.WriteElementString("Position", $"{thumb.time.Ticks}");
                        }
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends one FrameData per Data element to vSdata and returns the placement string, taken
        /// from a WinFrame element or built from a Windowsplacement element via ToCsvString. Any
        /// exception returns an empty string, and entries already added stay in vSdata.
        /// </summary>
        public static string LoadFrame(string path, List<FrameData> vSdata)
        {
            string winFrame = string.Empty;
            try
            {
                using (XmlReader reader = XmlReader.Create(path))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        if (reader.Name == "WinFrame")
                        {
                            winFrame = reader.ReadString();
                        }
                        // ReadString above may have moved the reader on, so the node type is
                        // tested again before this is treated as a start tag.
                        if (reader.Name == "Windowsplacement" && reader.NodeType != XmlNodeType.EndElement)
                        {
                            WINDOWPLACEMENT placement = default(WINDOWPLACEMENT);
                            LoadWinPlace(reader, ref placement);
                            winFrame = placement.ToCsvString();
                        }
                        if (reader.Name == "Data" && reader.NodeType != XmlNodeType.EndElement)
                        {
                            // getFrameData consumes the reader up to the matching Data end tag, so
                            // the outer loop resumes after it.
                            vSdata.Add(getFrameData(reader));
                        }
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return winFrame;
        }

        /// <summary>
        /// Reads child elements until the Windowsplacement end tag; unknown names are skipped and
        /// unparsable numbers become 0.
        /// </summary>
        private static void LoadWinPlace(XmlReader r, ref WINDOWPLACEMENT wp)
        {
            while (r.Read())
            {
                if (r.NodeType == XmlNodeType.EndElement && r.Name == "Windowsplacement")
                {
                    break;
                }
                if (r.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                int value;
                switch (r.Name)
                {
                    case "Length":
                        // The stored length text is ignored, and the length is always set to the
                        // marshalled size of the struct.
                        wp.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
                        break;
                    case "Flags":
                        wp.flags = int.TryParse(r.ReadString(), out value) ? value : 0;
                        break;
                    case "ShowCmd":
                        wp.showCmd = int.TryParse(r.ReadString(), out value) ? value : 0;
                        break;
                    case "MinPosition_x":
                        wp.ptMinPosition_x = int.TryParse(r.ReadString(), out value) ? value : 0;
                        break;
                    case "MinPosition_y":
                        wp.ptMinPosition_y = int.TryParse(r.ReadString(), out value) ? value : 0;
                        break;
                    case "MaxPosition_x":
                        wp.ptMaxPosition_x = int.TryParse(r.ReadString(), out value) ? value : 0;
                        break;
                    case "MaxPosition_y":
                        wp.ptMaxPosition_y = int.TryParse(r.ReadString(), out value) ? value : 0;
                        break;
                    case "NormalPosition_left":
                        wp.rcNormalPosition_left = int.TryParse(r.ReadString(), out value) ? value : 0;
                        break;
                    case "NormalPosition_top":
                        wp.rcNormalPosition_top = int.TryParse(r.ReadString(), out value) ? value : 0;
                        break;
                    case "NormalPosition_right":
                        wp.rcNormalPosition_right = int.TryParse(r.ReadString(), out value) ? value : 0;
                        break;
                    case "NormalPosition_bottom":
                        wp.rcNormalPosition_bottom = int.TryParse(r.ReadString(), out value) ? value : 0;
                        break;
                }
            }
        }

        /// <summary>
        /// The Path attribute is read while the reader is still on the Data start tag. Children are
        /// then read until the Data end tag, and Favorite children are collected into vMark by an
        /// inner loop.
        /// </summary>
        private static FrameData getFrameData(XmlReader reader)
        {
            FrameData data = new FrameData();
            data.path = reader.GetAttribute("Path");
            double number = 0d;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Data")
                {
                    break;
                }
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                switch (reader.Name)
                {
                    case "Position":
                        TimeSpan time;
                        // Parsed as TimeSpan text; zero when the text cannot be parsed.
                        data.position = TimeSpan.TryParse(reader.ReadString(), out time) ? time : TimeSpan.Zero;
                        break;
                    case "OffsetX":
                        // A missing or empty offset falls back to 100, not 0.
                        data.offsetX = double.TryParse(reader.ReadString(), out number) ? number : 100d;
                        break;
                    case "OffsetY":
                        data.offsetY = double.TryParse(reader.ReadString(), out number) ? number : 100d;
                        break;
                    case "Angle":
                        data.angle = double.TryParse(reader.ReadString(), out number) ? number : 0d;
                        break;
                    case "ScaleX":
                        data.scaleX = double.TryParse(reader.ReadString(), out number) ? number : 1d;
                        break;
                    case "ScaleY":
                        data.scaleY = double.TryParse(reader.ReadString(), out number) ? number : 1d;
                        break;
                    case "Pause":
                        bool paused;
                        data.pause = bool.TryParse(reader.ReadString(), out paused) ? paused : false;
                        break;
                    case "Favorite":
                        // Returns at once if the Data end tag arrives before the Favorite end tag;
                        // otherwise it breaks back to the outer loop. Each Position becomes a tick
                        // count, or 0 when unparsable.
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                if (reader.Name == "Data")
                                {
                                    return data;
                                }
                                if (reader.Name == "Favorite")
                                {
                                    break;
                                }
                                continue;
                            }
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "Position")
                            {
                                long ticks;
                                data.vMark.Add(long.TryParse(reader.ReadString(), out ticks) ? ticks : 0L);
                            }
                        }
                        break;
                }
            }
            return data;
        }

        /// <summary>
        /// Secret mode forces the secret flag on. With an existing file, the link is named after
        /// that file and passes its quoted path: "C:\p\cat.jpg" gives cat.lnk with the argument
        /// "\"C:\p\cat.jpg\" /sec". Otherwise the link uses the app name, plus "(sec)" when secret.
        /// </summary>
        public static void MediaShortCut(string file, bool secret)
        {
            secret |= SecretMode;
            bool exists = File.Exists(file);
            string args = secret ? "/sec" : "";
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // japan is true when the resource culture's LCID is 1041, the Japanese locale.
            Libs.ShortData shortData = new Libs.ShortData()
            {
                linkFile = Path.Combine(desktop, ImageTouch.Properties.Resources.AppName + (secret ? "(sec)" : "") + ".lnk"),
                description = secret ? "Secret Mode" : "Normal Mode",
                argment = (exists ? "\"" + file + "\"" : "") + " " + args,
                japan = 1041 == ImageTouch.Properties.Resources.Culture.LCID,
                iconNo = secret ? 1 : 0
            };
            Libs.StoreData storeData = null;
            // For store installs, the argument keeps only the switch. The file travels in
            // storeData.files as a one-element JSON-style array, and the icon comes from the
            // copies made at startup.
            if (StoreApp)
            {
                shortData.argment = args;
                storeData = new Libs.StoreData()
                {
                    protocol = ArgsURL,
                    moduleIcon = secret ? SecretIcon : ModuleIcon,
                    files = exists ? "[\"" + file + "\"]" : ""
                };
            }
            if (exists)
            {
                shortData.linkFile = Path.Combine(desktop, Path.GetFileNameWithoutExtension(file) + ".lnk");
            }
            Libs.CreateShortCut(shortData, storeData);
        }

        /// <summary>
        /// In secret mode, the link name gets a trailing underscore, and the batch file is always
        /// placed in WorkPath. Store installs add the protocol, the icon, the "%PRM%" files text
        /// and Libs.SendToCmd. delete and owner are passed unchanged to Libs.SendToFile.
        /// </summary>
        public static void SendToFile(Window owner, bool secret, bool delete)
        {
            Libs.ShortData shortData = new Libs.ShortData() { appName = ImageTouch.Properties.Resources.AppName };
            shortData.linkFile = secret ? ImageTouch.Properties.Resources.AppName + "_.lnk" : ImageTouch.Properties.Resources.AppName + ".lnk";
            shortData.batchFile = Path.Combine(WorkPath, secret ? "SecretMode.cmd" : "NormalMode.cmd");
            shortData.description = secret ? "Secret Mode" : "Normal Mode";
            shortData.argment = secret ? "/sec" : "";
            shortData.japan = 1041 == ImageTouch.Properties.Resources.Culture.LCID;
            shortData.iconNo = secret ? 1 : 0;
            Libs.StoreData storeData = null;
            if (StoreApp)
            {
                storeData = new Libs.StoreData()
                {
                    protocol = ArgsURL,
                    moduleIcon = secret ? SecretIcon : ModuleIcon,
                    files = "%PRM%",
                    cmd = Libs.SendToCmd
                };
            }
            Libs.SendToFile(shortData, storeData, delete, owner);
        }

        /// <summary>
        /// Refills the shared VerInfo on each call, with a URL chosen by StoreApp, then shows the
        /// dialog for the given window handle.
        /// </summary>
        public static void AboutDlg(nint hwnd)
        {
            string url = StoreApp ? "https://imagetouch-home.example/article/ImageTouch.html" : "https://www.vector.co.jp/soft/winnt/art/se503486.html";
            VerInfo.Title = ImageTouch.Properties.Resources.AppName + " Version " + VerInfo.VersionStr;
            VerInfo.VectorUrl = url;
            VerInfo.Copyright = "Copyright 2011-2026.";
            VerInfo.IconImage = new BitmapImage(new Uri("pack://application:,,,/images/imageTouch.ico"));
            new AboutDialog(VerInfo).Show3(hwnd, null);
        }
    }
}
