namespace MELSAREL.AvgMaker.EventEdit.AirBubbleEffect
{
    /// <summary>
    /// File names the bubble settings use.
    /// </summary>
    internal static class StaticString
    {
        /// <summary>
        /// The default dialogue box picture (in the project's image\gui folder); its margins are
        /// not edited.
        /// </summary>
        public const string UI_101_JPG = "UI_01_101.jpg";
    }
}
