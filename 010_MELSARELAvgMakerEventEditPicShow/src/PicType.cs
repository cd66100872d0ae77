/*
 * Names six int-backed codes: 1 through 5, then 0x17 (23).
 */
namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
	public enum PicType : int
	{
		far = 0x01,
		back = 0x02,
		left = 0x03,
		right = 0x04,
		middle = 0x05,
		/// <summary>
		/// Not the next in sequence, so casting 6 to this type matches no member.
		/// </summary>
		befor = 0x17
	}
}
