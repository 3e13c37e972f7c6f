// 替代MQTTnet 3.x客户端包（该包未对.NET Framework提供）：应用消息、客户端工厂和服务质量等级
using MQTTnet.Client;

namespace MQTTnet
{
    /// <summary>
    /// MQTT客户端工厂
    /// </summary>
    public class MqttFactory
    {
        public IMqttClient CreateMqttClient()
        {
            return new MqttClient();
        }
    }

    /// <summary>
    /// 应用消息
    /// </summary>
    public class MqttApplicationMessage
    {
        public string Topic { get; set; }

        public byte[] Payload { get; set; }

        public Protocol.MqttQualityOfServiceLevel QualityOfServiceLevel { get; set; }
    }

    /// <summary>
    /// 收到应用消息时的参数
    /// </summary>
    public class MqttApplicationMessageReceivedEventArgs
    {
        public MqttApplicationMessage ApplicationMessage { get; set; }
    }
}

namespace MQTTnet.Protocol
{
    /// <summary>
    /// 服务质量等级
    /// </summary>
    public enum MqttQualityOfServiceLevel
    {
        AtMostOnce = 0,
        AtLeastOnce = 1,
        ExactlyOnce = 2
    }
}
