// Stand-in for the maker's FloatMsg: a short borderless message over a window that closes
// itself after two seconds.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace MjWpfForms
{
    public static class FloatMsg
    {
        public static void Show(string text, Window owner)
        {
            Border border = new Border();
            border.BorderBrush = Brushes.Gray;
            border.BorderThickness = new Thickness(1);
            border.Background = Brushes.LightYellow;
            border.Child = new TextBlock { Text = text, Margin = new Thickness(20, 12, 20, 12) };

            Window win = ControlsUtil.NewSmallWindow(owner, border);
            win.WindowStyle = WindowStyle.None;
            win.ShowActivated = false;

            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            timer.Tick += delegate { win.Close(); };
            win.Closed += delegate { timer.Stop(); };   // also when it closes with its owner
            win.Show();
            timer.Start();
        }
    }
}
