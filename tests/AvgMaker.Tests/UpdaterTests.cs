using System.Security.Cryptography;
using System.Text;
using UpdateSoft;
using Xunit;

namespace AvgMaker.Tests
{
    public class UpdaterTests
    {
        [Fact]
        public void VersionQueryIsSignedOverItsSortedParameters()
        {
            string sign = GlobalCache.GetSign("http://127.0.0.1/api?toolVersion=1.0&hswInfo=ab", "key");
            byte[] md5 = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("hswInfo=ab&toolVersion=1.0key"));
            Assert.Equal(string.Concat(System.Array.ConvertAll(md5, b => b.ToString("x2"))), sign.ToLowerInvariant());
        }
    }
}
