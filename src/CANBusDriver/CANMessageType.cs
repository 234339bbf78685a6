using System;

namespace ProcessDevice.CANBusDriver
{
    [Flags]
    public enum CANMessageType
    {
        /// <summary>
        /// Zero sets no bit, so HasFlag(MESSAGE_TYPE_STANDARD) is true for every value. A standard
        /// frame is one with none of the other flags set.
        /// </summary>
        MESSAGE_TYPE_STANDARD = 0,
        REMOTE_FRAME = 1,
        EXTENDED = 2,
        FDF = 4,
    }
}
