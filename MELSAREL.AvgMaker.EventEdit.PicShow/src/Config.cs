/*
 * Shared static settings for picture display: whether shown pictures remain selectable and whether
 * the earlier or later picture is changed.
 */
namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    public static class Config
    {
        /// <summary>
        /// 初始默认值为true。该参数表示，是否简便方式显示前景和背景。前景和背景单独以图片出现。简便方式是当前已演出的图片，依然以可选状态出现。非简便方式则相反，只能单选。
        /// </summary>
        public static bool IsEasy = true;

        /// <summary>
        /// 初始默认值为PicType.befor。该参数表示，改变什么图片。befor之前展示的图片，after之后的图片。
        /// </summary>
        public static PicType PicType = PicType.befor;
    }
}
