namespace MELSAREL.AvgMaker.CommonUI
{
    /// <summary>
    /// ImageToolButtonStatus.xaml 的交互逻辑
    /// </summary>
    public partial class ImageToolButtonStatus : System.Windows.Controls.Button
    {
        public ImageToolButtonStatus()
        {
            InitializeComponent();
        }

        System.Windows.Media.ImageBrush normalImage = null;
        System.Windows.Media.ImageBrush statusImage = null;
        private bool isStatus = false;

        /// <summary>
        /// The getter returns the displayed brush from resources, which is the status brush while
        /// IsStatus is true.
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
        /// Toggling replaces the "normalImage" resource with the stored status or normal brush, so
        /// bindings to that key follow the state.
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
                // The brush fields are read at the time of the switch, so setting a brush after
                // IsStatus leaves the display unchanged until the next toggle.
                if (isStatus)
                    this.Resources["normalImage"] = statusImage;
                else
                    this.Resources["normalImage"] = normalImage;
            }
        }
    }
}
