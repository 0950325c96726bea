/*
 * Computes the Modbus CRC-16 of a byte array bit by bit, without a lookup table. An empty array
 * returns the initial value 0xFFFF unchanged.
 */
namespace PointLaserUserSoftware.Data
{
    public static class ModbusCRC
    {
        /// <summary>
        /// Modbus CRC-16: initial value 0xFFFF, reflected polynomial 0xA001.
        /// </summary>
        public static ushort CalculateCRC16(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }
    }
}
