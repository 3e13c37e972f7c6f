/*
 * Builds an outgoing command packet. Callers set the target address and command with AddSendData
 * and the payload in AddData, then read SendBytes to get the framed bytes with their CRC. The
 * source address and device type come from static fields shared by every instance, so changing
 * IsTempSubnetIDAndDeviceID or DeviceType affects every packet built afterwards.
 */
namespace Common
{
    public class Data
    {
        public static bool IsTempSubnetIDAndDeviceID = false;

        public byte[] AddData = null;
        public byte SubnetID;
        public byte DeviceID;
        public int Command;

        public static byte LocalSubnetID
        {
            get
            {
                if (IsTempSubnetIDAndDeviceID)
                {
                    return 0xfe;
                }
                else
                {
                    return 0xfb;
                }
            }
        }

        public static byte LocalDeviceID
        {
            get
            {
                if (IsTempSubnetIDAndDeviceID)
                {
                    return 0xfe;
                }
                else
                {
                    return 0xfb;
                }
            }
        }

        public static int DeviceType = 0xfffc;

        public byte[] SendBytes
        {
            get
            {
                // The packet is 27 bytes plus the payload: 25 bytes of header and addressing, then
                // AddData, then 2 CRC bytes, so a 3-byte payload gives 30 bytes. AddData starts
                // null and must be assigned before this getter runs.
                byte[] s = new byte[27 + AddData.Length];
                s[0] = 0xc0; s[1] = 0xa8; s[2] = 0x0a; s[3] = 0x01;
                s[4] = 0x48; s[5] = 0x44; s[6] = 0x4c; s[7] = 0x4d;
                s[8] = 0x49; s[9] = 0x52; s[10] = 0x41; s[11] = 0x43;
                s[12] = 0x4c; s[13] = 0x45; s[14] = 0xAA; s[15] = 0xAA;

                // The length byte counts from index 16 to the end: indices 16 to 24 are 9 bytes,
                // the CRC adds 2, making 11, and the payload adds the rest, so a 3-byte payload
                // gives 14.
                s[16] = (byte)(11 + AddData.Length);
                s[17] = LocalSubnetID;// 值为0xFE时，发出的数据包为临时设备（不会产生新设备信息保存到服务器中），框架数据有数据返回，数据包中添加的自定义命令数据会被丢弃，不会被执行
                s[18] = LocalDeviceID;// 值为0xFE时，发出的数据包为临时设备（不会产生新设备信息保存到服务器中），框架数据有数据返回，数据包中添加的自定义命令数据会被丢弃，不会被执行
                s[19] = (byte)(DeviceType / 256);// 默认值为0xFFFC，因框架中的固定指令是与具体设备不相关的，故发送时默认DevTyte取值为0xFFFC
                s[20] = (byte)(DeviceType % 256);// 默认值为0xFFFC，因框架中的固定指令是与具体设备不相关的，故发送时默认DevTyte取值为0xFFFC
                // Command is written high byte first: 0x1234 gives 0x12 then 0x34.
                s[21] = (byte)(Command / 256);
                s[22] = (byte)(Command % 256);
                s[23] = SubnetID;// 默认不为0，除了特殊的固定指令可以默认为0（特殊用法）外，其他的全为实际的目标地址
                s[24] = DeviceID;// 默认不为0，除了特殊的固定指令可以默认为0（特殊用法）外，其他的全为实际的目标地址

                System.Array.Copy(AddData, 0, s, 25, AddData.Length);

                s[s.Length - 2] = s[s.Length - 1] = 0x00; //CRC校验位预填

                CRC.ConCRC(ref s, 16, s.Length - 2); //计算CRC
                return s;
            }
        }

        public void AddSendData(byte subnetID, byte deviceID, int command)
        {
            SubnetID = subnetID;
            DeviceID = deviceID;
            Command = command;
        }

        /// <summary>
        /// 校验码（主机用作GatewayMac使用）
        /// </summary>
        public string SendFlag { get; set; }
    }
}
