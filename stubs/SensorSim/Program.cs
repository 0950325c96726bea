// Stand-in for a line of point laser distance sensors (Modbus RTU over RS-485): several sensors
// on one serial line, each with its own register table, answering the frames PointLaserUserSoftware
// sends. Usage: SensorSim.exe PORT [ID...] (ids 1 2 3 by default). It prints each value a sensor
// stores. Baud rate and parity are stored, not acted on, as the line here is a pseudo-terminal.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using PointLaserUserSoftware.DataSource;
using PointLaserUserSoftware.Utils;

namespace SensorSim
{
    internal class Sensor
    {
        private static readonly DateTime Start = DateTime.Now;
        private readonly Random noise = new Random();
        public readonly Dictionary<int, int> Registers = new Dictionary<int, int>();
        public readonly SensorSet Set;
        public byte Id;

        public Sensor(byte id)
        {
            Id = id;
            Set = new SensorSet(id);
        }

        /// <summary>A slow wave with a little noise inside the measuring range, in raw counts.</summary>
        public int Reading()
        {
            double middle = (Set.startVal + Set.endVal) / 200.0;
            double amplitude = (Set.endVal - Set.startVal) / 400.0;
            double seconds = (DateTime.Now - Start).TotalSeconds;
            double mm = middle + amplitude * Math.Sin(seconds / 3 + Id) + (noise.NextDouble() - 0.5) * 0.2;
            return (int)(mm * Set.dividend);
        }
    }

    internal static class Program
    {
        private static List<Sensor> sensors;

        private static void Main(string[] args)
        {
            sensors = (args.Length > 1 ? args.Skip(1) : new[] { "1", "2", "3" })
                .Select(a => new Sensor(byte.Parse(a))).ToList();
            var port = new SerialPort(args[0]) { ReadTimeout = 20 };
            port.Open();
            var received = new List<byte>();
            while (true)
            {
                try
                {
                    received.Add((byte)port.ReadByte());
                    continue;
                }
                catch (TimeoutException)
                {
                }
                // 20 ms of silence ends what was sent, and the answers go out after it.
                foreach (byte[] reply in Answer(received.ToArray()))
                {
                    port.Write(reply, 0, reply.Length);
                }
                received.Clear();
            }
        }

        private static IEnumerable<byte[]> Answer(byte[] data)
        {
            int at = 0;
            while (data.Length - at >= 8)
            {
                int length = data[at + 1] == 0x10 ? 9 + data[at + 6] : 8;
                if (at + length > data.Length)
                {
                    yield break;
                }
                byte[] frame = data.Skip(at).Take(length).ToArray();
                at += length;
                Sensor sensor = sensors.FirstOrDefault(s => s.Id == frame[0]);
                if (sensor == null || !PortDataUtil.CheckCRC(frame))
                {
                    continue;
                }
                int address = frame[3];
                if (frame[1] == 0x04)
                {
                    int value = address == 0 ? sensor.Reading() : sensor.Registers.TryGetValue(address, out int v) ? v : 0;
                    yield return PortDataUtil.GenerateCRC(new byte[] { frame[0], 0x04, 0x04,
                        (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
                }
                else if (frame[1] == 0x10)
                {
                    int value = 0;
                    for (int i = 0; i < frame[6]; i++)
                    {
                        value = (value << 8) | frame[7 + i];
                    }
                    if (address == 0x0B)
                    {
                        // 0 zeroes the sensor at its current reading; 1 cancels the zero.
                        sensor.Registers[address] = value == 0 ? sensor.Reading() : 0;
                    }
                    else
                    {
                        sensor.Registers[address] = value;
                    }
                    Console.WriteLine($"sensor {frame[0]} register {address} = {sensor.Registers[address]}");
                    Console.Out.Flush();
                    yield return PortDataUtil.GenerateCRC(frame.Take(6).ToArray());
                    if (address == 0x10)
                    {
                        sensor.Id = (byte)value;
                    }
                }
            }
        }
    }
}
