using System.Text;
using Common.Infrastructure.Security;
using Xunit;

namespace Common.Tests
{
    public class EncryptionServiceTests
    {
        private const string Key = "1234567890abcdef";

        [Fact]
        public void AesByteRoundTrip()
        {
            var plain = Encoding.ASCII.GetBytes("hello");
            var cipher = EncryptionService.AesEncryptByte(plain, Key);
            Assert.Equal(16, cipher.Length);
            Assert.Equal(plain, EncryptionService.AesDecryptByte(cipher, Key));
        }

        [Fact]
        public void SerialNumberEncryptsToBase64AndBack()
        {
            Assert.Equal("vprmEKb9zjIKO0lbj8eTUQ==", EncryptionService.AesEncrypt("SN-0001", Key));
            Assert.Equal("SN-0001", EncryptionService.AesDecrypt("vprmEKb9zjIKO0lbj8eTUQ==", Key));
            Assert.Null(EncryptionService.AesEncrypt("", Key));
        }
    }
}
