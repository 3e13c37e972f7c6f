/*
 * Serializes a request object to JSON with Newtonsoft.Json and POSTs it through HttpHp. It then
 * parses the reply with JavaScriptSerializer into a BaseNetFwResPackDto envelope.
 */
using Common.Infrastructure.Extensions;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Threading.Tasks;

namespace Common.Infrastructure.Net
{
    /// <summary>
    /// 用于请求其他设备HTTP、API、MQTT等接口
    /// </summary>
    public static class HttpInterInvo
    {
        /// <summary>
        /// Api接口
        /// </summary>
        /// <typeparam name="TRequest">请求参数实体</typeparam>
        /// <typeparam name="TResult">返回结果：返回Json格式</typeparam>
        /// <param name="reqPara"></param>
        /// <param name="reqUrl"></param>
        /// <returns></returns>
        public static async Task<Dtos.BaseNetFwResPackDto<TResult>> RequestCommon<TRequest, TResult>(TRequest reqPara, string reqUrl)
        {
            try
            {
                string json = JsonConvert.SerializeObject(reqPara);
                string resStr = await HttpHp.RequestOneUrlAnswerString(reqUrl, "Post",
                    Encoding.UTF8.GetBytes(json), null);

                // A failed request arrives here as an empty string. Any exception during
                // serialization or parsing makes the method return null, so callers must handle a
                // null envelope.
                return resStr.DeserializeJsonFromObj<Dtos.BaseNetFwResPackDto<TResult>>();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
