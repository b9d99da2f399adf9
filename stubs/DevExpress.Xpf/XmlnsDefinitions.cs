// Stand-in for DevExpress's XAML namespace mapping: the grid and editors schema URIs used by the
// windows' xmlns:dxg and xmlns:dxe map to this assembly's namespaces.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]
