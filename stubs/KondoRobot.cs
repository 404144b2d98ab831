// Stand-in for the RCB-4 library and for the board behind its serial port.
using System.Linq;

namespace KondoRobot.Rcb4
{
    public class Rcb4
    {
        public Board ComPort;
    }

    public static class Command
    {
        public enum DeviceTypes { Ram, Flash }

        public static byte[] Move(DeviceTypes to, DeviceTypes from, byte fromLow, byte fromHigh, byte toLow, byte toHigh, byte count)
        {
            return Packet(0x00, (byte)to, (byte)from, fromLow, fromHigh, toLow, toHigh, count);
        }

        public static bool Synchronize(Board port, byte[] command, ref byte[] feedBack)
        {
            feedBack = port?.Answer(command);
            return port != null;
        }

        // [size, body..., sum of the bytes before it]
        public static byte[] Packet(params byte[] body)
        {
            var packet = new[] { (byte)(body.Length + 2) }.Concat(body);
            return packet.Concat(new[] { (byte)packet.Sum(b => b) }).ToArray();
        }
    }

    public class Board
    {
        public byte[] Ram = new byte[0x10000];

        public byte[] Answer(byte[] move)
        {
            return Command.Packet(new byte[] { 0 }.Concat(this.Ram.Skip(move[4] | move[5] << 8).Take(move[8])).ToArray());
        }
    }
}
