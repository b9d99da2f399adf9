/*
 * Gets the small shell icon for a path through the Win32 SHGetFileInfo call and turns it into a
 * frozen WPF image. The native icon handle is destroyed after conversion, so callers receive only
 * the managed image or null.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MIVAREL.BaseClasses
{
    /// <summary>
    /// 파일, 폴더, 드라이브의 쉘 아이콘
    /// </summary>
    public static class IconHelper
    {
        /// <summary>
        /// Sequential Unicode layout with fixed 260- and 80-character buffers matches the native
        /// structure, so the marshaler can fill it by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        /// <summary>
        /// SHGFI_ICON asks for an icon handle in hIcon, and adding SHGFI_SMALLICON selects the
        /// small size.
        /// </summary>
        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_SMALLICON = 0x1;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        //---------------------------------------------------------------------
        /// <summary>
        /// 아이콘을 가져오지 못하면 null
        /// </summary>
        public static ImageSource GetFolderIcon(string sPath)
        {
            var info = new SHFILEINFO();
            // Both a zero return and a zero icon handle count as failure.
            if (SHGetFileInfo(sPath, 0, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | SHGFI_SMALLICON) == IntPtr.Zero || info.hIcon == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                ImageSource img = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                // Freezing makes the image read-only and usable from any thread.
                img.Freeze();
                return img;
            }
            finally
            {
                // The handle is released whether the conversion succeeds or throws, so no icon
                // handle leaks.
                DestroyIcon(info.hIcon);
            }
        }
    }
}
