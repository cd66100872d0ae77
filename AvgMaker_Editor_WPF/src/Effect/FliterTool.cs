namespace AvgMaker_Editor_WPF.Effect
{
    /// <summary>
    /// The picture filters of the editor. App imports it with "using static"; no member of it is
    /// used by the editor's code.
    /// </summary>
    public static class FliterTool
    {
    }
}
