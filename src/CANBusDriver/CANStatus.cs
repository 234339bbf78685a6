namespace CANBusDriver
{
    public enum CANStatus
    {
        /// <summary>
        /// As the first member this is 0, the default value of the enum.
        /// </summary>
        ERROR_OK,
        ERROR_UNKNOWN,
        ERROR_RESOURCE,
        ERROR_BUSPASSIVE,
    }
}
