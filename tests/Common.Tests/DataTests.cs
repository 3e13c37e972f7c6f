using System.Text;
using Xunit;

namespace Common.Tests
{
    public class DataTests
    {
        [Fact]
        public void SendBytesBuildsHeaderAddressesDataAndCrc()
        {
            var data = new Data { AddData = new byte[] { 0x05, 0x06 } };
            data.AddSendData(0x01, 0x02, 0x0031);
            Assert.Equal("c0a80a0148444c4d495241434c45aaaa0dfbfbfffc0031010205063387", BinaryHp.ToHexadecimalStr(data.SendBytes));
            try
            {
                Data.IsTempSubnetIDAndDeviceID = true;
                Assert.Equal("c0a80a0148444c4d495241434c45aaaa0dfefefffc003101020506863b", BinaryHp.ToHexadecimalStr(data.SendBytes));
            }
            finally
            {
                Data.IsTempSubnetIDAndDeviceID = false;
            }
        }

        [Fact]
        public void ConCrcGivesTheCheckValueHighByteFirst()
        {
            var bytes = new byte[11];
            Encoding.ASCII.GetBytes("123456789").CopyTo(bytes, 0);
            CRC.ConCRC(ref bytes, 0, 9);
            Assert.Equal(0x31, bytes[9]);
            Assert.Equal(0xC3, bytes[10]);
        }

        [Fact]
        public void ToHexadecimalStrJoinsOrSpacesLowerCasePairs()
        {
            var bytes = new byte[] { 0xAB, 0x01, 0x0F };
            Assert.Equal("ab010f", BinaryHp.ToHexadecimalStr(bytes));
            Assert.Equal("ab 01 0f", BinaryHp.ToHexadecimalStr(bytes, true));
        }
    }
}
