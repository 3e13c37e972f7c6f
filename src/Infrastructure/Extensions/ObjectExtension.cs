/*
 * Serializes any object to a JSON string with JavaScriptSerializer, creating a new serializer on
 * each call. DeserializeJsonFromObj in StringExtension does the reverse step.
 */
using System.Web.Script.Serialization;

namespace Common.Infrastructure.Extensions
{
    /// <summary>
    /// 对象扩展
    /// </summary>
    public static class ObjectExtension
    {
        /// <summary>
        /// 将对象转成Json
        /// </summary>
        /// <param name="obj">对象变量</param>
        /// <returns></returns>
        public static string ToJson(this object obj)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Serialize(obj);
        }
    }
}
