namespace Common.Dtos
{
    /// <summary>
    /// Login result: a token plus the broker settings a client needs to connect over MQTT (client
    /// ID, user name, password, sub-domain).
    /// </summary>
    public class LoginResDto
    {
        /// <summary>
        /// 令牌
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Guid
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// 连接Mqtt服务端子域，比如：998（通过子域避免影响原有的主题）
        /// </summary>
        public string ConnectMqttBrokerLoadSubDomain { get; set; }

        /// <summary>
        /// 连接MQTT客户端ID（统一的民用版所有盒子连接服务器的用户ID）
        /// </summary>
        public string ConnectMqttClientId { get; set; }

        /// <summary>
        /// 连接MQTT用户名
        /// </summary>
        public string ConnectMqttBrokerUserName { get; set; }

        /// <summary>
        /// 连接MQTT密码
        /// </summary>
        public string ConnectMqttBrokerPwd { get; set; }

        /// <summary>
        /// Mqtt的Key
        /// </summary>
        public string RenvetoOnMqttKey { get; set; }
    }
}
