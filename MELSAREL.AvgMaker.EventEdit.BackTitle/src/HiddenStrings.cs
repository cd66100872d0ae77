// STAND-IN, not the real table. The plug-in looks up some of its own strings by number in a table
// that hides them (kgbOBx7BanbFa22Hp9.ol99ukmDA). That table is not in the source and is not
// rebuilt: every lookup gives an empty string (see README, "Stand-ins").
namespace btFy13pd5uf4WC4h18
{
    internal static class kgbOBx7BanbFa22Hp9
    {
        internal static string ol99ukmDA(int index)
        {
            return string.Empty;
        }
    }
}
