namespace AvgMaker_Editor_WPF.UserControls.CommonControls
{
    /// <summary>
    /// ImageButton.xaml 的交互逻辑
    /// </summary>
    public partial class ImageButton : System.Windows.Controls.Button
    {
        public ImageButton()
        {
            InitializeComponent();
        }

        System.Windows.Media.ImageBrush normalImage = null;
        System.Windows.Media.ImageBrush statusImage = null;
        private bool isStatus = false;

        /// <summary>
        /// The getter reads the resource, not the field, so it shows the brush currently on
        /// display, which is the status brush while IsStatus is true.
        /// </summary>
        public System.Windows.Media.ImageBrush NormalImage
        {
            get
            {
                return this.Resources["normalImage"] as System.Windows.Media.ImageBrush;
            }
            set
            {
                this.normalImage = value;
                this.Resources["normalImage"] = value;
            }
        }

        public System.Windows.Media.ImageBrush StatusImage
        {
            get
            {
                return this.Resources["statusImage"] as System.Windows.Media.ImageBrush;
            }
            set
            {
                this.statusImage = value;
                this.Resources["statusImage"] = value;
            }
        }

        /// <summary>
        /// Switching swaps the brush under the "normalImage" resource key, so the template only
        /// needs to bind to that key.
        /// </summary>
        public bool IsStatus
        {
            get
            {
                return isStatus;
            }
            set
            {
                isStatus = value;
                // Set NormalImage and StatusImage before IsStatus, since the swap copies whichever
                // brush the fields hold at that moment, null if none was set.
                if (isStatus)
                    this.Resources["normalImage"] = statusImage;
                else
                    this.Resources["normalImage"] = normalImage;
            }
        }

    }
}
