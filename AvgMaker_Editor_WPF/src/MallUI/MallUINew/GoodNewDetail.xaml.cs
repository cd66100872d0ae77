using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AvgMaker_Editor_WPF.MallUI.MallUINew
{
    /// <summary>
    /// Edits what the goods of the mall are: name, price, description, picture, kind, whether
    /// it is on sale, can be bought again, is free for a time or unlocks hidden story, and by kind
    /// the variables it changes (AddVar), the goods a bundle holds, or the scenes whose story lock
    /// sells it. The list given is copied; after OK appGoodsDetailList holds the edited goods.
    /// </summary>
    public partial class GoodNewDetail : BaseWindow
    {
        private static readonly string[] Operations = { "=", "+=", "-=", "*=", "/=" };

        public List<Good> appGoodsDetailList;

        private Good current;
        private bool isInit;

        public GoodNewDetail(List<Good> goods, GameMallNewModel gameMall)
        {
            InitializeComponent();
            txtBtnPreview.FileIn = "UI";
            appGoodsDetailList = (List<Good>)ProjectClass.DeepCopy(goods) ?? new List<Good>();
            foreach (Good good in appGoodsDetailList)
            {
                lbGoods.Items.Add(GoodText(good));
            }
            if (appGoodsDetailList.Count > 0)
            {
                lbGoods.SelectedIndex = 0;
            }
            else
            {
                gridGood.IsEnabled = false;
            }
        }

        private static string GoodText(Good good)
        {
            return good.GoodId + ":" + good.GoodName;
        }

        private void lbGoods_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbGoods.SelectedIndex < 0)
            {
                return;
            }
            current = appGoodsDetailList[lbGoods.SelectedIndex];
            isInit = true;
            txtName.Text = current.GoodName;
            nudPrice.Value = current.GoodPrice;
            txtIntro.Text = current.GoodIntro;
            txtBtnPreview.SetText(current.Preview == null ? "" : "UI\\" + current.Preview.name);
            cbType.SelectedIndex = (int)current.GoodType;
            chbOnSale.IsChecked = current.Good_Status == GoodStatus.NoBuy;
            chbRepeat.IsChecked = current.CanBuyRepeat;
            chbFree.IsChecked = current.IsFreeWithTime;
            chbUnlock.IsChecked = current.IsUnlockSpirit;
            ShowContent();
            isInit = false;
        }

        private void Field_Changed(object sender, EventArgs e)
        {
            if (isInit || current == null)
            {
                return;
            }
            current.GoodName = txtName.Text;
            current.GoodPrice = (int)nudPrice.Value;
            current.GoodIntro = txtIntro.Text;
            current.Good_Status = chbOnSale.IsChecked == true ? GoodStatus.NoBuy : GoodStatus.NoUp;
            current.CanBuyRepeat = chbRepeat.IsChecked == true;
            current.IsFreeWithTime = chbFree.IsChecked == true;
            current.IsUnlockSpirit = chbUnlock.IsChecked == true;
            lbGoods.Items[lbGoods.SelectedIndex] = GoodText(current);
        }

        private void txtBtnPreview_SetOver(object sender, EventArgs e)
        {
            current.Preview = new FileName(EventNewClass.GetUIFrom(txtBtnPreview.TextEX), RENVALOR.FileClass.GetSubFileName(txtBtnPreview.TextEX, GlobalTempVar.ProjectPath));
        }

        private void cbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isInit || current == null || cbType.SelectedIndex < 0)
            {
                return;
            }
            current.GoodType = (GoodsTypeEnum)cbType.SelectedIndex;
            ShowContent();
        }

        /// <summary>
        /// The list under the fields, by the goods' kind: the variables it changes, the goods of the
        /// bundle (checked when held), or the scenes that sell it.
        /// </summary>
        private void ShowContent()
        {
            lbContent.Items.Clear();
            spVarButtons.Visibility = current.GoodType == GoodsTypeEnum.PROPERTY ? Visibility.Visible : Visibility.Collapsed;
            switch (current.GoodType)
            {
                case GoodsTypeEnum.PROPERTY:
                    lblContent.Text = "改变的数值";
                    foreach (GoodPropertyModel property in current.PropertyList)
                    {
                        lbContent.Items.Add(VarItem(property));
                    }
                    break;
                case GoodsTypeEnum.NITLOCK:
                    lblContent.Text = "大礼包内的商品";
                    List<string> ids = (current.GoodProperty ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
                    foreach (Good good in appGoodsDetailList.Where(g => g != current))
                    {
                        CheckBox check = new CheckBox { Content = GoodText(good), Tag = good.GoodId, IsChecked = ids.Contains(good.GoodId.ToString()) };
                        check.Click += (s, e) => SetBundle();
                        lbContent.Items.Add(check);
                    }
                    break;
                default:
                    lblContent.Text = "使用此商品的剧情";
                    foreach (GoodMapClass map in GetMaps(current.GoodId))
                    {
                        lbContent.Items.Add(new ListBoxItem { Content = map.MapName + " [" + map.Index + "]", Tag = map });
                    }
                    break;
            }
        }

        private static ListBoxItem VarItem(GoodPropertyModel property)
        {
            List<GameVarItem> variables = GlobalTempVar.Pdata.GameVar.Data;
            string name = property.PropertyId >= 0 && property.PropertyId < variables.Count ? variables[property.PropertyId].Name : "";
            string operation = property.Operation >= 0 && property.Operation < Operations.Length ? Operations[property.Operation] : Operations[0];
            GoodVarClass var = new GoodVarClass((property.PropertyId + 1).ToString("D3"), name, operation + property.Number, property);
            return new ListBoxItem { Content = var.Id + ":" + var.VarName + " " + var.Cz, Tag = var };
        }

        /// <summary>
        /// The story locks of the scenes that sell the goods.
        /// </summary>
        private static IEnumerable<GoodMapClass> GetMaps(int goodId)
        {
            foreach (MapInfo map in GlobalTempVar.Pdata.Story_tree.List)
            {
                for (int i = 0; i < map.List.Count; i++)
                {
                    EventStoryLock storyLock = map.List[i] as EventStoryLock;
                    if (storyLock != null && storyLock.CommodityId == goodId)
                    {
                        yield return new GoodMapClass(goodId.ToString(), map.Id, map.Name, (i + 1).ToString(), storyLock);
                    }
                }
            }
        }

        private void SetBundle()
        {
            current.GoodProperty = string.Join(",", lbContent.Items.OfType<CheckBox>().Where(c => c.IsChecked == true).Select(c => c.Tag.ToString()));
        }

        private void btnAddVar_Click(object sender, RoutedEventArgs e)
        {
            AddVar addVar = new AddVar(null) { Owner = this };
            if (addVar.ShowDialog() == true)
            {
                current.PropertyList.Add(addVar.appGvc.GoodsPropertyTag);
                ShowContent();
            }
        }

        private void btnEditVar_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = lbContent.SelectedItem as ListBoxItem;
            GoodVarClass var = item == null ? null : item.Tag as GoodVarClass;
            if (var == null)
            {
                return;
            }
            int index = lbContent.SelectedIndex;
            AddVar addVar = new AddVar(var) { Owner = this };
            if (addVar.ShowDialog() == true)
            {
                current.PropertyList[index] = addVar.appGvc.GoodsPropertyTag;
                ShowContent();
            }
        }

        private void btnDelVar_Click(object sender, RoutedEventArgs e)
        {
            if (current.GoodType == GoodsTypeEnum.PROPERTY && lbContent.SelectedIndex >= 0)
            {
                current.PropertyList.RemoveAt(lbContent.SelectedIndex);
                ShowContent();
            }
        }

        /// <summary>
        /// Called on OK, before the window closes with true.
        /// </summary>
        protected virtual void Accepted()
        {
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Field_Changed(null, null);
            Accepted();
            DialogResult = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LblTitle = LangClass.GetResourceByKey("MALL_SHANGCHENGSHEZHI");
        }
    }
}
