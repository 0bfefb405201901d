using System;
using System.Collections.Generic;
using System.Xml;
using FileThumbnail;

namespace ControlLibrary;

public class MovieList
{
    public class PlayItem
    {
        public string strPath = string.Empty;
        public long Position;
        public List<long> Marks = [];
    }

    public List<PlayItem> PlayList { get; } = [];

    public List<string> MRUList { get; } = [];

    public void Add(string path, TimeSpan position) => throw new NotImplementedException();

    public void Rep(string path, TimeSpan position, List<THUMB>? thumbs) => throw new NotImplementedException();

    public bool Search(string path, ref TimeSpan position, List<long> marks) => throw new NotImplementedException();

    public void Save(XmlWriter writer, List<string> mru, int count) => throw new NotImplementedException();

    public void PlayData(XmlReader reader) => throw new NotImplementedException();
}
