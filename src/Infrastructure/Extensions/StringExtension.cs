/*
 * Adds string extensions that deserialize JSON with JavaScriptSerializer and that resolve an
 * app-relative path against the application base directory, which AppendTextToFile uses.
 */
using System;
using System.IO;
using System.Web.Script.Serialization;

namespace Common.Infrastructure.Extensions
{
    /// <summary>
    /// 字符串扩展
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// 将Json格式字符串转成对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T DeserializeJsonFromObj<T>(this string json) where T : class
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Deserialize<T>(json);
        }

        public static string MapPath(this string path)
        {
            string appBasePath = AppDomain.CurrentDomain.BaseDirectory;
            // Leading slashes are removed because Path.Combine returns a rooted second argument
            // unchanged and would drop the base directory. For example, "~/logs/a.txt" becomes
            // "logs\a.txt".
            path = path.Replace("~/", "").TrimStart('/').Replace('/', '\\');
            return Path.Combine(appBasePath, path);
        }
    }
}
