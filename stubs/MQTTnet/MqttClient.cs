// 替代MQTTnet 3.x客户端包（该包未对.NET Framework提供）：基于TCP的MQTT 3.1.1客户端
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Client.Options;
using MQTTnet.Protocol;

namespace MQTTnet.Client
{
    /// <summary>
    /// MQTT客户端
    /// </summary>
    public interface IMqttClient
    {
        bool IsConnected { get; }

        Task ConnectAsync(IMqttClientOptions options, CancellationToken cancellationToken);

        Task SubscribeAsync(string topic, MqttQualityOfServiceLevel qos);

        Task PublishAsync(MqttApplicationMessage applicationMessage);

        IMqttClient UseApplicationMessageReceivedHandler(Func<MqttApplicationMessageReceivedEventArgs, Task> handler);

        IMqttClient UseConnectedHandler(Func<MqttClientConnectedEventArgs, Task> handler);

        IMqttClient UseDisconnectedHandler(Func<MqttClientDisconnectedEventArgs, Task> handler);
    }

    /// <summary>
    /// 连接成功时的参数
    /// </summary>
    public class MqttClientConnectedEventArgs
    {
    }

    /// <summary>
    /// 连接中断或连接失败时的参数
    /// </summary>
    public class MqttClientDisconnectedEventArgs
    {
    }

    public class MqttClient : IMqttClient
    {
        private readonly SemaphoreSlim _connectLock = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);
        private readonly ConcurrentDictionary<int, TaskCompletionSource<bool>> _subAcks = new ConcurrentDictionary<int, TaskCompletionSource<bool>>();
        private Func<MqttApplicationMessageReceivedEventArgs, Task> _receivedHandler;
        private Func<MqttClientConnectedEventArgs, Task> _connectedHandler;
        private Func<MqttClientDisconnectedEventArgs, Task> _disconnectedHandler;
        private TcpClient _tcpClient;
        private int _packetId;

        public bool IsConnected { get; private set; }

        public IMqttClient UseApplicationMessageReceivedHandler(Func<MqttApplicationMessageReceivedEventArgs, Task> handler)
        {
            _receivedHandler = handler;
            return this;
        }

        public IMqttClient UseConnectedHandler(Func<MqttClientConnectedEventArgs, Task> handler)
        {
            _connectedHandler = handler;
            return this;
        }

        public IMqttClient UseDisconnectedHandler(Func<MqttClientDisconnectedEventArgs, Task> handler)
        {
            _disconnectedHandler = handler;
            return this;
        }

        /// <summary>
        /// 连接：发送CONNECT并等待CONNACK，被拒绝时抛出异常；已连接时直接返回
        /// </summary>
        public async Task ConnectAsync(IMqttClientOptions options, CancellationToken cancellationToken)
        {
            await _connectLock.WaitAsync(cancellationToken);
            try
            {
                if (IsConnected)
                {
                    return;
                }
                var tcpClient = new TcpClient();
                _tcpClient = tcpClient;
                try
                {
                    await tcpClient.ConnectAsync(options.Server, options.Port);
                    var stream = tcpClient.GetStream();
                    await WriteAsync(stream, 0x10, ConnectBody(options));
                    var connAck = await ReadPacketAsync(stream);
                    if (connAck[0] != 0x20 || connAck[2] != 0)
                    {
                        throw new IOException("MQTT连接被拒绝，返回码：" + connAck[2]);
                    }
                    IsConnected = true;
                    _ = ReceiveAsync(tcpClient, stream);
                    _ = KeepAliveAsync(tcpClient, stream, options.KeepAlivePeriod);
                }
                catch
                {
                    ConnectionLost(tcpClient);
                    throw;
                }
            }
            finally
            {
                _connectLock.Release();
            }
            if (_connectedHandler != null)
            {
                await _connectedHandler(new MqttClientConnectedEventArgs());
            }
        }

        /// <summary>
        /// 订阅：发送SUBSCRIBE并等待SUBACK
        /// </summary>
        public async Task SubscribeAsync(string topic, MqttQualityOfServiceLevel qos)
        {
            var packetId = NextPacketId();
            var subAck = new TaskCompletionSource<bool>();
            _subAcks[packetId] = subAck;
            var body = new MemoryStream();
            WriteUInt16(body, packetId);
            WriteString(body, topic);
            body.WriteByte((byte)qos);
            await WriteAsync(CurrentStream(), 0x82, body.ToArray());
            await subAck.Task;
        }

        /// <summary>
        /// 发布：发送PUBLISH
        /// </summary>
        public Task PublishAsync(MqttApplicationMessage applicationMessage)
        {
            var qos = (int)applicationMessage.QualityOfServiceLevel;
            var body = new MemoryStream();
            WriteString(body, applicationMessage.Topic);
            if (qos > 0)
            {
                WriteUInt16(body, NextPacketId());
            }
            var payload = applicationMessage.Payload ?? new byte[] { };
            body.Write(payload, 0, payload.Length);
            return WriteAsync(CurrentStream(), (byte)(0x30 | qos << 1), body.ToArray());
        }

        private static byte[] ConnectBody(IMqttClientOptions options)
        {
            var body = new MemoryStream();
            WriteString(body, "MQTT");
            body.WriteByte(4); // 协议级别：3.1.1
            body.WriteByte((byte)((options.CleanSession ? 0x02 : 0) | (options.UserName != null ? 0x80 : 0) | (options.Password != null ? 0x40 : 0)));
            WriteUInt16(body, (int)options.KeepAlivePeriod.TotalSeconds);
            WriteString(body, options.ClientId ?? "");
            if (options.UserName != null)
            {
                WriteString(body, options.UserName);
            }
            if (options.Password != null)
            {
                WriteString(body, options.Password);
            }
            return body.ToArray();
        }

        /// <summary>
        /// 接收循环：PUBLISH交给接收处理器，SUBACK完成订阅，连接断开时结束
        /// </summary>
        private async Task ReceiveAsync(TcpClient tcpClient, Stream stream)
        {
            try
            {
                while (true)
                {
                    var packet = await ReadPacketAsync(stream);
                    switch (packet[0] >> 4)
                    {
                        case 3:
                            await OnPublishAsync(stream, packet);
                            break;
                        case 5: // PUBREC -> PUBREL
                            await WriteAsync(stream, 0x62, new[] { packet[1], packet[2] });
                            break;
                        case 6: // PUBREL -> PUBCOMP
                            await WriteAsync(stream, 0x70, new[] { packet[1], packet[2] });
                            break;
                        case 9:
                            TaskCompletionSource<bool> subAck;
                            if (_subAcks.TryRemove(packet[1] << 8 | packet[2], out subAck))
                            {
                                subAck.TrySetResult(true);
                            }
                            break;
                    }
                }
            }
            catch
            {
                ConnectionLost(tcpClient);
            }
        }

        private async Task OnPublishAsync(Stream stream, byte[] packet)
        {
            var qos = (packet[0] >> 1) & 0x03;
            var topicLength = packet[1] << 8 | packet[2];
            var offset = 3 + topicLength;
            if (qos > 0)
            {
                // QoS 1回复PUBACK，QoS 2回复PUBREC
                await WriteAsync(stream, qos == 1 ? (byte)0x40 : (byte)0x50, new[] { packet[offset], packet[offset + 1] });
                offset += 2;
            }
            var payload = new byte[packet.Length - offset];
            Array.Copy(packet, offset, payload, 0, payload.Length);
            if (_receivedHandler != null)
            {
                try
                {
                    await _receivedHandler(new MqttApplicationMessageReceivedEventArgs
                    {
                        ApplicationMessage = new MqttApplicationMessage
                        {
                            Topic = Encoding.UTF8.GetString(packet, 3, topicLength),
                            Payload = payload,
                            QualityOfServiceLevel = (MqttQualityOfServiceLevel)qos
                        }
                    });
                }
                catch
                {
                }
            }
        }

        private async Task KeepAliveAsync(TcpClient tcpClient, Stream stream, TimeSpan keepAlivePeriod)
        {
            while (_tcpClient == tcpClient)
            {
                await Task.Delay(keepAlivePeriod);
                try
                {
                    await WriteAsync(stream, 0xC0, new byte[] { }); // PINGREQ；连接已断开时写入失败，ConnectionLost不重复处理
                }
                catch
                {
                    ConnectionLost(tcpClient);
                }
            }
        }

        /// <summary>
        /// 连接中断（或连接失败）：关闭连接，并执行断开处理器
        /// </summary>
        private void ConnectionLost(TcpClient tcpClient)
        {
            if (Interlocked.CompareExchange(ref _tcpClient, null, tcpClient) != tcpClient)
            {
                return;
            }
            IsConnected = false;
            tcpClient.Close();
            foreach (var packetId in _subAcks.Keys)
            {
                TaskCompletionSource<bool> subAck;
                if (_subAcks.TryRemove(packetId, out subAck))
                {
                    subAck.TrySetException(new IOException("MQTT连接已断开"));
                }
            }
            if (_disconnectedHandler != null)
            {
                Task.Run(() => _disconnectedHandler(new MqttClientDisconnectedEventArgs()));
            }
        }

        private Stream CurrentStream()
        {
            var tcpClient = _tcpClient;
            if (!IsConnected || tcpClient == null)
            {
                throw new InvalidOperationException("MQTT客户端未连接");
            }
            return tcpClient.GetStream();
        }

        private int NextPacketId()
        {
            return (int)((uint)Interlocked.Increment(ref _packetId) % 65535) + 1;
        }

        private static void WriteString(Stream stream, string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value);
            WriteUInt16(stream, bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// 写入两字节整数（高字节在前）
        /// </summary>
        private static void WriteUInt16(Stream stream, int value)
        {
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }

        /// <summary>
        /// 写入一个报文（固定报头、剩余长度、报文体），写入串行执行
        /// </summary>
        private async Task WriteAsync(Stream stream, byte header, byte[] body)
        {
            var packet = new MemoryStream();
            packet.WriteByte(header);
            var length = body.Length;
            do
            {
                var digit = (byte)(length % 128);
                length /= 128;
                packet.WriteByte(length > 0 ? (byte)(digit | 0x80) : digit);
            } while (length > 0);
            packet.Write(body, 0, body.Length);
            await _writeLock.WaitAsync();
            try
            {
                await stream.WriteAsync(packet.ToArray(), 0, (int)packet.Length);
            }
            finally
            {
                _writeLock.Release();
            }
        }

        /// <summary>
        /// 读取一个报文：返回的数组首字节为固定报头，其后为报文体
        /// </summary>
        private static async Task<byte[]> ReadPacketAsync(Stream stream)
        {
            var header = new byte[1];
            await ReadExactAsync(stream, header, 0, 1);
            int length = 0, multiplier = 1;
            var digit = new byte[1];
            do
            {
                await ReadExactAsync(stream, digit, 0, 1);
                length += (digit[0] & 0x7F) * multiplier;
                multiplier *= 128;
            } while ((digit[0] & 0x80) != 0);
            var packet = new byte[length + 1];
            packet[0] = header[0];
            await ReadExactAsync(stream, packet, 1, length);
            return packet;
        }

        private static async Task ReadExactAsync(Stream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                var read = await stream.ReadAsync(buffer, offset, count);
                if (read == 0)
                {
                    throw new EndOfStreamException();
                }
                offset += read;
                count -= read;
            }
        }
    }
}
