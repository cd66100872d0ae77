namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// The result of a sensitive-word check. PublishGameClass only declares a field of it
    /// (_badword) and reads nothing from it.
    /// </summary>
    public class BadWordsCheck
    {
    }
}
