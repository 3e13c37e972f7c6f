using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.MqttNets;
using MQTTnet;
using Xunit;

namespace Common.Tests
{
    public class MqttClientEngineTests : IDisposable
    {
        private readonly int _port = NetTests.FreePort();
        private readonly BlockingCollection<MqttApplicationMessage> _received = new BlockingCollection<MqttApplicationMessage>();
        private Process _broker;

        public MqttClientEngineTests()
        {
            StartBroker();
        }

        public void Dispose()
        {
            StopBroker();
        }

        /// <summary>
        /// 在本机回环地址上启动mosquitto，并等到端口可连接
        /// </summary>
        private void StartBroker()
        {
            _broker = Process.Start(new ProcessStartInfo("/usr/sbin/mosquitto", "-p " + _port)
            {
                UseShellExecute = false,
                RedirectStandardError = true
            });
            _broker.BeginErrorReadLine();
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", _port).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("mosquitto did not start");
        }

        private void StopBroker()
        {
            _broker.Kill();
            _broker.WaitForExit();
        }

        private Task ConnectEngine(params string[] topics)
        {
            var option = new MqttClientEngineOption
            {
                ClientId = "engine-" + Guid.NewGuid().ToString("N"),
                UserName = "user",
                Password = "pwd",
                MqttDomainOrIp = "127.0.0.1",
                MqttPort = _port,
                UseApplicationMessageReceivedHandler = e =>
                {
                    _received.Add(e.ApplicationMessage);
                    return Task.CompletedTask;
                }
            };
            foreach (var topic in topics)
            {
                option.SubscribeList.Add(new SubscribeTopicInfo { Topic = topic });
            }
            return MqttClientEngine.ServerMqttEngine(option);
        }

        private MqttApplicationMessage Receive()
        {
            MqttApplicationMessage message;
            Assert.True(_received.TryTake(out message, TimeSpan.FromSeconds(10)), "no message received");
            return message;
        }

        [Fact]
        public async Task PublishedTextBytesAndEmptyPayloadReachTheSubscriber()
        {
            await ConnectEngine("test/text", "test/bytes");

            await MqttClientEngine.PublishTopic("test/text", "hello");
            var text = Receive();
            Assert.Equal("test/text", text.Topic);
            Assert.Equal("hello", Encoding.UTF8.GetString(text.Payload));

            await MqttClientEngine.PublishTopic("test/bytes", payloadBytes: new byte[] { 0x00, 0xFF, 0x10 });
            var bytes = Receive();
            Assert.Equal("test/bytes", bytes.Topic);
            Assert.Equal(new byte[] { 0x00, 0xFF, 0x10 }, bytes.Payload);

            await MqttClientEngine.PublishTopic("test/text");
            Assert.Empty(Receive().Payload);
        }

        [Fact]
        public async Task EngineReconnectsAndSubscribesAgainAfterTheBrokerRestarts()
        {
            await ConnectEngine("test/again");
            StopBroker();
            await Task.Delay(TimeSpan.FromSeconds(3));
            Assert.False(MqttClientEngine.CloudMqttClient.IsConnected);
            // 服务器不可连接时，发布失败须告知调用方
            await Assert.ThrowsAnyAsync<Exception>(() => MqttClientEngine.PublishTopic("test/again", "lost"));
            StartBroker();

            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (!MqttClientEngine.CloudMqttClient.IsConnected && DateTime.UtcNow < deadline)
            {
                await Task.Delay(100);
            }
            Assert.True(MqttClientEngine.CloudMqttClient.IsConnected);

            // 订阅在连接成功后的处理器中重新发送，重发直到收到
            MqttApplicationMessage message = null;
            for (var i = 0; i < 10 && message == null; i++)
            {
                await MqttClientEngine.PublishTopic("test/again", "back");
                _received.TryTake(out message, TimeSpan.FromSeconds(1));
            }
            Assert.NotNull(message);
            Assert.Equal("back", Encoding.UTF8.GetString(message.Payload));
        }
    }
}
