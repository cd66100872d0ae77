/*
 * Holds static picture display settings, with defaults set before the class is first used.
 */
using System.Runtime.CompilerServices;

namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
	public static class Config
	{
		public static bool IsEasy;

		public static PicType PicType;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static Config()
		{
			// Defaults only, since any code can reassign these public fields.
			IsEasy = true;
			PicType = PicType.right;
		}
	}
}
