// Namespaces that files of the editor name in a using directive, although they use no type of
// them (App.xaml.cs: AvgMaker_Editor_WPF.Structure, .Structure.Item, .Structure.Item.Resource and
// MELSAREL.AvgMaker.DataStructure.Alias). Declaring them lets those directives compile.
namespace AvgMaker_Editor_WPF.Structure.Item.Resource
{
}

namespace MELSAREL.AvgMaker.DataStructure.Alias
{
}
