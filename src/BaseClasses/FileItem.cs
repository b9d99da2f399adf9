/*
 * One row of a file list view: display text for name, type, size and date, kept alongside the
 * numeric size, a folder flag and the paths.
 */
using System.Windows.Media;

namespace MIVAREL.BaseClasses
{
    /// <summary>
    /// 파일 목록(ListView)의 한 줄
    /// </summary>
    public class FileItem
    {
        public ImageSource Imagesource { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Size { get; set; }
        public string UpdateDate { get; set; }
        public double Size_Real { get; set; }
        public string path { get; set; }
        public bool FolderYn { get; set; }
        public string FullPath { get; set; }
    }
}
