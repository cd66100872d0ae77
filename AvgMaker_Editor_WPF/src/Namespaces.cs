// Namespaces that files of the editor name in a using directive although they use no type of
// them (App.xaml.cs; the story tree and event lists: Root/EventNewClass.AddBranches, .EasyViewData, .EasyMultiEvents, EventDisplayF.Method,
// Dialog/MapEdit, UserControls/EventListEasy; the system UI, mall, custom UI and floating button
// windows: CustomUI/AddPictureWindow, FloatControl/ImportAndExportWindow and ItemEditWindow,
// Dialog/CollectSystemControl/StoryControl and StoryUI, SystemGameWinControl/CGUI, CollectSystem,
// GameMenu and TitleMake, MallUI/MallUINew/AddVar). Declaring them lets those directives compile.
namespace AvgMaker_Editor_WPF.Structure.Item.Resource
{
}

namespace MELSAREL.AvgMaker.DataStructure.Alias
{
}

namespace AvgMaker_Editor
{
}

namespace AvgMaker_Editor_WPF.Root.DelegateHandle
{
}

namespace AvgMaker_Editor_WPF.Root.Configs
{
}

namespace AvgMaker_Editor_WPF.Root.Const
{
}

namespace AvgMaker_Editor_WPF.Root.Navigate
{
}

namespace AvgMaker_Editor_WPF.Root.Project
{
}

namespace AvgMaker_Editor_WPF.Root.Projects
{
}

namespace AvgMaker_Editor_WPF.Root.TempHelpers
{
}

namespace AvgMaker_Editor_WPF.UserControls.PageEvent
{
}

namespace BrineLin.DataStructure
{
}

namespace BrineLin.Manage
{
}

namespace MELSAREL.resDll
{
}

namespace MELSAREL.AvgMaker.DataStructure.Constants
{
}

namespace MELSAREL.AvgMaker.DataStructure.DefaultId
{
}

namespace MELSAREL.AvgMaker.DataStructure.Event.Model
{
}

namespace MELSAREL.AvgMaker.DataStructure.Interface
{
}

namespace MELSAREL.AvgMaker.DataStructure.Manager
{
}

namespace MELSAREL.AvgMaker.DataStructure.Project.Prj
{
}

namespace MELSAREL.AvgMaker.EventEdit.EventEditFrame
{
}

namespace MELSAREL.AvgMaker.EventEdit.Base.Dialogs
{
}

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
