namespace MELSAREL.AvgMaker.CommonUI.Root
{
    /// <summary>
    /// What a BindItem shows: a picture (a path under Graphics or an image), a text (or, with no
    /// text and a size, a rectangle such as a text area), or a picture of Graphics\Button.
    /// </summary>
    public enum BindType
    {
        Image,
        Text,
        button
    }
}
