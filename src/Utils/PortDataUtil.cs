using System;
using PointLaserUserSoftware.Data;

namespace PointLaserUserSoftware.Utils
{
    public static class PortDataUtil
    {
        /// <summary>
        /// The four bytes of value, least significant first.
        /// </summary>
        public static byte[] IntToByte(int value)
        {
            return new byte[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };
        }

        /// <summary>
        /// The frame with its Modbus CRC-16 appended, low byte first.
        /// </summary>
        public static byte[] GenerateCRC(byte[] data)
        {
            ushort crc = ModbusCRC.CalculateCRC16(data);
            byte[] frame = new byte[data.Length + 2];
            Array.Copy(data, frame, data.Length);
            frame[data.Length] = (byte)(crc & 0xFF);
            frame[data.Length + 1] = (byte)(crc >> 8);
            return frame;
        }

        /// <summary>
        /// Whether the last two bytes are the CRC of the bytes before them.
        /// </summary>
        public static bool CheckCRC(byte[] data)
        {
            if (data.Length < 3)
            {
                return false;
            }
            byte[] body = new byte[data.Length - 2];
            Array.Copy(data, body, body.Length);
            ushort crc = ModbusCRC.CalculateCRC16(body);
            return data[data.Length - 2] == (byte)(crc & 0xFF) && data[data.Length - 1] == (byte)(crc >> 8);
        }
    }
}
