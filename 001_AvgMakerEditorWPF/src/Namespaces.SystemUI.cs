// Namespaces that files of the system UI, mall, custom UI and floating button windows name in a
// using directive, although they use no type of them (CustomUI/AddPictureWindow, FloatControl/
// ImportAndExportWindow and ItemEditWindow, Dialog/CollectSystemControl/StoryControl and StoryUI,
// SystemGameWinControl/CGUI, CollectSystem, GameMenu and TitleMake, MallUI/MallUINew/AddVar). Declaring
// them lets those directives compile.
namespace MELSAREL.AvgMaker.DataStructure.CydeZa.ImageClass
{
}

namespace MELSAREL.AvgMaker.DataStructure.MainClass
{
}

namespace MELSAREL.AvgMaker.DataStructure.EventListEasy
{
}

namespace MELSAREL.AvgMaker.DataStructure.FileDataClass.ProjectNewDataClass
{
}

namespace MELSAREL.AvgMaker.DataStructure.Setting_Hash
{
}

namespace MELSAREL.AvgMaker.CommonUI.Resource
{
}

namespace MELSAREL.AvgMaker.ProductData
{
}

namespace RENVALOR.OfficeEndType
{
}

namespace TitleTool
{
}

namespace AvgMaker_Editor_WPF.Dialog.Const
{
}

namespace AvgMaker_Editor_WPF.ProjectWindow
{
}

namespace AvgMaker_Editor_WPF.Models
{
}
