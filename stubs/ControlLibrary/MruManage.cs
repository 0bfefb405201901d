// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using FileThumbnail;

namespace ControlLibrary;

/// <summary>
/// The recent files, newest first, and the menus that list them. An entry shows the scene
/// image written for its file (workPath\NameConvert(path).png), else its extension's icon.
/// </summary>
public class MruManage
{
    private readonly bool _jumpList;
    private string _workPath = string.Empty;
    private int _count = 10;
    private bool _scene;
    private string[] _noScene = [];
    private readonly Dictionary<string, string> _iconUri = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, ImageSource> _icons = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, ImageSource?> _scenes = new(StringComparer.OrdinalIgnoreCase);
    private ItemCollection? _menu;

    /// <param name="jumpList">Update(path) also puts the file into the jump list's recent files.</param>
    public MruManage(bool jumpList)
    {
        _jumpList = jumpList;
    }

    /// <summary>A recent file was chosen: sender is its path.</summary>
    public event RoutedEventHandler? ClickEvent;

    /// <summary>The menu's open item was chosen.</summary>
    public event RoutedEventHandler? OpenFileEvent;

    public List<string> MRUList { get; } = [];

    public int Count => MRUList.Count;

    /// <param name="workPath">Where the scene images are.</param>
    /// <param name="count">How many files the list keeps.</param>
    /// <param name="scene">Whether entries show scene images at all.</param>
    /// <param name="exts">Extensions that never get a scene image.</param>
    public void Initialize(string workPath, int count, bool scene, params string[] exts)
    {
        _workPath = workPath;
        _count = count;
        _scene = scene;
        _noScene = exts;
    }

    /// <summary>The icon of the entries with this extension that have no scene image.</summary>
    public void AddIcon(string ext, string packUri)
    {
        _iconUri[ext] = packUri;
    }

    /// <summary>Starts the list from saved paths.</summary>
    public void Create(List<string> list)
    {
        MRUList.Clear();
        foreach (var path in list)
        {
            if (MRUList.Count >= _count) break;
            if (!string.IsNullOrEmpty(path) && !MRUList.Contains(path, StringComparer.OrdinalIgnoreCase))
                MRUList.Add(path);
        }
        Refresh();
    }

    /// <summary>
    /// Moves path to the top (and into the jump list); "" only refreshes the kept menu.
    /// </summary>
    public void Update(string path)
    {
        if (!string.IsNullOrEmpty(path))
        {
            Drop(path);
            MRUList.Insert(0, path);
            if (MRUList.Count > _count) MRUList.RemoveRange(_count, MRUList.Count - _count);
            if (_jumpList) JumpList.AddToRecentCategory(path);
        }
        Refresh();
    }

    public void Remove(string path)
    {
        Drop(path);
    }

    private void Drop(string path)
    {
        MRUList.RemoveAll(p => p.Equals(path, StringComparison.OrdinalIgnoreCase));
        _scenes.Remove(path);
    }

    /// <summary>A menu that Update keeps current.</summary>
    public void SetMenu(ItemCollection items)
    {
        _menu = items;
        Refresh();
    }

    private void Refresh()
    {
        if (_menu != null) Update(_menu);
    }

    /// <summary>Fills the menu with an item a recent file.</summary>
    public void Update(ItemCollection items)
    {
        items.Clear();
        foreach (var path in MRUList)
        {
            var item = new MenuItem
            {
                Header = Path.GetFileName(path).Replace("_", "__"),
                ToolTip = path,
            };
            var icon = GetIcon(path);
            if (icon != null) item.Icon = new Image { Source = icon, Width = 32, Height = 24, Stretch = Stretch.Uniform };
            item.Click += (s, e) => ClickEvent?.Invoke(path, e);
            items.Add(item);
        }
    }

    /// <summary>Fills the menu; with openItem an item that raises OpenFileEvent follows.</summary>
    public void Update(ItemCollection items, bool openItem)
    {
        Update(items);
        if (!openItem) return;
        if (0 < items.Count) items.Add(new Separator());
        var open = new MenuItem { Header = Properties.Resources.M_OpenFile };
        open.Click += (s, e) => OpenFileEvent?.Invoke(s, e);
        items.Add(open);
    }

    /// <summary>Drops the files that are gone, and tells the user which.</summary>
    public void CheckMRU(Window owner, string caption)
    {
        var gone = MRUList.Where(p => !File.Exists(p)).ToList();
        if (gone.Count == 0) return;
        foreach (var path in gone) Drop(path);
        Refresh();
        MsgBox.Show(owner, Properties.Resources.M_MruGone + "\n\n" + string.Join("\n", gone), caption,
            MessageBoxButton.OK, MessageBoxImage.Information);
    }

    /// <summary>Reads the file's scene image again; with refresh the kept menu shows it.</summary>
    public async Task ImageUpdate(string path, bool refresh)
    {
        _scenes[path] = await Task.Run(() => LoadScene(path));
        if (refresh) Refresh();
    }

    private ImageSource? GetIcon(string path)
    {
        if (!_scenes.TryGetValue(path, out var scene))
        {
            scene = LoadScene(path);
            _scenes[path] = scene;
        }
        if (scene != null) return scene;

        var ext = Path.GetExtension(path);
        if (_icons.TryGetValue(ext, out var icon)) return icon;
        if (!_iconUri.TryGetValue(ext, out var uri)) return null;
        icon = new BitmapImage(new Uri(uri));
        icon.Freeze();
        _icons[ext] = icon;
        return icon;
    }

    private ImageSource? LoadScene(string path)
    {
        if (!_scene || _noScene.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase)) return null;
        var file = Path.Combine(_workPath, ThumbnailImage.NameConvert(path) + ".png");
        if (!File.Exists(file)) return null;
        try
        {
            var bytes = File.ReadAllBytes(file);
            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(bytes);
            image.EndInit();
            image.Freeze();
            return image;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
