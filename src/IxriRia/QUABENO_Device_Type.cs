namespace IxriRia
{
    /// <summary>
    /// Device type codes, as listed in QUABENOGlobal.kDeviceType.
    /// </summary>
    public enum QUABENO_Device_Type
    {
        QUABENO_PCI5121 = 3,
        QUABENO_PCI9810 = 4,
        QUABENO_USBCAN1 = 20,
        QUABENO_USBCAN2 = 21,
        QUABENO_USBCAN_E_U = 38,
        QUABENO_USBCAN_2E_U = 39,
        QUABENO_USBCAN_4E_U = 40,
        QUABENO_USBCANFD_200U = 41,
        QUABENO_USBCANFD_100U = 42,
        QUABENO_USBCANFD_MINI = 43,
        /// <summary>
        /// The codes are explicit and not in member order, so reordering members is harmless but
        /// changing a value is not.
        /// </summary>
        QUABENO_USBCANFD_800U = 17,
        QUABENO_USBCAN_8E_U = 12,
        QUABENO_CLOUD = 46,
    }
}
