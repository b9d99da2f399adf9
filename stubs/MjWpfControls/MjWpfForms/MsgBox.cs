// Stand-in for the maker's MsgBox: a yes/no MessageBox whose default button can be No.
using System.Windows;

namespace MjWpfForms
{
    public static class MsgBox
    {
        public static MessageBoxResult ShowYesNo(string text, string caption, bool bDefaultNo = false)
        {
            return MessageBox.Show(text, caption, MessageBoxButton.YesNo, MessageBoxImage.Question,
                bDefaultNo ? MessageBoxResult.No : MessageBoxResult.Yes);
        }
    }
}
