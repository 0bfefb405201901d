using System.Windows.Controls;

namespace ControlLibrary;

public class UserSlider : Slider
{
    public string TipValue { get; set; } = string.Empty;
}
