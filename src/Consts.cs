namespace Common
{
    /// <summary>
    /// Success is the StateCode every BaseNetFwResPackDto starts with.
    /// </summary>
    public class Consts
    {
        /// <summary>
        /// 成功
        /// </summary>
        public const string Success = "Success";
    }
}
