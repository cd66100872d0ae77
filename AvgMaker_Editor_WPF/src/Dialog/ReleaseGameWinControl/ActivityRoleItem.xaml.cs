/*
 * A single role tile with a name label, an image loaded from a URL, a bordered picture and a close
 * button. Clicking the button raises the bubbling ItemClose routed event with the tile as its
 * source. Each property setter stores the value and updates its control at once, so a tile can be
 * filled in code without binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AvgMaker_Editor_WPF.Dialog.ReleaseGameWinControl
{
    /// <summary>
    /// ActivityRoleItem.xaml 的交互逻辑
    /// </summary>
    public partial class ActivityRoleItem : UserControl
    {
        /// <summary>
        /// Bubbling, so an ancestor element can handle a tile's close as well as a handler attached
        /// to the tile itself.
        /// </summary>
        public static readonly RoutedEvent ItemCloseEvent = EventManager.RegisterRoutedEvent("ItemCloseEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(ActivityRoleItem));

        public event RoutedEventHandler ItemClose
        {
            add { this.AddHandler(ItemCloseEvent, value); }
            remove { this.RemoveHandler(ItemCloseEvent, value); }
        }

        #region 属性

        private string m_RoleName;
        public string RoleName
        {
            get { return m_RoleName; }
            set
            {
                m_RoleName = value;
                label.Content = value;
            }
        }

        private string m_RoleImg;
        public string RoleImg
        {
            get { return m_RoleImg; }
            set
            {
                m_RoleImg = value;
                // A null value or one that is not an absolute URI makes the Uri constructor throw,
                // and the catch then shows an empty image instead of failing the setter.
                BitmapImage Img;
                try
                {
                    Img = new BitmapImage(new Uri(value));
                }
                catch
                {
                    Img = new BitmapImage();
                }
                image.Source = Img;
            }
        }

        private bool m_EnableClose;
        public bool EnableClose
        {
            get { return m_EnableClose; }
            set
            {
                m_EnableClose = value;
                // Hidden rather than Collapsed keeps the button's layout space, so closable and
                // fixed tiles keep the same size.
                btnItemClose.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        private bool m_HightLight;
        public bool HightLight
        {
            get { return m_HightLight; }
            set
            {
                m_HightLight = value;
                // The border and the name text switch colour together, so one flag drives the
                // whole selected look.
                bdPic.BorderBrush = value ? new SolidColorBrush(Color.FromRgb(252, 158, 31)) : new SolidColorBrush(Color.FromRgb(236, 236, 236));
                label.Foreground = value ? new SolidColorBrush(Color.FromRgb(252, 158, 31)) : new SolidColorBrush(Color.FromRgb(100, 100, 100));
            }
        }

        /// <summary>
        /// Only stored here; ActivityTag matches list tiles and chips by this id.
        /// </summary>
        private int m_RoleId;
        public int RoleId
        {
            get { return m_RoleId; }
            set { m_RoleId = value; }
        }
        #endregion
        public ActivityRoleItem()
        {
            InitializeComponent();
        }

        private void btnItemClose_Click(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs args = new RoutedEventArgs(ItemCloseEvent, this);
            this.RaiseEvent(args);
        }
    }
}
