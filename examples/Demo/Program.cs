using System;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Common.MqttNets;

namespace Demo
{
    /// <summary>
    /// 示例：连接MQTT服务器并订阅主题，发布一个设备命令数据包，打印收到的主题和数据
    /// 用法：Demo.exe 主机 端口
    /// </summary>
    internal class Program
    {
        private static async Task<int> Main(string[] args)
        {
            var received = new ManualResetEventSlim();
            var option = new MqttClientEngineOption
            {
                ClientId = "demo-" + Guid.NewGuid().ToString("N"),
                MqttDomainOrIp = args[0],
                MqttPort = int.Parse(args[1]),
                UseApplicationMessageReceivedHandler = e =>
                {
                    Console.WriteLine(e.ApplicationMessage.Topic + ": " + BinaryHp.ToHexadecimalStr(e.ApplicationMessage.Payload, true));
                    received.Set();
                    return Task.CompletedTask;
                }
            };
            option.SubscribeList.Add(new SubscribeTopicInfo { Topic = "demo/packet" });
            await MqttClientEngine.ServerMqttEngine(option);

            var data = new Data { AddData = new byte[] { 0x05, 0x06 } };
            data.AddSendData(0x01, 0x02, 0x0031);
            await MqttClientEngine.PublishTopic("demo/packet", payloadBytes: data.SendBytes);
            return received.Wait(TimeSpan.FromSeconds(5)) ? 0 : 1;
        }
    }
}
