/*
 * A WPF user control that stores a message string as a dependency property, so markup can bind or
 * style it.
 */
namespace AvgMaker_Editor_WPF.UserControls {
    
    
    /// <summary>
    /// MessageTipControl
    /// </summary>
    public partial class MessageTipControl : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Registered under the wrapper's name, MessageTip, which XAML binding relies on; an unset
        /// value reads as an empty string rather than null.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MessageProperty = System.Windows.DependencyProperty.Register("MessageTip", typeof(string), typeof(MessageTipControl), new System.Windows.PropertyMetadata(string.Empty));
        
        public MessageTipControl() {
            InitializeComponent();
        }

        /// <summary>
        /// 消息
        /// </summary>
        public string MessageTip {
            // Reads and writes go only through GetValue and SetValue.
            get {
                return ((string)(this.GetValue(MessageProperty)));
            }
            set {
                this.SetValue(MessageProperty, value);
            }
        }
    }
}
