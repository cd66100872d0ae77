using System.Windows.Media;

namespace MELSAREL.AvgMaker.CommonUI.ColorDialog
{
    /// <summary>
    /// Lets the user pick a colour (the system colour dialog). After ShowDialog, isOk tells
    /// whether one was picked and returnColor is it. isFullOpen opens the dialog with its custom
    /// colour part shown.
    /// </summary>
    public class ColorSelectorWindow
    {
        public bool isOk;
        public Color returnColor = Colors.White;

        private readonly bool isFullOpen;

        public ColorSelectorWindow(bool isFullOpen)
        {
            this.isFullOpen = isFullOpen;
        }

        public void ShowDialog()
        {
            using (System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog())
            {
                dialog.FullOpen = this.isFullOpen;
                dialog.Color = System.Drawing.Color.FromArgb(this.returnColor.A, this.returnColor.R, this.returnColor.G, this.returnColor.B);
                this.isOk = dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK;
                if (this.isOk)
                {
                    this.returnColor = Color.FromArgb(dialog.Color.A, dialog.Color.R, dialog.Color.G, dialog.Color.B);
                }
            }
        }
    }
}
