namespace System.Windows
{
    /// <summary>
    /// Test stand-in for WPF's FrameworkElement, the type of a tracker's settings editor (see SignalTrackerTests).
    /// </summary>
    public class FrameworkElement
    {
    }

    /// <summary>
    /// Test stand-in for WPF's TextWrapping, a parameter of the manager's error display (see SignalTrackerTests).
    /// </summary>
    public enum TextWrapping
    {
        WrapWithOverflow,
        NoWrap,
        Wrap,
    }
}

namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// Test stand-in for WPF's BitmapImage, the type of a tracker's icon (see SignalTrackerTests).
    /// </summary>
    public class BitmapImage
    {
    }
}
