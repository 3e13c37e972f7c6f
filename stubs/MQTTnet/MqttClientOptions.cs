// 替代MQTTnet 3.x客户端包（该包未对.NET Framework提供）：连接参数及其构建器
using System;

namespace MQTTnet.Client.Options
{
    /// <summary>
    /// MQTT连接参数
    /// </summary>
    public interface IMqttClientOptions
    {
        string ClientId { get; }
        string Server { get; }
        int Port { get; }
        string UserName { get; }
        string Password { get; }
        TimeSpan KeepAlivePeriod { get; }
        bool CleanSession { get; }
    }

    public class MqttClientOptions : IMqttClientOptions
    {
        public string ClientId { get; set; }
        public string Server { get; set; }
        public int Port { get; set; } = 1883;
        public string UserName { get; set; }
        public string Password { get; set; }
        public TimeSpan KeepAlivePeriod { get; set; } = TimeSpan.FromSeconds(15);
        public bool CleanSession { get; set; } = true;
    }

    /// <summary>
    /// MQTT连接参数构建器
    /// </summary>
    public class MqttClientOptionsBuilder
    {
        private readonly MqttClientOptions _options = new MqttClientOptions();

        public MqttClientOptionsBuilder WithClientId(string clientId)
        {
            _options.ClientId = clientId;
            return this;
        }

        public MqttClientOptionsBuilder WithTcpServer(string server, int port)
        {
            _options.Server = server;
            _options.Port = port;
            return this;
        }

        public MqttClientOptionsBuilder WithCredentials(string userName, string password)
        {
            _options.UserName = userName;
            _options.Password = password;
            return this;
        }

        public MqttClientOptionsBuilder WithKeepAlivePeriod(TimeSpan keepAlivePeriod)
        {
            _options.KeepAlivePeriod = keepAlivePeriod;
            return this;
        }

        public MqttClientOptionsBuilder WithCleanSession(bool cleanSession)
        {
            _options.CleanSession = cleanSession;
            return this;
        }

        public IMqttClientOptions Build()
        {
            return _options;
        }
    }
}
