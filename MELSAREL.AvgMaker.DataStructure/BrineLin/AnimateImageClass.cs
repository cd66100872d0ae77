namespace BrineLin
{
    /// <summary>
    /// 动图（SaveProBar只声明了该类型的字段，未使用成员）
    /// </summary>
    public class AnimateImageClass
    {
    }
}
