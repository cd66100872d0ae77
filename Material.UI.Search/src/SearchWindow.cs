using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Material.Common;
using Material.Data;

namespace Material.UI.Search
{
    /// <summary>
    /// The material library as the editor opens it (MaterialUIClass.OpenMateriaLib): where to search (the
    /// library or the store, SysCache.CurrentSelectedType), the category, the SearchPanel, and the goods found.
    /// </summary>
    public class SearchWindow : Form
    {
        private ComboBox cbxSource;
        private ComboBox cbxCategory;
        private SearchPanel searchPanel;
        private Label laCount;
        private ListBox lbxGoods;

        public SearchWindow()
        {
            cbxSource = new ComboBox();
            cbxSource.DropDownStyle = ComboBoxStyle.DropDownList;
            cbxSource.Items.AddRange(new object[] { "素材库", "商城" });
            cbxSource.SelectedIndex = SysCache.CurrentSelectedType == 2 ? 1 : 0;
            cbxSource.SelectedIndexChanged += (s, e) => SysCache.CurrentSelectedType = cbxSource.SelectedIndex + 1;
            cbxSource.SetBounds(10, 12, 80, 24);

            // The store categories of the editor's resource panel.
            cbxCategory = new ComboBox();
            cbxCategory.DropDownStyle = ComboBoxStyle.DropDownList;
            cbxCategory.DisplayMember = "ID";
            foreach (string id in new[] { "half", "background", "se", "bgm" })
                cbxCategory.Items.Add(new Category { ID = id });
            cbxCategory.SelectedIndex = 0;
            cbxCategory.SetBounds(100, 12, 100, 24);

            searchPanel = new SearchPanel();
            searchPanel.Location = new Point(210, 10);
            searchPanel.SearchMouseClickEvent += SearchPanel_SearchMouseClick;

            laCount = new Label();
            laCount.SetBounds(10, 46, 380, 20);

            lbxGoods = new ListBox();
            lbxGoods.DisplayMember = "Name";
            lbxGoods.SetBounds(10, 70, 380, 380);
            lbxGoods.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            Controls.Add(cbxSource);
            Controls.Add(cbxCategory);
            Controls.Add(searchPanel);
            Controls.Add(laCount);
            Controls.Add(lbxGoods);
            Text = "素材库";
            ClientSize = new Size(400, 460);
            StartPosition = FormStartPosition.CenterScreen;
        }

        private async void SearchPanel_SearchMouseClick(object sender, MouseEventArgs e)
        {
            Category category = (Category)cbxCategory.SelectedItem;
            int count = await searchPanel.SearchGoodsCount(category, "", searchPanel.Searchtypename);
            List<object> goods = await searchPanel.SearchGoodsList(category, "", Math.Max(count, 1), 1, searchPanel.Searchtypename);
            laCount.Text = "共 " + count + " 个";
            lbxGoods.Items.Clear();
            lbxGoods.Items.AddRange(goods.ToArray());
        }
    }
}
