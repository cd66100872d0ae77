/*
 * Six named integer codes; none is zero, so default(PicType) is unnamed.
 */
namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    public enum PicType
    {
        far = 1,
        back = 2,
        befor = 23,
        left = 3,
        middle = 5,
        right = 4
    }
}
