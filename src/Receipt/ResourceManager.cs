/*
 * Exposes the application settings as static read-only values. The Ip and serial port Defined
 * flags are true only when the string is neither null nor empty, and the numeric settings are
 * returned as stored.
 */
namespace Receipt
{
    public class ResourceManager
    {
        public static bool IpDefined => Properties.Settings.Default.Ip != null && Properties.Settings.Default.Ip.Length != 0;
        public static string Ip => Properties.Settings.Default.Ip;
        public static bool SerialPortDefined => Properties.Settings.Default.SerialPortPath != null && Properties.Settings.Default.SerialPortPath.Length != 0;
        public static string SerialPort => Properties.Settings.Default.SerialPortPath;
        public static int TcpPort => Properties.Settings.Default.TcpPort;
        public static int Timeout => Properties.Settings.Default.Timeout;
        public static int SerialPortSpeed => Properties.Settings.Default.SerialPortSpeed;
    }
}
