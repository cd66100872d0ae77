/*
 * Gives each picture kind a fixed integer value.
 */
namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
	public enum PicType
	{
		far = 1,
		/// <summary>
		/// Implicit values: back 2, left 3, right 4.
		/// </summary>
		back,
		left,
		right,
		middle = 5,
		befor = 23
	}
}
