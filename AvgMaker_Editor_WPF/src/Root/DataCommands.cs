/*
 * Declares one shared routed command object per editor action, for menus, buttons and key bindings
 * to refer to and for windows to handle through command bindings. Each command is built once in a
 * private static readonly field, and a public static property hands out that same instance on
 * every read. The commands hold no logic of their own. Executing one raises routed CanExecute and
 * Executed events that travel up the element tree from the target until a CommandBinding for that
 * exact instance handles them. Because matching is by reference, a command source and its handler
 * must name the same property here.
 */
using System.Windows;
using System.Windows.Input;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// Holds only static members. Every command is reached through the type name, for example from
    /// XAML with x:Static, so no instance of the class is needed to use any command.
    /// </summary>
    public class DataCommands
    {
        /// <summary>
        /// Static readonly fields are set once, when the type is first used, and the runtime runs
        /// that initialization thread-safely. The parameterless constructor gives the command no
        /// input gestures, so this class ties no key to it. If no CommandBinding answers CanExecute
        /// for it, WPF reports the command as not executable and bound controls show as disabled.
        /// </summary>
        private static readonly RoutedUICommand _OpenEditWin = new RoutedUICommand();
        /// <summary>
        /// The expression-bodied getter returns the stored instance on each read and never builds a
        /// new command, which keeps reference matching with CommandBindings stable.
        /// </summary>
        public static RoutedUICommand OpenEditWin => _OpenEditWin;

        private static readonly RoutedUICommand _InsertEvent = new RoutedUICommand();
        public static RoutedUICommand InsertEvent => _InsertEvent;

        /// <summary>
        /// PageUp, PageDown, Home, End and the four arrow commands below are plain routed commands
        /// with no gestures. They are separate objects from WPF's built-in navigation and component
        /// commands, so handlers written for those built-ins will not receive them.
        /// </summary>
        private static readonly RoutedUICommand _PageUp = new RoutedUICommand();
        public static RoutedUICommand PageUp => _PageUp;

        private static readonly RoutedUICommand _PageDown = new RoutedUICommand();
        public static RoutedUICommand PageDown => _PageDown;
        
        private static readonly RoutedUICommand _Home = new RoutedUICommand();
        public static RoutedUICommand Home => _Home;

        private static readonly RoutedUICommand _End = new RoutedUICommand();
        public static RoutedUICommand End => _End;

        private static readonly RoutedUICommand _Up = new RoutedUICommand();
        public static RoutedUICommand Up => _Up;

        private static readonly RoutedUICommand _Down = new RoutedUICommand();
        public static RoutedUICommand Down => _Down;

        private static readonly RoutedUICommand _Right = new RoutedUICommand();
        public static RoutedUICommand Right => _Right;

        private static readonly RoutedUICommand _Left = new RoutedUICommand();
        public static RoutedUICommand Left => _Left;

        private static readonly RoutedUICommand _ModeConversion = new RoutedUICommand();
        public static RoutedUICommand ModeConversion => _ModeConversion;

        /// <summary>
        /// OpenFileList, OpenEditList, ToolList, GameList and OpenHelpList are five independent
        /// instances; invoking one never reaches handlers bound to another.
        /// </summary>
        private static readonly RoutedUICommand _OpenFileList = new RoutedUICommand();
        public static RoutedUICommand OpenFileList => _OpenFileList;
        
        private static readonly RoutedUICommand _OpenEditList = new RoutedUICommand();
        public static RoutedUICommand OpenEditList => _OpenEditList;

        private static readonly RoutedUICommand _ToolList = new RoutedUICommand();
        public static RoutedUICommand ToolList => _ToolList;

        private static readonly RoutedUICommand _GameList = new RoutedUICommand();
        public static RoutedUICommand GameList => _GameList;

        private static readonly RoutedUICommand _OpenHelpList = new RoutedUICommand();
        public static RoutedUICommand OpenHelpList => _OpenHelpList;

        private static readonly RoutedUICommand _SeniorUI = new RoutedUICommand();
        public static RoutedUICommand SeniorUI => _SeniorUI;

        private static readonly RoutedUICommand _FloatButton = new RoutedUICommand();
        public static RoutedUICommand FloatButton => _FloatButton;

        private static readonly RoutedUICommand _ImportAndExportButton = new RoutedUICommand();
        public static RoutedUICommand ImportAndExportButton => _ImportAndExportButton;

        private static readonly RoutedUICommand _MLocalOnLine = new RoutedUICommand();
        public static RoutedUICommand MLocalOnLine => _MLocalOnLine;

        private static readonly RoutedUICommand _CloseApp = new RoutedUICommand();
        public static RoutedUICommand CloseApp => _CloseApp;

        /// <summary>
        /// MOn1 through MOn8 are eight distinct commands. A handler registered for one number does
        /// not fire for the others, so each source must name the exact numbered property it means.
        /// </summary>
        private static readonly RoutedUICommand _MOn1 = new RoutedUICommand();
        public static RoutedUICommand MOn1 => _MOn1;

        private static readonly RoutedUICommand _MOn2 = new RoutedUICommand();
        public static RoutedUICommand MOn2 => _MOn2;

        private static readonly RoutedUICommand _MOn3 = new RoutedUICommand();
        public static RoutedUICommand MOn3 => _MOn3;

        private static readonly RoutedUICommand _MOn4 = new RoutedUICommand();
        public static RoutedUICommand MOn4 => _MOn4;

        private static readonly RoutedUICommand _MOn5 = new RoutedUICommand();
        public static RoutedUICommand MOn5 => _MOn5;

        private static readonly RoutedUICommand _MOn6 = new RoutedUICommand();
        public static RoutedUICommand MOn6 => _MOn6;

        private static readonly RoutedUICommand _MOn7 = new RoutedUICommand();
        public static RoutedUICommand MOn7 => _MOn7;

        private static readonly RoutedUICommand _MOn8 = new RoutedUICommand();
        public static RoutedUICommand MOn8 => _MOn8;

        /// <summary>
        /// Blade1 through Blade5 follow the same pattern: five separate instances, each needing its
        /// own binding.
        /// </summary>
        private static readonly RoutedUICommand _Blade1 = new RoutedUICommand();
        public static RoutedUICommand Blade1 => _Blade1;


        private static readonly RoutedUICommand _Blade2 = new RoutedUICommand();
        public static RoutedUICommand Blade2 => _Blade2;

        private static readonly RoutedUICommand _Blade3 = new RoutedUICommand();
        public static RoutedUICommand Blade3 => _Blade3;

        private static readonly RoutedUICommand _Blade4 = new RoutedUICommand();
        public static RoutedUICommand Blade4 => _Blade4;

        private static readonly RoutedUICommand _Blade5 = new RoutedUICommand();
        public static RoutedUICommand Blade5 => _Blade5;

        
        /// <summary>
        /// ReleaseGame, RunGame, SubSectionTest and CloseGameTest are unrelated instances.
        /// Disabling one through CanExecute leaves the others' state untouched.
        /// </summary>
        private static readonly RoutedUICommand _ReleaseGame = new RoutedUICommand();
        public static RoutedUICommand ReleaseGame => _ReleaseGame;


        private static readonly RoutedUICommand _MaterialLibrary = new RoutedUICommand();
        public static RoutedUICommand MaterialLibrary => _MaterialLibrary;

        private static readonly RoutedUICommand _GameSet = new RoutedUICommand() ;
        public static RoutedUICommand GameSet => _GameSet;

        private static readonly RoutedUICommand _SubSectionTest = new RoutedUICommand();
        public static RoutedUICommand SubSectionTest => _SubSectionTest;

        private static readonly RoutedUICommand _RunGame = new RoutedUICommand();
        public static RoutedUICommand RunGame => _RunGame;

        private static readonly RoutedUICommand _CloseGameTest = new RoutedUICommand();
        public static RoutedUICommand CloseGameTest => _CloseGameTest;
        
        /// <summary>
        /// ReName is a plain RoutedCommand rather than a RoutedUICommand, so it has no Text
        /// property. It is also a different object from Rename below, and a CommandBinding for one
        /// does not catch execution of the other.
        /// </summary>
        private static readonly RoutedCommand _ReName = new RoutedCommand();
        public static RoutedCommand ReName => _ReName;

        /// <summary>
        /// From here the fields use lowercase names and full get blocks. The getter still returns
        /// the one stored instance, so behaviour matches the expression-bodied properties above.
        /// </summary>
        private static readonly RoutedCommand newTree = new RoutedCommand();
        public static RoutedCommand NewTree
        {
            get {return newTree; }
        }

        private static readonly RoutedCommand openFolder = new RoutedCommand();
        public static RoutedCommand OpenFolder
        {
            get { return openFolder; }
        }

        /// <summary>
        /// Rename exists beside ReName as a second, independent command; each needs its own binding
        /// to do anything.
        /// </summary>
        private static readonly RoutedCommand rename = new RoutedCommand();
        public static RoutedCommand Rename
        {
            get { return rename; }
        }

        private static readonly RoutedCommand newFolder = new RoutedCommand();
        public static RoutedCommand NewFolder
        {
            get { return newFolder; }
        }

        private static readonly RoutedCommand add = new RoutedCommand();
        public static RoutedCommand Add
        {
            get { return add; }
        }

        private static readonly RoutedCommand viewaslist = new RoutedCommand();
        public static RoutedCommand Viewaslist
        {
            get { return viewaslist; }
        }

        private static readonly RoutedCommand openLocation = new RoutedCommand();
        public static RoutedCommand OpenLocation
        {
            get { return openLocation; }
        }

        private static readonly RoutedCommand refresh = new RoutedCommand();
        public static RoutedCommand Refresh
        {
            get { return refresh; }
        }

        /// <summary>
        /// Copy, Cut, Paste and Delete belong to this class, not to ApplicationCommands. Unlike
        /// those built-ins they carry no Ctrl+C style gestures, and controls such as TextBox do not
        /// handle them on their own.
        /// </summary>
        private static readonly RoutedCommand copy = new RoutedCommand();
        public static RoutedCommand Copy
        {
            get { return copy; }
        }

        private static readonly RoutedCommand cut = new RoutedCommand();
        public static RoutedCommand Cut
        {
            // @cut is the verbatim form of the identifier cut and reads the same field.
            get { return @cut; }
        }

        private static readonly RoutedCommand paste = new RoutedCommand();
        public static RoutedCommand Paste
        {
            get { return paste; }
        }

        private static readonly RoutedCommand delete = new RoutedCommand();
        public static RoutedCommand Delete
        {
            get { return delete; }
        }

        /// <summary>
        /// CopyEvent and PasteEvent are separate from Copy and Paste, so they can be bound and
        /// enabled independently of them.
        /// </summary>
        private static readonly RoutedCommand copyEvent = new RoutedCommand();
        public static RoutedCommand CopyEvent
        {
            get { return copyEvent; }
        }

        private static readonly RoutedCommand pasteEvent = new RoutedCommand();
        public static RoutedCommand PasteEvent
        {
            get { return pasteEvent; }
        }

        private static readonly RoutedCommand setName = new RoutedCommand();
        public static RoutedCommand SetName
        {
            get { return setName; }
        }

        private static readonly RoutedCommand setSpeed = new RoutedCommand();
        public static RoutedCommand SetSpeed
        {
            get { return setSpeed; }
        }

        /// <summary>
        /// From MiSaveOther on, the commands are RoutedUICommand again. That type adds a Text
        /// property to RoutedCommand for display in menus, while routing and matching work the same
        /// way.
        /// </summary>
        private static readonly RoutedUICommand miSaveOther = new RoutedUICommand();
        public static RoutedUICommand MiSaveOther
        {
            get { return miSaveOther; }
        }

        private static readonly RoutedUICommand toolSet = new RoutedUICommand();
        public static RoutedUICommand ToolSet
        {
            get { return toolSet; }
        }

        private static readonly RoutedUICommand textIn = new RoutedUICommand();
        public static RoutedUICommand TextIn
        {
            get { return textIn; }
        }

        private static readonly RoutedUICommand textInNew = new RoutedUICommand();
        public static RoutedUICommand TextInNew
        {
            get { return textInNew; }
        }

        private static readonly RoutedUICommand scriptExport = new RoutedUICommand();
        public static RoutedUICommand ScriptExport
        {
            get { return scriptExport; }
        }

        private static readonly RoutedUICommand optimize = new RoutedUICommand();
        public static RoutedUICommand Optimize
        {
            get { return optimize; }
        }

        private static readonly RoutedUICommand partRunGame = new RoutedUICommand();
        public static RoutedUICommand PartRunGame
        {
            get { return partRunGame; }
        }

        private static readonly RoutedUICommand ancientLegacy = new RoutedUICommand();
        public static RoutedUICommand AncientLegacy
        {
            get { return ancientLegacy; }
        }

        /// <summary>
        /// OpenFloder is a RoutedUICommand distinct from the RoutedCommand OpenFolder above. Code
        /// that binds one will not respond when the other is executed.
        /// </summary>
        private static readonly RoutedUICommand openFloder = new RoutedUICommand();
        public static RoutedUICommand OpenFloder
        {
            get { return openFloder; }
        }

        private static readonly RoutedUICommand fitScreen = new RoutedUICommand();
        public static RoutedUICommand FitScreen
        {
            get { return fitScreen; }
        }

        private static readonly RoutedUICommand textInPaste = new RoutedUICommand();
        public static RoutedUICommand TextInPaste
        {
            get { return textInPaste; }
        }

        /// <summary>
        /// TextInPaste1 is a separate instance from TextInPaste, not an alias, so each is handled
        /// and enabled on its own.
        /// </summary>
        private static readonly RoutedUICommand textInPaste1 = new RoutedUICommand();
        public static RoutedUICommand TextInPaste1
        {
            get { return textInPaste1; }
        }

        /// <summary>
        /// The Hard* commands use a property body with an expression getter. It is read-only like
        /// the rest, so the instance cannot be swapped after static initialization.
        /// </summary>
        private static readonly RoutedUICommand _hardSelect = new RoutedUICommand();
        public static RoutedUICommand HardSelect { get => _hardSelect; }

        private static readonly RoutedUICommand _hardEdit = new RoutedUICommand();
        public static RoutedUICommand HardEdit { get => _hardEdit; }

        private static readonly RoutedUICommand _hardSetPos = new RoutedUICommand();
        public static RoutedUICommand HardSetPos { get => _hardSetPos; }

        private static readonly RoutedUICommand _hardSetZoom = new RoutedUICommand();
        public static RoutedUICommand HardSetZoom { get => _hardSetZoom; }

        private static readonly RoutedUICommand _hardSetOpacity = new RoutedUICommand();
        public static RoutedUICommand HardSetOpacity { get => _hardSetOpacity; }

        private static readonly RoutedUICommand _hardDel = new RoutedUICommand();
        public static RoutedUICommand HardDel { get => _hardDel; }

        /// <summary>
        /// OneKeyOptimize is its own instance and is not linked to Optimize above; a binding for
        /// Optimize does not handle it.
        /// </summary>
        private static readonly RoutedUICommand _oneKeyOptimize = new RoutedUICommand();
        public static RoutedUICommand OneKeyOptimize { get => _oneKeyOptimize; }

        private static readonly RoutedUICommand _openEngineeringMaterial = new RoutedUICommand();
        public static RoutedUICommand OpenEngineeringMaterial { get => _openEngineeringMaterial; }

        /// <summary>
        /// ReStartItem and ReStartAll are two commands, so enabling one through CanExecute has no
        /// effect on the other.
        /// </summary>
        private static readonly RoutedUICommand _ReStartItem = new RoutedUICommand();
        public static RoutedUICommand ReStartItem { get => _ReStartItem; }

        private static readonly RoutedUICommand _ReStartAll = new RoutedUICommand();
        public static RoutedUICommand ReStartAll { get => _ReStartAll; }

        /// <summary>
        /// OpenItem and OpenNear likewise route separately, each to whatever CommandBinding names
        /// that exact property.
        /// </summary>
        private static readonly RoutedUICommand _OpenItem = new RoutedUICommand();
        public static RoutedUICommand OpenItem { get => _OpenItem; }

        private static readonly RoutedUICommand _OpenNear = new RoutedUICommand();
        public static RoutedUICommand OpenNear { get => _OpenNear; }

        /// <summary>
        /// A new command follows the same pattern as this last one: a private static readonly field
        /// plus a read-only static property. That way every reference shares one instance and
        /// handlers match it.
        /// </summary>
        private static readonly RoutedUICommand _ChangeEventMenuEvent =new RoutedUICommand();
        public static RoutedUICommand ChangeEventMenuEvent { get => _ChangeEventMenuEvent; }
    }
}
