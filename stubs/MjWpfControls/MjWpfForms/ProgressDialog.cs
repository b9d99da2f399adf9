// Stand-in for the maker's ProgressDialog: a small window with a progress bar, redrawn after
// each step since the caller keeps the UI thread busy.
using System.Windows;
using System.Windows.Controls;

namespace MjWpfForms
{
    public class ProgressDialog
    {
        private Window m_window;
        private ProgressBar m_bar;

        // owner may be null.
        public void Show(Window owner, string text, double max)
        {
            m_bar = new ProgressBar { Width = 300, Height = 20, Margin = new Thickness(10, 0, 10, 10), Maximum = max };
            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = text, Margin = new Thickness(10, 10, 10, 5) });
            panel.Children.Add(m_bar);

            m_window = ControlsUtil.NewSmallWindow(owner, panel);
            m_window.Show();
            ControlsUtil.Render(m_window);
        }

        public void Increase()
        {
            if (m_window != null)
            {
                m_bar.Value++;
                ControlsUtil.Render(m_window);
            }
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
