namespace AvgMaker_Editor_WPF
{
    /// <summary>
    /// What a resource dictionary given to App.AppSkin holds: a skin, or a language table.
    /// </summary>
    public enum RECOURCE_TYPE
    {
        SKIN,
        LANG
    }
}
