using System;
using System.Windows.Controls;

namespace MELSAREL.AvgMaker.CommonUI
{
    /// <summary>
    /// A page tab of the advanced event menu (a radio button of a group). Without content of its
    /// own it shows the name of its page, chosen by its Tag (0 to 5).
    /// </summary>
    public class ImageEventMenuRadioButton : RadioButton
    {
        private static readonly string[] PageNames = { "对话", "逻辑", "效果", "图片", "音乐", "常用" };

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            int page;
            if (this.Content == null && this.Tag != null && int.TryParse(this.Tag.ToString(), out page) && page >= 0 && page < PageNames.Length)
            {
                this.Content = PageNames[page];
            }
        }
    }
}
