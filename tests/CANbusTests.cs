/*
 * Each fact gets a fresh instance whose constructor checks that port 0 is refused, then connects
 * on port 1 and sets speed 0; the facts pin the results of the version, filter, loopback and
 * overrun calls.
 */
using Xunit;
using static VTC1910_CAN_Utility.CANbus;

public class CANbusTests
{
    can_msg_t msg = new() { id = 0x123, dlc = 2, data = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, rtr = 1 };
    can_msg_t got;
    byte code;
    int major, minor;

    public CANbusTests()
    {
        Assert.Equal((0, 1, 1), (CAN_Connect(0), CAN_Connect(1), CAN_SetCANSpeed(0)));
    }

    [Fact]
    public void VersionsAndDisconnect()
    {
        CAN_Get_DLL_Version(ref major, ref minor);
        CAN_ReadFWVersion(ref code);
        CAN_Disconnect();
        Assert.Equal((1, 0, 1, 0), (major, minor, code, CAN_SetCANStopTransmit()));
    }

    [Fact]
    public void SentFramesComeBackThroughTheFilter()
    {
        can_filter_t filter = new() { num = 1, id = 0x120, mid = 0x700, rtr = 1, act = 1 };
        // Speed 17 is rejected but 16 is accepted; the filter keeps ids whose 0x700 bits equal
        // those of 0x120, so 0x123 passes and the later 0x223 is dropped.
        Assert.Equal((0, 1, 1, 1, 1), (CAN_SetCANSpeed(17), CAN_SetCANSpeed(16), CAN_SetCANFilter(ref filter),
            CAN_SetCANSendMessage(ref msg), CAN_SetCANStopTransmit()));
        msg.id = 0x223;
        CAN_SetCANSendMessage(ref msg);
        Assert.Equal((1, 0), (CAN_Receive(ref got), CAN_Receive(ref got)));
        Assert.Equivalent(msg with { id = 0x123 }, got, true);
    }

    [Fact]
    public void WaitBlockAndOverrunUntilCleared()
    {
        for (int i = 0; i < 100; i++)
        {
            CAN_SetCANSendMessage(ref msg);
        }
        // Sending 100 frames without reading them sets error code 1.
        Assert.Equal((1, 1, 1, 1), (CAN_Receive_Wait(ref got, 10), CAN_Receive_Block(ref got), CAN_GetCANErrorCode(ref code), code));
        CAN_SetCANClearReceiveFIFO();
        CAN_GetCANErrorCode(ref code);
        // Clearing the FIFO resets the code to 0 and leaves nothing to receive.
        Assert.Equal((0, 0), (code, CAN_Receive_Wait(ref got, 10)));
    }
}
