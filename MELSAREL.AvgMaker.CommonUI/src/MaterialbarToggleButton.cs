using System.Windows.Controls.Primitives;

namespace MELSAREL.AvgMaker.CommonUI
{
    /// <summary>
    /// The on/off button of the resource panel's bar.
    /// </summary>
    public class MaterialbarToggleButton : ToggleButton
    {
    }
}
