namespace AvgMaker_Editor_WPF.UserControls.CommonControls
{
    /// <summary>
    /// FloatImageButton.xaml 的交互逻辑
    /// </summary>
    public partial class FloatImageButton : System.Windows.Controls.Button
    {
        public FloatImageButton()
        {
            InitializeComponent();
        }

        System.Windows.Media.ImageSource leftImage = null;

        /// <summary>
        /// The getter reads the "LeftImage" resource, so a value placed there by XAML is also
        /// returned.
        /// </summary>
        public System.Windows.Media.ImageSource LeftImage
        {
            get
            {
                return this.Resources["LeftImage"] as System.Windows.Media.ImageSource;
            }
            set
            {
                this.leftImage = value;
                this.Resources["LeftImage"] = value;
            }
        }
    }
}
