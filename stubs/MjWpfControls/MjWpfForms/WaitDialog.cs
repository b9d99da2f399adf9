// Stand-in for the maker's WaitDialog: a small "please wait" window, drawn at once since the
// caller then keeps the UI thread busy, closed with Close().
using System.Windows;
using System.Windows.Controls;

namespace MjWpfForms
{
    public class WaitDialog
    {
        private Window m_window;

        public WaitDialog(Window owner, string text)
        {
            m_window = ControlsUtil.NewSmallWindow(owner, new TextBlock { Text = text, Margin = new Thickness(30, 20, 30, 20) });
            m_window.Show();
            ControlsUtil.Render(m_window);
        }

        // Calling it again does nothing.
        public void Close()
        {
            if (m_window != null)
            {
                m_window.Close();
                m_window = null;
            }
        }
    }
}
