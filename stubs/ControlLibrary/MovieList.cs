// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using FileThumbnail;

namespace ControlLibrary;

/// <summary>
/// Where each played file stopped and its favourite scenes (ticks), newest first, and the
/// recent files read back from the settings file.
/// </summary>
public class MovieList
{
    public class PlayItem
    {
        public string strPath = string.Empty;
        /// <summary>The resume point in ticks.</summary>
        public long Position;
        /// <summary>The favourite scenes in ticks.</summary>
        public List<long> Marks = [];
    }

    public List<PlayItem> PlayList { get; } = [];

    /// <summary>The recent files that PlayData read.</summary>
    public List<string> MRUList { get; } = [];

    private PlayItem? Find(string path)
    {
        return PlayList.Find(p => p.strPath.Equals(path, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Moves the file's entry (a new one if it has none) to the top and returns it.
    /// </summary>
    private PlayItem ToTop(string path)
    {
        var item = Find(path) ?? new PlayItem { strPath = path };
        PlayList.Remove(item);
        PlayList.Insert(0, item);
        return item;
    }

    /// <summary>
    /// Records a file that opened, at the top, with its start position; its marks stay.
    /// </summary>
    public void Add(string path, TimeSpan position)
    {
        ToTop(path).Position = position.Ticks;
    }

    /// <summary>
    /// Records where a file stopped, and its favourites when thumbs is given.
    /// </summary>
    public void Rep(string path, TimeSpan position, List<THUMB>? thumbs)
    {
        var item = ToTop(path);
        item.Position = position.Ticks;
        if (thumbs != null)
            item.Marks = thumbs.Select(t => t.time.Ticks).ToList();
    }

    /// <summary>
    /// Gives the stored favourites of a file and its resume point; false when it has no
    /// resume point (never played, or stopped at the start).
    /// </summary>
    public bool Search(string path, ref TimeSpan position, List<long> marks)
    {
        var item = Find(path);
        if (item == null) return false;
        marks.AddRange(item.Marks);
        if (item.Position <= 0) return false;
        position = new TimeSpan(item.Position);
        return true;
    }

    /// <summary>
    /// Writes the PlayList element: the newest count entries and count recent files.
    /// </summary>
    public void Save(XmlWriter writer, List<string> mru, int count)
    {
        writer.WriteStartElement("PlayList");
        foreach (var item in PlayList.Take(count))
        {
            writer.WriteStartElement("Movie");
            writer.WriteAttributeString("Path", item.strPath);
            writer.WriteAttributeString("Position", item.Position.ToString(CultureInfo.InvariantCulture));
            foreach (var mark in item.Marks)
                writer.WriteElementString("Mark", mark.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }
        foreach (var path in mru.Take(count))
            writer.WriteElementString("MRU", path);
        writer.WriteEndElement();
    }

    /// <summary>
    /// Reads the PlayList element the reader stands on; the reader is left on its end.
    /// </summary>
    public void PlayData(XmlReader reader)
    {
        XElement root;
        using (var subtree = reader.ReadSubtree())
            root = XElement.Load(subtree);

        PlayList.Clear();
        MRUList.Clear();
        foreach (var movie in root.Elements("Movie"))
        {
            var path = (string?)movie.Attribute("Path");
            if (string.IsNullOrEmpty(path)) continue;
            long.TryParse((string?)movie.Attribute("Position"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var position);
            var marks = new List<long>();
            foreach (var mark in movie.Elements("Mark"))
                if (long.TryParse(mark.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var ticks))
                    marks.Add(ticks);
            PlayList.Add(new PlayItem { strPath = path, Position = position, Marks = marks });
        }
        foreach (var mru in root.Elements("MRU"))
            if (!string.IsNullOrEmpty(mru.Value))
                MRUList.Add(mru.Value);
    }
}
