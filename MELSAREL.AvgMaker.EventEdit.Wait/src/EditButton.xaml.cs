/*
 * A user control that wraps one inner button, MainButton, and exposes that button's Click as its
 * own event, so owners subscribe to the control while their handlers attach to the inner button.
 */
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MELSAREL.AvgMaker.EventEdit.Wait
{
    public partial class EditButton : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EditButton()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Handlers are forwarded rather than stored here, so removing one must pass the same
        /// delegate that was added.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add
            {
                this.MainButton.Click += value;
            }
            remove
            {
                this.MainButton.Click -= value;
            }
        }
    }
}
