// STAND-IN. In the program these are its encrypted constants (decrypted by DecryptUtil). They are hidden
// strings of the program: none is given here, every one is empty (see DecryptUtil.cs).
namespace UpdateSoft
{
    public class WorkDir
    {
        public static string AppId = "";
        public static string AppPath = "";
        public static string MagicCode = "";
        public static string KeyBase64 = "";
        public static string IVBase64 = "";
    }
}
