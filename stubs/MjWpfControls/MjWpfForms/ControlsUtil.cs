// Stand-in for the maker's ControlsUtil: small helpers the windows share for placement, focus
// and clicks.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace MjWpfForms
{
    public static class ControlsUtil
    {
        public static void CenterWindowOnPrimaryScreen(Window win)
        {
            win.Left = (SystemParameters.PrimaryScreenWidth - win.ActualWidth) / 2;
            win.Top = (SystemParameters.PrimaryScreenHeight - win.ActualHeight) / 2;
        }

        // A click into a box without the focus only focuses it, so that the box's
        // GotKeyboardFocus handler can select all its text without the click undoing that.
        public static void PreviewMouseLeftButtonDownCommon(object sender, MouseButtonEventArgs e)
        {
            UIElement element = sender as UIElement;
            if (element != null && !element.IsKeyboardFocusWithin)
            {
                element.Focus();
                e.Handled = true;
            }
        }

        // Up and Down move the focus to the previous or next control; other keys, Enter
        // included, are left alone.
        public static void MyMoveFocus(object sender, KeyEventArgs e)
        {
            UIElement element = sender as UIElement;
            if (element != null && (e.Key == Key.Up || e.Key == Key.Down))
            {
                FocusNavigationDirection direction = e.Key == Key.Up ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next;
                element.MoveFocus(new TraversalRequest(direction));
                e.Handled = true;
            }
        }

        public static void PerformClick(Button btn)
        {
            btn.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        // The open window of exactly this type, or null.
        public static Window GetExistWindow(Type type)
        {
            foreach (Window win in Application.Current.Windows)
            {
                if (win.GetType() == type)
                {
                    return win;
                }
            }
            return null;
        }

        // A tool window sized to content, over owner when owner is a shown window, else mid-screen.
        internal static Window NewSmallWindow(Window owner, UIElement content)
        {
            Window win = new Window();
            win.WindowStyle = WindowStyle.ToolWindow;
            win.ResizeMode = ResizeMode.NoResize;
            win.SizeToContent = SizeToContent.WidthAndHeight;
            win.ShowInTaskbar = false;
            win.Content = content;
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            if (owner != null && new WindowInteropHelper(owner).Handle != IntPtr.Zero)
            {
                win.Owner = owner;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            return win;
        }

        // Lets WPF lay out and draw what is pending while the caller keeps the UI thread busy.
        // Input, below Render priority, is not processed meanwhile.
        internal static void Render(Window win)
        {
            win.Dispatcher.Invoke(new Action(delegate { }), DispatcherPriority.Render);
        }
    }
}
