/*
 * Sends one HTTP request on a thread-pool task and returns the response body as a string. Any
 * failure, such as a timeout, a refused connection, or a non-success status that makes GetResponse
 * throw WebException, returns an empty string instead of an exception. Callers therefore see a
 * failed request and an empty body the same way.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Common.Infrastructure.Net
{
    public class HttpHp
    {
        public static async Task<string> RequestOneUrlAnswerString(string requestUrl, string requestMethod,
            byte[] requestData, string requestCookieStr)
        {
            try
            {
                return await Task.Run(() =>
                {
                    try
                    {
                        // This is set again on every call and changes the per-host connection
                        // limit for all HTTP use in the process.
                        ServicePointManager.DefaultConnectionLimit = 50;

                        var httpRequest = WebRequest.CreateHttp(requestUrl);

                        httpRequest.KeepAlive = false;
                        // Timeout is in milliseconds, so requesting the stream and waiting for the
                        // response each give up after 5 seconds.
                        httpRequest.Timeout = 5000;

                        if (httpRequest != null)
                        {
                            httpRequest.Method = requestMethod;

                            // A body is written only for POST with non-empty data, and it is
                            // always sent as JSON. The method name is compared after lowering case
                            // and trimming, so "Post" matches. Other methods send no body.
                            if (requestMethod.ToLower().Trim().Equals("post") && requestData != null && requestData.Length != 0)
                            {
                                httpRequest.ContentType = "application/json";

                                using (Stream stream = httpRequest.GetRequestStream())
                                {
                                    stream.Write(requestData, 0, requestData.Length);
                                }
                            }

                            using (var httpResponse = httpRequest.GetResponse() as HttpWebResponse)
                            {
                                if (httpResponse == null)
                                    return string.Empty;

                                var responseStream = httpResponse.GetResponseStream();
                                using (var streamReader = new StreamReader(responseStream))
                                {
                                    return streamReader.ReadToEnd();
                                }
                            }
                        }
                        else
                            return string.Empty;
                    }
                    catch
                    {
                        return string.Empty;
                    }
                });
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
