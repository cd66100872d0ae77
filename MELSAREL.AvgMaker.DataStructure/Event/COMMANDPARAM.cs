namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// Codes of events that run a game function.
    /// </summary>
    public static class COMMANDPARAM
    {
        public static class CommandCode
        {
            /// <summary>Opening the game shop is a call of game screen 10010 (10012 since shop 1.0).</summary>
            public const EventID FUNC_OPENMALL = EventID.CallMenu;
        }
    }
}
