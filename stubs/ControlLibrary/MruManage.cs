using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ControlLibrary;

public class MruManage
{
    public MruManage(bool jumpList) => throw new NotImplementedException();

    public event RoutedEventHandler? ClickEvent;
    public event RoutedEventHandler? OpenFileEvent;

    public List<string> MRUList { get; } = [];

    public int Count => MRUList.Count;

    public void Initialize(string workPath, int count, bool scene, params string[] exts) => throw new NotImplementedException();

    public void AddIcon(string ext, string packUri) => throw new NotImplementedException();

    public void Create(List<string> list) => throw new NotImplementedException();

    public void Update(string path) => throw new NotImplementedException();

    public void Remove(string path) => throw new NotImplementedException();

    public void SetMenu(ItemCollection items) => throw new NotImplementedException();

    public void Update(ItemCollection items) => throw new NotImplementedException();

    public void Update(ItemCollection items, bool openItem) => throw new NotImplementedException();

    public void CheckMRU(Window owner, string caption) => throw new NotImplementedException();

    public Task ImageUpdate(string path, bool scene) => throw new NotImplementedException();
}
