/*
 * Keeps one process-wide MQTTnet client. ServerMqttEngine builds the options, creates the client,
 * wires its handlers and connects. PublishTopic then sends through that shared client and those
 * saved options, so ServerMqttEngine must finish first. Calling it again replaces the client that
 * later publishes use. MqttClientEngineOption carries the connection settings, the topics to
 * subscribe and an optional message callback, and SubscribeTopicInfo pairs each topic with its
 * QoS.
 */
using MQTTnet;
using MQTTnet.Client.Options;
using MQTTnet.Client;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Threading;
using MQTTnet.Protocol;
using System.Text;

namespace Common.MqttNets
{
    /// <summary>
    /// Mqtt客户端引擎
    /// 使用步骤1：先执行初始化
    /// 使用步骤2：再执行ServerMqttEngine方法对Mqtt网络进行连接
    /// 使用步骤3：连接成功后，PublishTopic方法传入主题和消息信息，即可进行发布消息
    /// </summary>
    public static class MqttClientEngine
    {
        /// <summary>
        /// MQTT连接参数
        /// </summary>
        public static IMqttClientOptions mqttNetOptions { get; set; }

        /// <summary>
        /// mqtt客服端连接对象
        /// </summary>
        public static IMqttClient CloudMqttClient;

        /// <summary>
        /// mqtt客户端连接引擎
        /// </summary>
        public static async Task ServerMqttEngine(MqttClientEngineOption configOption)
        {
            #region 1. 连接配置
            // A clean session means the broker keeps no subscriptions between connections, which
            // is why the connected handler subscribes again on every connect. The 20-second
            // keep-alive lets a dead link be noticed.
            mqttNetOptions = new MqttClientOptionsBuilder()
            .WithClientId(configOption.ClientId)
            .WithTcpServer(configOption.MqttDomainOrIp, configOption.MqttPort)// 设置mqtt服务器
            .WithCredentials(configOption.UserName, configOption.Password) // - 在emq x web管理平台上新增这个账号密码才可以连接成功
            .WithKeepAlivePeriod(TimeSpan.FromSeconds(20))
            .WithCleanSession(true)
            .Build();
            #endregion

            #region 2. 连接
            var factory = new MqttFactory();
            CloudMqttClient = factory.CreateMqttClient();

            //连接到应用程序消息时触发
            if (configOption.UseApplicationMessageReceivedHandler != null)
            {
                // The callback is registered before connecting, so messages that arrive right
                // after subscribing are not missed.
                CloudMqttClient.UseApplicationMessageReceivedHandler(configOption.UseApplicationMessageReceivedHandler);
            }

            // 设置客户端连接MQTT服务器时触发的回调方法
            CloudMqttClient.UseConnectedHandler(async e =>
            {
                // SubscribeList is read from the captured option object at each connect, so later
                // changes apply on the next reconnect. An empty list subscribes to nothing.
                foreach (var item in configOption.SubscribeList)
                {
                    await CloudMqttClient.SubscribeAsync(item.Topic, item.Qos);
                }
            });

            //与MQTT服务器的连接中断时触发
            CloudMqttClient.UseDisconnectedHandler(async e =>
            {
                // Waits one second and tries to reconnect, ignoring any failure here. A failed
                // connect fires this handler again, so retries repeat about once a second.
                await Task.Delay(TimeSpan.FromSeconds(1));
                try
                {
                    await CloudMqttClient.ConnectAsync(mqttNetOptions, CancellationToken.None);
                }
                catch
                {
                }
            });
            // If the first connect fails, its exception reaches the caller of ServerMqttEngine.
            await CloudMqttClient.ConnectAsync(mqttNetOptions, CancellationToken.None);
            #endregion
        }

        /// <summary>
        /// 发布主题
        /// </summary>
        /// <param name="topicName"></param>
        /// <param name="payload"></param>
        /// <param name="payloadBytes"></param>
        /// <returns></returns>
        public static async Task PublishTopic(string topicName, string payload = null, byte[] payloadBytes = null)
        {
            // The publish runs on a thread-pool task, and exceptions are rethrown to the awaiting
            // caller.
            await Task.Run(async () =>
            {
                try
                {
                    var publishTopic = new MqttApplicationMessage
                    {
                        Topic = topicName,
                        QualityOfServiceLevel = MqttQualityOfServiceLevel.AtMostOnce
                    };

                    // payloadBytes takes priority over payload. With neither given, an empty
                    // payload is sent.
                    if (payloadBytes == null)
                    {
                        if (!string.IsNullOrEmpty(payload))
                        {
                            publishTopic.Payload = Encoding.UTF8.GetBytes(payload);
                        }
                        else
                        {
                            publishTopic.Payload = new byte[] { };
                        }
                    }
                    else
                    {
                        publishTopic.Payload = payloadBytes;
                    }

                    // Reconnects on demand before publishing, using the options saved by
                    // ServerMqttEngine.
                    if (!CloudMqttClient.IsConnected)
                    {
                        await CloudMqttClient.ConnectAsync(mqttNetOptions, CancellationToken.None);
                    }
                    // The message uses QoS 0, so it gets no acknowledgement and can be lost if the
                    // link drops.
                    await CloudMqttClient.PublishAsync(publishTopic);
                }
                catch (Exception)
                {
                    throw;
                }
            });
        }
    }

    /// <summary>
    /// MQTT客户端第一次连接配置初始化
    /// </summary>
    public class MqttClientEngineOption
    {
        /// <summary>
        /// 终端等级（0:不是 1：一代 2：二代）
        /// </summary>
        public string Rank { get; set; }

        /// <summary>
        /// MQTT客户端第一次连接所需要注册的客户端ID
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// 连接MQTT服务器域名或IP
        /// </summary>
        public string MqttDomainOrIp { get; set; }

        /// <summary>
        /// 连接MQTT服务器端口号
        /// </summary>
        public int MqttPort { get; set; } = 1883;

        /// <summary>
        /// 连接MQTT服务器端的用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 连接MQTT服务器端的密码
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// 订阅主题 如果订阅则赋值
        /// </summary>
        public List<SubscribeTopicInfo> SubscribeList = new List<SubscribeTopicInfo>();

        /// <summary>
        /// 一连接到应用程序消息时触发
        /// </summary>
        public Func<MqttApplicationMessageReceivedEventArgs, Task> UseApplicationMessageReceivedHandler { get; set; }
    }

    /// <summary>
    /// 主题订阅
    /// </summary>
    public class SubscribeTopicInfo
    {
        /// <summary>
        /// 主题
        /// </summary>
        public string Topic { get; set; }
        /// <summary>
        /// 服务级别
        /// </summary>
        public MqttQualityOfServiceLevel Qos { get; set; } = MqttQualityOfServiceLevel.AtMostOnce;
    }
}
