using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;

namespace AvgMaker_Editor_WPF.UserControls
{
    /// <summary>
    /// The event menu of the easy mode: the buttons of the easy-mode editors of the plug-ins, on
    /// the page their Info attribute names (dialogue, logic, effects, pictures, music). An editor
    /// of both modes shows here its easy button (DisplayEasyExtraControl); its other button stays
    /// in the advanced menu.
    /// </summary>
    public partial class EventEasyMenu : UserControl
    {
        public EventEasyMenu()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                InitEditors();
            }
        }

        /// <summary>
        /// Puts the buttons of the easy-mode editors on their pages.
        /// </summary>
        public void InitEditors()
        {
            WrapPanel[] pages = { pageMessage, pageLogic, pageEffect, pagePicture, pageMusic };
            foreach (WrapPanel page in pages)
            {
                page.Children.Clear();
            }
            if (EventEditorLoader.Instance == null)
            {
                return;
            }
            foreach (EditorBase editor in EventEditorLoader.Instance.EasyEditors)
            {
                UserControl button = EventEditorLoader.Instance.HardEditors.Contains(editor) ? editor.DisplayEasyExtraControl : editor.DisplayControl;
                if (button == null)
                {
                    continue;
                }
                // A button still held by an earlier page is taken from it first.
                Panel parent = button.Parent as Panel;
                if (parent != null)
                {
                    parent.Children.Remove(button);
                }
                InfoAttribute info = (InfoAttribute)Attribute.GetCustomAttribute(editor.GetType(), typeof(InfoAttribute));
                int page = info == null ? 0 : Math.Max(0, Math.Min(info.Page, pages.Length - 1));
                button.Margin = new Thickness(6, 3, 6, 3);
                pages[page].Children.Add(button);
            }
        }

        /// <summary>
        /// Makes the buttons usable or not.
        /// </summary>
        public void SetEnabled(bool isEnabled)
        {
            foreach (WrapPanel page in new[] { pageMessage, pageLogic, pageEffect, pagePicture, pageMusic })
            {
                foreach (UIElement button in page.Children)
                {
                    button.IsEnabled = isEnabled;
                }
            }
        }

        /// <summary>
        /// Shows the page of this menu type (1 dialogue to 5 music); other values change nothing.
        /// </summary>
        internal void ChangeMenuItem(int tempType)
        {
            if (tempType >= 1 && tempType <= tabPages.Items.Count)
            {
                tabPages.SelectedIndex = tempType - 1;
            }
        }
    }
}
