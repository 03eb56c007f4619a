/*
 * Opens a CAN adapter on a numeric port, sets the speed named by a can_baud_t member, sends each
 * id#data argument as one frame, then prints received frames until a 100-unit wait returns zero,
 * and finishes with the error code and a disconnect.
 */
using System;
using static VTC1910_CAN_Utility.CANbus;

namespace VTC1910_CAN_Utility
{
    class Program
    {
        static int Main(string[] args)
        {
            int major = 0, minor = 0;
            byte version = 0, error = 0;
            can_msg_t msg = new();
            CAN_Get_DLL_Version(ref major, ref minor);
            // Short-circuits, so each setup call runs only if the previous one returned nonzero;
            // any zero prints usage and returns 1.
            if (args.Length < 2 || !Enum.IsDefined(typeof(can_baud_t), args[1]) || CAN_Connect(int.Parse(args[0])) == 0
                || CAN_ReadFWVersion(ref version) == 0 || CAN_SetCANSpeed((int)Enum.Parse<can_baud_t>(args[1])) == 0)
            {
                Console.WriteLine("usage: <port> <can_baud_t> [<hex id>#<hex data> ...]");
                return 1;
            }
            Console.WriteLine($"DLL version {major}.{minor}, firmware version {version}");
            foreach (string arg in args[2..])
            {
                string[] frame = arg.Split('#');
                msg.id = Convert.ToUInt32(frame[0], 16);
                msg.ide = (ushort)(msg.id > 0x7FF ? 1 : 0);
                // "0102" gives dlc 2 and, once padded to 16 hex digits, an 8-byte data array.
                msg.dlc = (ushort)(frame[1].Length / 2);
                msg.data = Convert.FromHexString(frame[1].PadRight(16, '0'));
                CAN_SetCANSendMessage(ref msg);
            }
            while (CAN_Receive_Wait(ref msg, 100) != 0)
            {
                Console.WriteLine($"{msg.id:X}#{Convert.ToHexString(msg.data, 0, msg.dlc)}");
            }
            CAN_GetCANErrorCode(ref error);
            Console.WriteLine($"Error code {error}");
            CAN_Disconnect();
            return 0;
        }
    }
}
