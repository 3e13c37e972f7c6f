using System;
using System.IO;
using Common.BCL.IO;
using Common.Dtos;
using Common.Infrastructure.Extensions;
using Xunit;

namespace Common.Tests
{
    public class ExtensionTests
    {
        [Fact]
        public void DtosGoToJsonAndBack()
        {
            var login = new LoginResDto
            {
                Token = "t", Guid = "g", ConnectMqttBrokerLoadSubDomain = "998", ConnectMqttClientId = "c",
                ConnectMqttBrokerUserName = "u", ConnectMqttBrokerPwd = "p", RenvetoOnMqttKey = "k"
            };
            var back = login.ToJson().DeserializeJsonFromObj<LoginResDto>();
            Assert.Equal(login.ToJson(), back.ToJson());
            Assert.Equal("k", back.RenvetoOnMqttKey);

            var pack = new BaseNetFwResPackDto<UdpDto>
            {
                ErrorInfo = "e",
                ResponseData = new UdpDto { SourceGuid = "s", TargetGuid = "t", RequestGuid = "r" }
            };
            Assert.Equal("Success", pack.StateCode);
            var packBack = pack.ToJson().DeserializeJsonFromObj<BaseNetFwResPackDto<UdpDto>>();
            Assert.Equal("Success", packBack.StateCode);
            Assert.Equal("e", packBack.ErrorInfo);
            Assert.Equal("s", packBack.ResponseData.SourceGuid);
            Assert.Equal("t", packBack.ResponseData.TargetGuid);
            Assert.Equal("r", packBack.ResponseData.RequestGuid);
        }

        [Fact]
        public void AppendTextToFileAppendsUnderTheProgramFolder()
        {
            var name = "~/append-" + Guid.NewGuid().ToString("N") + ".txt";
            var path = name.MapPath();
            Assert.StartsWith(AppDomain.CurrentDomain.BaseDirectory, path);
            try
            {
                FileDirectoryDriverPathHp.AppendTextToFile(name, "first");
                FileDirectoryDriverPathHp.AppendTextToFile(name, "second", isAddRn: false);
                Assert.Equal("first\r\nsecond", File.ReadAllText(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
