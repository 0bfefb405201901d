// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;

namespace ControlLibrary;

/// <summary>
/// The about box: icon, title and version, copyright, the web page, and a text if given.
/// </summary>
public class AboutDialog
{
    private readonly VersionInfo _info;

    public AboutDialog(VersionInfo info)
    {
        _info = info;
    }

    /// <summary>Shows the box modally over the owner window.</summary>
    public void Show3(nint owner, Stream? text)
    {
        var panel = new StackPanel { Margin = new Thickness(16) };
        var head = new StackPanel { Orientation = Orientation.Horizontal };
        if (_info.IconImage != null) head.Children.Add(new Image { Source = _info.IconImage, Width = 32, Height = 32, Margin = new Thickness(0, 0, 12, 0) });
        head.Children.Add(new TextBlock { Text = _info.Title, FontWeight = FontWeights.Bold, VerticalAlignment = VerticalAlignment.Center });
        panel.Children.Add(head);
        panel.Children.Add(new TextBlock { Text = _info.Copyright, Margin = new Thickness(0, 8, 0, 0) });
        if (!string.IsNullOrEmpty(_info.VectorUrl))
        {
            var link = new Hyperlink(new Run(_info.VectorUrl)) { NavigateUri = new System.Uri(_info.VectorUrl) };
            link.RequestNavigate += (s, e) => Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            panel.Children.Add(new TextBlock(link) { Margin = new Thickness(0, 8, 0, 0) });
        }
        if (text != null)
        {
            using var reader = new StreamReader(text);
            panel.Children.Add(new TextBox
            {
                Text = reader.ReadToEnd(), IsReadOnly = true, TextWrapping = TextWrapping.Wrap, Height = 160, Width = 360,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Margin = new Thickness(0, 8, 0, 0),
            });
        }
        var ok = new Button { Content = "OK", IsDefault = true, IsCancel = true, Width = 80, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
        panel.Children.Add(ok);

        var dialog = new Window
        {
            Title = _info.Title,
            Content = panel,
            SizeToContent = SizeToContent.WidthAndHeight,
            ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false,
            WindowStartupLocation = owner == 0 ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
        };
        ok.Click += (s, e) => dialog.Close();
        new WindowInteropHelper(dialog).Owner = owner;
        dialog.ShowDialog();
    }
}
