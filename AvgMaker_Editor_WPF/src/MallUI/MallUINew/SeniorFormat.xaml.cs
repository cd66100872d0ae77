/*
 * Edits a GameMallNewModel in a two-tab window and hands it back through GameMallModelData after
 * an OK close. Switching tabs pushes the working model into the control on the chosen tab. The
 * import handler loads a .ouisf file through GameMallNewClass and, on success, replaces the
 * working model and updates GlobalTempVar.GameMallNew. The export handler writes the working model
 * to a chosen file. GoodMapClass and GoodVarClass are serializable records of a map entry and a
 * variable entry with attached event or property data.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI.Root;
using System.Windows.Forms;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using RENVALOR;
using MELSAREL.AvgMaker.CommonUI;

namespace AvgMaker_Editor_WPF.MallUI.MallUINew
{
    /// <summary>
    /// SeniorFormat.xaml 的交互逻辑
    /// </summary>
    public partial class SeniorFormat : BaseWindow
    {
        //游戏橙光商城数据
        GameMallNewModel gameMallModelData = null;

        /// <summary>
        /// Leaves gameMallModelData null; only the other constructor supplies a model.
        /// </summary>
        public SeniorFormat()
        {
            InitializeComponent();
        }

        public SeniorFormat(GameMallNewModel gameMallModel)
        {
            InitializeComponent();
            // The stored model is the value returned by ProjectClass.DeepCopy; every edit and
            // import in this window acts on that object, not on the argument.
            gameMallModelData = (GameMallNewModel)ProjectClass.DeepCopy(gameMallModel);        
      
        }

        private void SeniorFormat_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts on the first tab, the one where the import and export buttons apply.
            tcMainMall.SelectedIndex = 0;
        }

        private void tcMainMall_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so this also runs when a selector inside a tab changes;
            // marking it handled stops it rising further.
            e.Handled = true;
            if (tcMainMall.SelectedIndex == 0)//如果为第一个
            {
                btnImport.Visibility = System.Windows.Visibility.Visible;
                btnOut.Visibility = System.Windows.Visibility.Visible;
                // The null checks skip the refresh while the named control is not yet assigned.
                if (ucMainMall != null)
                {
                    ucMainMall.UpData(gameMallModelData);
                }
            }
            if (tcMainMall.SelectedIndex == 1)
            {
                // Import and export serve the first tab only, so they are hidden on the second.
                btnImport.Visibility = System.Windows.Visibility.Hidden;
                btnOut.Visibility = System.Windows.Visibility.Hidden;
                if (DetailPage != null)
                {
                    DetailPage.UpData(gameMallModelData);
                }
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Closes with a true result; the caller then reads GameMallModelData.
            this.DialogResult = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            GameMallNewClass gameMallClass = new GameMallNewClass();
            OpenFileDialog dialog = new OpenFileDialog
            {
                Multiselect = false,
                Filter = "橙光商城文件|*.ouisf"
            };
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Version is set to 3 before loading, and again afterwards on whichever model is
                // then current.
                gameMallModelData.Version = 3;
                GameMallNewModel tempGameMallNewModel = gameMallClass.LoadMallNew(gameMallModelData, dialog.FileName,true,true);
                // A load counts as successful only when a model comes back with Version above 0. A
                // null result shows the failure message. A model with Version 0 or less is dropped
                // without a message, and the old working model is kept.
                if (tempGameMallNewModel != null && tempGameMallNewModel.Version > 0)
                {
                    gameMallModelData = tempGameMallNewModel;
                    // The global receives its own DeepCopy result rather than the working model
                    // itself. It is set at once, before the window is confirmed or cancelled.
                    GlobalTempVar.GameMallNew = (GameMallNewModel)ProjectClass.DeepCopy(tempGameMallNewModel);
                    MELSAREL.MessageBox.MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("MALLNEW_DAORUCHENGGONG"), MELSAREL.MessageBox.MELSARELMessageBoxIcon.None, MELSAREL.MessageBox.MELSARELMessageBoxButtons.OK);
                    if (ucMainMall != null)
                    {
                        ucMainMall.UpData(gameMallModelData);
                    }
                }
                else if (tempGameMallNewModel == null)
                {
                    MELSAREL.MessageBox.MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("MALLNEW_DAORUSHIBAI"), MELSAREL.MessageBox.MELSARELMessageBoxIcon.None, MELSAREL.MessageBox.MELSARELMessageBoxButtons.OK);
                }
                // On success this is the imported model, otherwise the previous one; a file loaded
                // with Version 5 ends up at Version 3 here.
                gameMallModelData.Version = 3;
            }           
        }


        private void btnOut_Click(object sender, RoutedEventArgs e)
        {
            GameMallNewClass gameMallClass = new GameMallNewClass();
           
            SaveFileDialog dialog = new SaveFileDialog
            {
                Filter = "橙光商城文件|*.ouisf"
            };
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // OutMallNew's bool result picks the message shown; the working model is not
                // changed.
                if (gameMallClass.OutMallNew(dialog.FileName, gameMallModelData))
                {
                    MELSAREL.MessageBox.MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("MALLNEW_DAOCHUCHENGGONG"), MELSAREL.MessageBox.MELSARELMessageBoxIcon.None, MELSAREL.MessageBox.MELSARELMessageBoxButtons.OK);
                }
                else
                {
                     MELSAREL.MessageBox.MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("MALLNEW_DAOCHUSHIBAI"), MELSAREL.MessageBox.MELSARELMessageBoxIcon.None, MELSAREL.MessageBox.MELSARELMessageBoxButtons.OK);
                }
            }     
        }

        /// <summary>
        /// The working model, including any import; null when the parameterless constructor was
        /// used.
        /// </summary>
        public GameMallNewModel GameMallModelData
        {
            get
            {
                return gameMallModelData;
            }
        }
    }

    /// <summary>
    /// 高级商场地图数据记录
    /// </summary>
    [Serializable]
    public class GoodMapClass
    {

        string id;
        int mapId;
        string mapName;
        string index;
        EventBase eventBaseTag;

        /// <summary>
        /// Leaves every field null, and MapId 0.
        /// </summary>
        public GoodMapClass()
        {

        }

        /// <summary>
        /// Stores the five arguments as given, nulls included.
        /// </summary>
        public GoodMapClass(string ids, int mapIds, string mapNames,string indexs,EventBase eb)
        {
            this.id = ids;
            this.mapId = mapIds;
            this.mapName = mapNames;
            this.index = indexs;
            this.eventBaseTag = eb;
        }

         /// <summary>
        /// 数据ID
         /// </summary>
        public string Id 
        {
            get 
            {
                return id;
            }
            set 
            {
                id = value;
            }
        }

        public int MapId 
        {
            get 
            {
                return mapId;
            }
            set 
            {
                mapId = value;
            }
        }
        
        public string Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }

        public string MapName 
        {
            get 
            {
                return mapName;
            }
            set 
            {
                mapName = value;
            }
        }

        public EventBase EventBaseTag
        {
            get
            {
                return eventBaseTag;
            }
            set
            {
                eventBaseTag = value;
            }
        }
  
    }
    /// <summary>
    /// 高级商场变量数据
    /// </summary>
    [Serializable]
    public class GoodVarClass
    {
        string id;
        string varName;
        string cz;
        GoodPropertyModel goodsPropertyTag;

        /// <summary>
        /// goodsPropertyTag starts as a new GoodPropertyModel in both constructors, so only the
        /// setter can make it null.
        /// </summary>
        public GoodVarClass()
        {
            goodsPropertyTag = new GoodPropertyModel();
        }
        

        public GoodVarClass(string ids, string varNames, string czs,GoodPropertyModel tag)
        {
            // Goes through the Id property, which only assigns the field, so this matches the
            // direct field writes below.
            this.Id  = ids;
            this.varName = varNames;
            this.cz = czs;
            // A null tag is replaced by a new GoodPropertyModel.
            if (tag == null)
            {
                goodsPropertyTag = new GoodPropertyModel();
            }
            else
            {
                goodsPropertyTag = tag;
            }
            
        }

        /// <summary>
        /// 数据ID
        /// </summary>
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        /// <summary>
        /// /变量名
        /// </summary>
        public string VarName
        {
            get
            {
                return varName;
            }
            set
            {
                varName = value;
            }
        }//变量名
        /// <summary>
        /// 操作
        /// </summary>
        public string Cz
        {
            get
            {
                return cz;
            }
            set
            {
                cz = value;
            }
        }

        public GoodPropertyModel GoodsPropertyTag
        {
            get
            {
                return goodsPropertyTag;
            }
            set
            {
                goodsPropertyTag = value;
            }
        }
    }
}
