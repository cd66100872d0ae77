using System.Windows.Controls;

namespace MELSAREL.AvgMaker.CommonUI
{
    /// <summary>
    /// One resource kind of the resource panel's bar (a radio button of a group).
    /// </summary>
    public class MaterialbarRadioButton : RadioButton
    {
    }
}
