/*
 * A user control holding one inner button, MainButton, whose Click event is offered as the
 * control's own.
 */
#pragma warning disable 1591

namespace MELSAREL.AvgMaker.EventEdit.CGAdd {
    
    
    /// <summary>
    /// EditButton
    /// </summary>
    public partial class EditButton : System.Windows.Controls.UserControl {
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EditButton() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Add and remove pass handlers straight to MainButton.Click, so handlers receive
        /// MainButton as sender; EditorCGAdd relies on this when it casts sender to Button.
        /// </summary>
        public event System.Windows.RoutedEventHandler Click {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add {
                this.MainButton.Click += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove {
                this.MainButton.Click -= value;
            }
        }
    }
}

#pragma warning restore 1591
