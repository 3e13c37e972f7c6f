namespace Common.Dtos
{
    /// <summary>
    /// EMQ音乐云报文请求
    /// </summary>
    public class EmqClientSubmitReqPack
    {
        /// <summary>
        /// 请求版本
        /// </summary>
        public virtual string RequestVersion { get; set; }

        /// <summary>
        //  调用者名称
        /// </summary>
        public string CallUserName { get; set; }

        /// <summary>
        //  调用者密码
        /// </summary>
        public string CallPassword { get; set; }

        /// <summary>
        /// 主机的Mac标识
        /// </summary>
        public string GatewayMacMark { get; set; }

        /// <summary>
        /// 请求字节
        /// </summary>
        public byte[] Payload { get; set; }

        /// <summary>
        /// 拓展数据
        /// </summary>
        public string ExtensionData { get; set; }

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="requestVersion"></param>
        /// <param name="callUserName"></param>
        /// <param name="callPassword"></param>
        public EmqClientSubmitReqPack(string requestVersion, string callUserName, string callPassword)
        {
            // RequestVersion is virtual, so a derived pack may return its own value instead of the
            // one stored here.
            this.RequestVersion = requestVersion;
            this.CallUserName = callUserName;
            this.CallPassword = callPassword;

            // Payload starts as an empty array, not null, so its Length can be read straight away.
            // GatewayMacMark and ExtensionData stay null until they are set.
            this.Payload = new byte[] { };
        }
    }
}
