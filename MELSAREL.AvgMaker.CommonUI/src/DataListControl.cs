using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls;

namespace MELSAREL.AvgMaker.CommonUI
{
    /// <summary>
    /// A numbered list of data objects ("001 : name"). InitList fills it from any list whose items
    /// have a Name; each row is a DataListItem whose ItemTag is the data object.
    /// </summary>
    public class DataListControl : UserControl
    {
        private readonly ListBox listBox;

        public event SelectionChangedEventHandler SelectionChanged;

        public DataListControl()
        {
            this.listBox = new ListBox { DisplayMemberPath = "ItemName" };
            this.listBox.SelectionChanged += (sender, e) => this.SelectionChanged?.Invoke(this, e);
            this.Content = this.listBox;
            this.Items = new List<DataListItem>();
        }

        public List<DataListItem> Items { get; private set; }

        public int SelectedIndex
        {
            get { return this.listBox.SelectedIndex; }
            set { this.listBox.SelectedIndex = value; }
        }

        public object SelectedItem
        {
            get { return this.listBox.SelectedItem; }
        }

        /// <summary>
        /// Replaces the rows by one per object of the list, named by its position (from 1, three
        /// digits) and its Name.
        /// </summary>
        public void InitList(IList list)
        {
            List<DataListItem> items = new List<DataListItem>();
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    items.Add(new DataListItem { ItemName = string.Format("{0:D3}", i + 1) + " : " + GetName(list[i]), ItemTag = list[i] });
                }
            }
            this.Items = items;
            this.listBox.ItemsSource = items;
        }

        private static string GetName(object item)
        {
            if (item == null)
            {
                return "";
            }
            PropertyInfo property = item.GetType().GetProperty("Name");
            if (property != null)
            {
                return property.GetValue(item, null) as string ?? "";
            }
            FieldInfo field = item.GetType().GetField("Name");
            if (field != null)
            {
                return field.GetValue(item) as string ?? "";
            }
            return item.ToString();
        }
    }

    /// <summary>
    /// A row of DataListControl: the text shown and the data object behind it.
    /// </summary>
    public class DataListItem : INotifyPropertyChanged
    {
        private string itemName;

        public event PropertyChangedEventHandler PropertyChanged;

        public string ItemName
        {
            get { return this.itemName; }
            set
            {
                this.itemName = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ItemName"));
            }
        }

        public object ItemTag { get; set; }
    }
}
