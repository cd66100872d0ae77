namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// Web interface addresses.
    /// </summary>
    public static class WebString
    {
        /// <summary>
        /// The address with its sign (see RENVALOR.Utils.GetFinalInterface).
        /// </summary>
        public static string GetFinalInterface(string url)
        {
            return RENVALOR.Utils.GetFinalInterface(url);
        }
    }
}
