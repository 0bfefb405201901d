namespace ImageTouch.Properties
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Windows.Media;
    using ControlLibrary;

    /// <summary>AppSettingsクラスを設定する</summary>
    internal sealed class Settings : ViewModelBase
	{
		private static Settings defaultInstance = new Settings();

		public static Settings Default => defaultInstance;

		#region 設定項目
		/// <summary>登録されているリストの数</summary>
		private const int MRUCount = 20;

        private string FileName => App.SecretMode ? "Secret.xml" : "Setting.xml";

        private Version Version = new();

		/// <summary>メインウィンドウの位置</summary>
		public string MainWindow { get; set; } = string.Empty;

		/// <summary>メディアを保存するパス</summary>
		public string MediaPath { get; set; } = string.Empty;

		/// <summary>動画の再生速度</summary>
		public double Playrate { get; set; } = 1.0;

		/// <summary>ボリューム</summary>
		private double _volume = 50;
		public double Volume
        {
            get => _volume;
            set => SetProperty(ref _volume, value);
        }

		/// <summary>ボリューム・ミュート</summary>
		public bool VolumeMute { get; set; } = false;

		/// <summary>舞台の背景色</summary>
		public Color BackColor { get; set; } = Colors.AliceBlue;

        /// <summary>コントロールの表示</summary>
        private bool _expVideo = true;
        public bool ExpVideo
        {
            get => _expVideo;
            set => SetProperty(ref _expVideo, value);
        }

		/// <summary>目盛の表示</summary>
		private bool _ruler = true;
		public bool Ruler
		{
            get => _ruler;
			set => SetProperty(ref _ruler, value);
		}

		/// <summary>動画を繰り返し再生</summary>
		private bool _repeat;
		public bool Repeat
		{
			get => _repeat;
			set => SetProperty(ref _repeat, value);
		}

		/// <summary>時間の進み方</summary>
		public bool Speed { get; set; } = true;

        /// <summary>シーンの表示</summary>
		public bool Position { get; set; } = true;

		/// <summary>動画リストの位置と場所</summary>
		public ControlLibrary.MovieList MovieList { get; private set; } = new MovieList();

        /// <summary>モード</summary>
        public bool SingleMode { get; set; } = true;

        /// <summary>登録するファイル</summary>
        public ControlLibrary.MruManage MRUManage { get; private set; } = new MruManage(true);
        #endregion

        public Settings() { }

        /// <summary>
        /// 設定値を保存する
        /// </summary>
        public void SaveSetting()
		{
            var xws = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "    "
            };
            var filename = Path.Combine(App.WorkPath, FileName);
			try
			{
                using var writer = XmlWriter.Create(filename, xws);
                writer.WriteStartElement("Settings");
                writer.WriteElementString("Version", $"{App.VerInfo.Version}");
                writer.WriteElementString("MainWindow", MainWindow);
                writer.WriteElementString("MediaPath", MediaPath);
                writer.WriteElementString("Playrate", $"{Playrate:F2}");
                writer.WriteElementString("Volume", $"{Volume / 100:F2}");
                writer.WriteElementString("VolumeMute", $"{VolumeMute}");
                writer.WriteElementString("BackColor", $"{BackColor}");
                writer.WriteElementString("Ruler", $"{Ruler}");
                writer.WriteElementString("Repeat", $"{Repeat}");
                writer.WriteElementString("Speed", $"{Speed}");
                writer.WriteElementString("Position", $"{Position}");
                writer.WriteElementString("ExpVideo", $"{ExpVideo}");
                writer.WriteElementString("SingleMode", $"{SingleMode}");
                MovieList.Save(writer, MRUManage.MRUList, MRUCount);
                writer.WriteEndElement();
            }
			catch
			{
			}
		}

		/// <summary>
		/// 設定値を読み込む
		/// </summary>
		public void LoadSetting()
		{
            MRUManage.Initialize(App.WorkPath, MRUCount, true, ".frame", ".wma", ".wav");
            MRUManage.AddIcon(".frame", "pack://application:,,,/Images/ImageTouch.ico");
            var filename = Path.Combine(App.WorkPath, FileName);
            try
            {
                using var reader = XmlReader.Create(filename);
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                        GetSettings(reader);
                }
            }
            catch
            {
                return;
            }
            MRUManage.Create(MovieList.MRUList);
            if (Version < new Version(3, 9))
                Volume /= 1000;
            if (Version < new Version(4, 4))
            {
                App.SendToFile(null, false, false);
                App.SendToFile(null, true, false);
            }
        }

        private void GetSettings(XmlReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Settings")
                    break;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                    case "Version":
                        Version = Libs.CheckValue(reader.ReadString(), Version);
                        break;
                    case "WindowPlacement":
                        MainWindow = Libs.CheckValue(reader.ReadString(), MainWindow);
                        break;
                    case "MainWindow":
                        MainWindow = Libs.CheckValue(reader.ReadString(), MainWindow);
                        break;
                    case "MediaPath":
                        MediaPath = Libs.CheckValue(reader.ReadString(), MediaPath);
                        break;
                    case "Playrate":
                        Playrate = Libs.CheckValue(reader.ReadString(), Playrate);
                        break;
                    case "Volume":
                        Volume = Libs.CheckValue(reader.ReadString(), 0.5) * 100;
                        break;
                    case "VolumeMute":
                        VolumeMute = Libs.CheckValue(reader.ReadString(), VolumeMute);
                        break;
                    case "BackColor":
                        BackColor = Libs.CheckValue(reader.ReadString(), BackColor);
                        break;
                    case "Ruler":
                        Ruler = Libs.CheckValue(reader.ReadString(), Ruler);
                        break;
                    case "Repeat":
                        Repeat = Libs.CheckValue(reader.ReadString(), Repeat);
                        break;
                    case "Speed":
                        Speed = Libs.CheckValue(reader.ReadString(), Speed);
                        break;
                    case "Position":
                        Position = Libs.CheckValue(reader.ReadString(), Position);
                        break;
                    case "ExpVideo":
                        ExpVideo = Libs.CheckValue(reader.ReadString(), ExpVideo);
                        break;
                    case "SingleMode":
                        SingleMode = Libs.CheckValue(reader.ReadString(), SingleMode);
                        break;
                    case "PlayList":
                        MovieList.PlayData(reader);
                        break;
                    }
                }
            }
        }
    }
}
