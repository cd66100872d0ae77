/*
 * A dialog for choosing a variable, an operation and a number for a goods entry. It edits appGvc,
 * which is built from DeepCopy of the passed object, or is a new instance when null is passed. On
 * load the copy's values fill the operation combo, the number box and the variable button, with -1
 * shown as the first entry or zero. OK writes the choices back into appGvc and closes with true.
 */
using AvgMaker_Editor_WPF;
using AvgMaker_Editor_WPF.MallUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.ProductData;
using BrineLin;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AvgMaker_Editor_WPF.MallUI.MallUINew
{
    /// <summary>
    /// AddVar.xaml 的交互逻辑
    /// </summary>
    public partial class AddVar : BaseWindow
    {
        public GoodVarClass appGvc;
        public AddVar(GoodVarClass gvarClass)
        {
            if (gvarClass == null) { this.appGvc = new GoodVarClass(); }
            else
            {
                this.appGvc = (GoodVarClass)BrineLin.CommonClass.DeepCopy(gvarClass);
            }
            InitializeComponent();
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.LblTitle = LangClass.GetResourceByKey("HARD_SHUZHICAOZUO");
            BindData();
        }

        private void BindData()
        {
            // A stored -1 selects the first operation.
            comBoxOpera.SelectedIndex = appGvc.GoodsPropertyTag.Operation == -1 ? 0 : appGvc.GoodsPropertyTag.Operation;
            nudVar.Value = appGvc.GoodsPropertyTag.Number == -1 ? 0 : appGvc.GoodsPropertyTag.Number;
            initTextButton(txtBtnVar, appGvc.GoodsPropertyTag.PropertyId, false);
        }

        public void initTextButton(MELSAREL.AvgMaker.CommonUI.TextButton txtBtn, int varIndex, bool isVarEx = false)
        {
            if (isVarEx)
            {
                // An index past the end of the list falls back to the first variable.
                if (varIndex >= GlobalTempVar.Pdata.GameVarEx.Data.Count)
                {
                    varIndex = 0;
                }
            }
            else
            {
                if (varIndex >= GlobalTempVar.Pdata.GameVar.Data.Count)
                {
                    varIndex = 0;
                }
            }
            // The label is the 1-based index in three digits, then the name; index 4 gives "005:"
            // plus the fifth name, and -1 gives "001:" plus the first.
            string content = ((varIndex == -1 ? 0 : varIndex) + 1).ToString("D3") + ":" + (isVarEx ? GlobalTempVar.Pdata.GameVarEx.Data[varIndex == -1 ? 0 : varIndex].Name : GlobalTempVar.Pdata.GameVar.Data[varIndex == -1 ? 0 : varIndex].Name);
            txtBtn.SetText(content, false, -1);
            // btnOk_Click reads back the index from slot 0 and the name from slot 1.
            txtBtn.returns = new string[]{
                    (varIndex==-1?0:varIndex).ToString(),
                    (isVarEx?GlobalTempVar.Pdata.GameVarEx.Data[varIndex==-1?0:varIndex].Name:GlobalTempVar.Pdata.GameVar.Data[varIndex==-1?0:varIndex].Name)
                    };
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            appGvc.GoodsPropertyTag.PropertyId = Convert.ToInt32(txtBtnVar.returns[0]);
            appGvc.GoodsPropertyTag.Number = Convert.ToInt32(nudVar.Value);
            appGvc.GoodsPropertyTag.Operation = comBoxOpera.SelectedIndex;
            // With SelectedIndex 0 or -1, one character of the combo text is taken, otherwise two,
            // then the number is appended.
            appGvc.Cz = comBoxOpera.Text.Substring(0, comBoxOpera.SelectedIndex <= 0 ? 1 : 2) + nudVar.Value.ToString();
            appGvc.VarName = txtBtnVar.returns[1];
            this.DialogResult = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
