namespace Common
{
    /// <summary>
    /// Names the sender, the target and the request by GUID strings; no format is checked.
    /// </summary>
    public class UdpDto
    {
        /// <summary>
        /// 请求方Guid
        /// </summary>
        public string SourceGuid { get; set; }
        /// <summary>
        /// 目标方Guid
        /// </summary>
        public string TargetGuid { get; set; }
        /// <summary>
        /// 请求Guid
        /// </summary>
        public string RequestGuid { get; set; }
    }
}
