using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;

namespace MELSAREL.AvgMaker.EventEdit.CallMenu
{
    /// <summary>
    /// Chooses the game screen an EventCallMenu opens: a custom screen of the project (its index
    /// in CUIList) or one of the system screens 10001-10011, named as the search window names them.
    /// </summary>
    [EditorWindow("MELSAREL.AvgMaker.EventEdit.CallMenu", InfoAttribute.ModeType.Hard, EventID.CallMenu)]
    public partial class EditCallMenuWindow : EditorWindowBase, IEdit
    {
        /// <summary>
        /// The names of the system screens 10001, 10002, ... in order; CG and BGM put their own
        /// prefix before the shared word.
        /// </summary>
        private static readonly string[][] SystemScreens =
        {
            new[] { "", "HARD_YOUXICAIDAN" },
            new[] { "", "HARD_JVQINGHUIFANG" },
            new[] { "CG", "HARD_JIANSHANG" },
            new[] { "BGM", "HARD_JIANSHANG" },
            new[] { "", "HARD_CUNDANGJIEMIAN" },
            new[] { "", "HARD_DUDANGJIEMIAN" },
            new[] { "", "HARD_YOUXISHEZHI" },
            new[] { "", "HARD_LIKAIYOUXI" },
            new[] { "", "HARD_ZIDONGJVQING" },
            new[] { "", "MALL_YOUXISHANGCHENG" },
            new[] { "", "SYSGAME_SHOUJIXITONG" }
        };

        private EventCallMenu _mainEvent;

        public EditCallMenuWindow()
        {
            this.InitializeComponent();
            this.Init(new EventCallMenu());
        }

        public void SetEvent(EventBase _event)
        {
            // Edits go to a clone, so Cancel leaves the caller's event unchanged.
            if (_event is EventCallMenu)
            {
                this.Init(_event.Clone());
            }
        }

        public void SetText(string[] _uitext)
        {
            // A short array stops at the first missing index; the rest keep their XAML text.
            try
            {
                base.LblTitle = _uitext[0];
                this.btnOk.Content = _uitext[1];
                this.btnCancel.Content = _uitext[2];
                this.labelMenu.Content = _uitext[3];
            }
            catch
            {
            }
        }

        private void EditCallMenuWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this._mainEvent = this.returnEvent as EventCallMenu;
            for (int k = 0; k < GlobalTempVar.Pdata.System.CUIList.Count; k++)
            {
                this.AddScreen(k, string.Format("[{0:D4}]{1}", k + 1, GlobalTempVar.Pdata.System.CUIList[k].Name));
            }
            string system = string.Format("[{0}]", LangClass.GetResourceByKey("HARD_XITONGBAOLIU"));
            for (int i = 0; i < SystemScreens.Length; i++)
            {
                this.AddScreen(10001 + i, system + SystemScreens[i][0] + LangClass.GetResourceByKey(SystemScreens[i][1]));
            }
        }

        /// <summary>
        /// Adds a choice for the screen number; the one the event opens is selected.
        /// </summary>
        private void AddScreen(int number, string name)
        {
            ComboBoxItem item = new ComboBoxItem { Content = name, Tag = number };
            this.comboBoxMenu.Items.Add(item);
            if (number == this._mainEvent.Number)
            {
                this.comboBoxMenu.SelectedItem = item;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // With nothing chosen the event keeps its number.
            if (this.comboBoxMenu.SelectedItem != null)
            {
                this._mainEvent.Number = (int)((ComboBoxItem)this.comboBoxMenu.SelectedItem).Tag;
            }
            this.isOk = true;
            this.returnEvent = this._mainEvent;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.isOk = false;
            this.Close();
        }
    }
}
