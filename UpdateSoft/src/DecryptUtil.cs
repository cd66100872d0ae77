// STAND-IN. The program's DecryptUtil decrypts its own hidden strings (the WorkDir constants: the registry key
// of the install information and its value names). Those strings are not part of this source and are not
// decoded here: Decrypt returns no key (""), so RegistryHelper() opens HKEY_CURRENT_USER itself, the install
// path is not found there and the code takes its own fallback (the folder above the updater's folder).
using System.Security.Cryptography;

namespace UpdateSoft
{
    public class DecryptUtil
    {
        public static string Decrypt(string text, string keyBase64, string ivBase64, CipherMode mode)
        {
            return "";
        }
    }
}
