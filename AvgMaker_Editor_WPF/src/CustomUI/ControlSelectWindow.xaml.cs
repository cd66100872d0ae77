/*
 * A WPF dialog lets the user pick which kind of custom UI element to add, then hands the choice to
 * a matching modal sub-dialog and returns that sub-dialog's CustomUIItem through SourceData. Each
 * picker button follows the same path: open the sub-dialog owned by this window, and on
 * confirmation copy its result and close this window with a true result. The same code also
 * defines two property-change-notifying string models for editing and binding custom UI entries;
 * their setters raise PropertyChanged only when the stored value actually changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using AvgMaker_Editor_WPF.UserControls.CommonControls;
using ICSharpCode.SharpZipLib.BZip2;
using NAudio.Wave;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;

namespace AvgMaker_Editor_WPF.CustomUI
{
    /// <summary>
    /// ControlSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ControlSelectWindow : BaseWindow
    {
        /// <summary>
        /// Stays null unless a sub-dialog was confirmed, so callers should read it only after
        /// ShowDialog returns true.
        /// </summary>
        public CustomUIItem SourceData;
        public ControlSelectWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The other picker handlers repeat this pattern with a different sub-dialog type; only the
        /// window class changes.
        /// </summary>
        private void ButtonBtn_Click(object sender, RoutedEventArgs e)
        {
            AddButtonWindow addButtonWindow = new AddButtonWindow();
            addButtonWindow.ShowInTaskbar = false;
            // Setting Owner keeps the sub-dialog in front of this window and centred relative to
            // it, and together with ShowInTaskbar false it shows no separate taskbar entry.
            addButtonWindow.Owner = this;
            // ShowDialog returns a nullable bool, so the comparison with true treats both false
            // and null (closed without a result) as a cancel.
            if(addButtonWindow.ShowDialog()==true)
            {
                SourceData = addButtonWindow.SourceData;
                // Assigning DialogResult closes this window and becomes its own ShowDialog result;
                // this works only while the window is shown modally.
                DialogResult = true;
            }
        }

        private void StringBtn_Click(object sender, RoutedEventArgs e)
        {
            AddStringWindow addButtonWindow = new AddStringWindow();
            addButtonWindow.ShowInTaskbar = false;
            addButtonWindow.Owner = this;
            if(addButtonWindow.ShowDialog()==true)
            {
                SourceData = addButtonWindow.SourceData;
                DialogResult = true;
            }
        }

        private void PictureBtn_Click(object sender, RoutedEventArgs e)
        {
            AddPictureWindow addButtonWindow = new AddPictureWindow();
            addButtonWindow.ShowInTaskbar = false;
            addButtonWindow.Owner = this;
            if(addButtonWindow.ShowDialog()==true)
            {
                SourceData = addButtonWindow.SourceData;
                DialogResult = true;
            }
        }

        private void VarBtn_Click(object sender, RoutedEventArgs e)
        {
            AddVarWindow wd = new AddVarWindow();
            wd.ShowInTaskbar = false;
            wd.Owner = this;
            if (wd.ShowDialog() == true)
            {
                SourceData = wd.SourceData;
                DialogResult = true;
            }
        }

        private void VarBarBtn_Click(object sender, RoutedEventArgs e)
        {
            AddVarBarWindow wd = new AddVarBarWindow();
            wd.ShowInTaskbar = false;
            wd.Owner = this;
            if (wd.ShowDialog() == true)
            {
                SourceData = wd.SourceData;
                DialogResult = true;
            }
        }

        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes the chooser with a false result, so the caller sees a cancel and SourceData
            // keeps whatever it held before.
            DialogResult = false;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The title text comes from the localized resource table, looked up when the window
            // loads.
            this.LblTitle = LangClass.GetResourceByKey("CUSTOMUITITLE_CHOOSE");
        }
    }


    /// <summary>
    /// Holds position, order, name and description as raw strings, and every field starts as an
    /// empty string rather than null.
    /// </summary>
    [Serializable]
    public class CustomEditData : INotifyPropertyChanged
    {
        private string _X = string.Empty;
        private string _Y = string.Empty;
        private string _Order = string.Empty;
        private string _Name = string.Empty;
        private string _Description = string.Empty;
        public CustomEditData()
        { }
        public CustomEditData(string x, string y, string order, string name, string description)
        {
            this._X = x;
            this._Y = y;
            this._Order = order;
            this._Name = name;
            this._Description = description;
        }
        public string X
        {
            get { return _X; }
            set
            {
                // The equality check means assigning the same value raises no PropertyChanged,
                // which spares bound controls a redundant refresh.
                if (_X != value)
                {
                    _X = value;
                    ProChanged("X");
                }
            }
        }
        public string Y
        {
            get { return _Y; }
            set
            {
                if (_Y != value)
                {
                    _Y = value;
                    ProChanged("Y");
                }
            }
        }
        public string Order
        {
            get { return _Order; }
            set
            {
                if (_Order != value)
                {
                    _Order = value;
                    ProChanged("Order");
                }
            }
        }
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    ProChanged("Name");
                }
            }
        }
        public string Description
        {
            get { return _Description; }
            set
            {
                if (_Description != value)
                {
                    _Description = value;
                    ProChanged("Description");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers the event is null and nothing is raised, so the model also works
        /// outside data binding.
        /// </summary>
        void ProChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }

    [Serializable]
    public class CustomUIBindingData : INotifyPropertyChanged
    {
        private string _Order = string.Empty;
        private string _Name = string.Empty;
        public CustomUIBindingData()
        { }
        /// <summary>
        /// The constructor stores order exactly as given, without the colon that the Order setter
        /// appends.
        /// </summary>
        public CustomUIBindingData(string order, string name)
        {
            this._Order = order;
            this._Name = name;
        }
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    ProChanged("Name");
                }
            }
        }
        public string Order
        {
            get { return _Order; }
            set
            {
                // The setter always stores the value with a full-width colon appended: assigning
                // "1" stores "1：", and assigning "1" again compares "1：" with "1：" and raises
                // nothing. Writing back a value read from the getter gives "1：：".
                if (_Order != value + "：")
                {
                    _Order = value + "：";
                    ProChanged("Order");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        void ProChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
