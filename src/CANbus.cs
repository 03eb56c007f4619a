/*
 * Declares managed bindings to functions exported by the native VTC1910_CAN.dll, plus the
 * baud-rate, filter and message types they exchange. Structs are passed by reference, so the
 * native side reads them, or fills them in for the receive and error calls. The int results are
 * returned to callers as they are, and nothing here interprets them.
 */
using System.Runtime.InteropServices;

namespace VTC1910_CAN_Utility
{
    class CANbus
    {
        /// <summary>
        /// Members take consecutive values from 0, so CAN_BAUD_1000000 is 15 and CAN_BAUD_10000,
        /// listed last, is 16. Casting a member for CAN_SetCANSpeed passes this index, not a bit
        /// rate.
        /// </summary>
        public enum can_baud_t: int
        {
            CAN_BAUD_12500 = 0,
            CAN_BAUD_16000,
            CAN_BAUD_20000,
            CAN_BAUD_25000,
            CAN_BAUD_31250,
            CAN_BAUD_40000,
            CAN_BAUD_50000,
            CAN_BAUD_62500,
            CAN_BAUD_80000,
            CAN_BAUD_100000,
            CAN_BAUD_125000,
            CAN_BAUD_200000,
            CAN_BAUD_250000,
            CAN_BAUD_400000,
            CAN_BAUD_500000,
            CAN_BAUD_1000000,
            CAN_BAUD_10000,
        }

        /// <summary>
        /// As a C# struct it uses sequential layout, so field order and widths decide the native
        /// memory layout.
        /// </summary>
        public struct can_filter_t
        {
            public ushort num;
            public uint id;
            public uint mid;
            public ushort rtr;
            public ushort ide;
            public ushort act;
        }

        /// <summary>
        /// data is marshalled as an inline block of exactly 8 bytes, the classic CAN payload size,
        /// and dlc gives how many of them carry data.
        /// </summary>
        public struct can_msg_t
        {
            public ushort ide;
            public uint id;
            public ushort dlc;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] data;
            public ushort rtr;
        }

        [DllImport("VTC1910_CAN.dll")]
        public static extern void CAN_Get_DLL_Version(ref int nMajorVersion, ref int nMinorVersion);

        [DllImport("VTC1910_CAN.dll")]
        public static extern int CAN_Connect(int nSerialPortNum);

        [DllImport("VTC1910_CAN.dll")]
        public static extern void CAN_Disconnect();

        [DllImport("VTC1910_CAN.dll")]
        public static extern int CAN_ReadFWVersion(ref byte Ver);

        [DllImport("VTC1910_CAN.dll")]
        public static extern int CAN_SetCANSpeed(int nCANSpeed);

        [DllImport("VTC1910_CAN.dll")]
        public static extern int CAN_SetCANFilter(ref can_filter_t Filter);

        [DllImport("VTC1910_CAN.dll")]
        public static extern int CAN_SetCANSendMessage(ref can_msg_t MSG);

        [DllImport("VTC1910_CAN.dll")]
        public static extern int CAN_SetCANStopTransmit();

        [DllImport("VTC1910_CAN.dll")]
        public static extern int CAN_Receive(ref can_msg_t MSG);

        /// <summary>
        /// Milliseconds is a 64-bit ulong on the managed side.
        /// </summary>
        [DllImport("VTC1910_CAN.dll")]
        public static extern int CAN_Receive_Wait(ref can_msg_t MSG, ulong Milliseconds);

        [DllImport("VTC1910_CAN.dll")]
        public static extern int CAN_Receive_Block(ref can_msg_t MSG);

        [DllImport("VTC1910_CAN.dll")]
        public static extern int CAN_SetCANClearReceiveFIFO();

        [DllImport("VTC1910_CAN.dll")]
        public static extern int CAN_GetCANErrorCode(ref byte ErrorCode);
    }
}
