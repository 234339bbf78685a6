namespace IxriRia
{
    public enum QuabenoNetMode
    {
        Client,
        Server,
    }

    /// <summary>
    /// Link settings of a network adapter; the driver writes them as the work_mode, local_port,
    /// remote_ip and remote_port properties.
    /// </summary>
    public class QuabenoNetConfig
    {
        public QuabenoNetMode QuabenoNetMode { get; set; }

        public string Local_port { get; set; }

        public string Remote_IP { get; set; }

        public string Remote_port { get; set; }
    }
}
