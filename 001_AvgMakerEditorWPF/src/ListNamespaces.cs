// Namespaces that the files of the story tree and the event lists name in a using directive,
// although they use no type of them (Root/EventNewClass.2, .4, .5, Root/EventDisplayF.Method,
// Dialog/MapEdit, UserControls/EventListEasy). Declaring them lets those directives compile.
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
