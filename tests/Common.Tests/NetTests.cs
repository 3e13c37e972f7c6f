using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Common.Dtos;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Net;
using Xunit;

namespace Common.Tests
{
    public class NetTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _url = "http://127.0.0.1:" + FreePort() + "/";
        private string _method, _contentType, _body;

        public NetTests()
        {
            _listener.Prefixes.Add(_url);
            _listener.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// 应答下一个请求，并记下其方法、类型和内容
        /// </summary>
        private void AnswerNext(string answer)
        {
            Task.Run(() =>
            {
                var context = _listener.GetContext();
                _method = context.Request.HttpMethod;
                _contentType = context.Request.ContentType;
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    _body = reader.ReadToEnd();
                }
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            });
        }

        [Fact]
        public async Task RequestOneUrlAnswerStringGetsPostsAndFailsEmpty()
        {
            AnswerNext("hello");
            Assert.Equal("hello", await HttpHp.RequestOneUrlAnswerString(_url, "GET", null, null));
            Assert.Equal("GET", _method);

            AnswerNext("pong");
            Assert.Equal("pong", await HttpHp.RequestOneUrlAnswerString(_url, "POST", Encoding.UTF8.GetBytes("{\"a\":1}"), null));
            Assert.Equal("application/json", _contentType);
            Assert.Equal("{\"a\":1}", _body);

            Assert.Equal("", await HttpHp.RequestOneUrlAnswerString("http://127.0.0.1:" + FreePort() + "/", "GET", null, null));
        }

        [Fact]
        public async Task RequestCommonPostsJsonAndReadsThePackage()
        {
            AnswerNext(new BaseNetFwResPackDto<LoginResDto> { ResponseData = new LoginResDto { Token = "t", Guid = "g" } }.ToJson());
            var result = await HttpInterInvo.RequestCommon<UdpDto, LoginResDto>(new UdpDto { SourceGuid = "s" }, _url);
            Assert.Equal("POST", _method);
            Assert.Equal("s", _body.DeserializeJsonFromObj<UdpDto>().SourceGuid);
            Assert.Equal("Success", result.StateCode);
            Assert.Equal("t", result.ResponseData.Token);
            Assert.Equal("g", result.ResponseData.Guid);
        }

        [Fact]
        public async Task RequestCommonGivesNullWhenTheAnswerIsNotJson()
        {
            AnswerNext("not json");
            Assert.Null(await HttpInterInvo.RequestCommon<UdpDto, LoginResDto>(new UdpDto(), _url));
        }
    }
}
