namespace Common.Dtos
{
    /// <summary>
    /// 公共响应结果包类
    /// </summary>
    public class BaseNetFwResPackDto<RespondeDataType>
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public string StateCode { get; set; }
        /// <summary>
        /// 信息（错误时，可打印一句话解释状态码）
        /// </summary>
        public string ErrorInfo { get; set; }

        /// <summary>
        /// 响应数据
        /// </summary>
        public RespondeDataType ResponseData { get; set; }

        /// <summary>
        /// Every instance starts out as a success, so a failure must be recorded by overwriting
        /// StateCode.
        /// </summary>
        public BaseNetFwResPackDto()
        {
            this.StateCode = Consts.Success;
        }
    }
}
