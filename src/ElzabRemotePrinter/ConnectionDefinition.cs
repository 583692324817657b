/*
 * Holds one printer's connection settings, which are stored as XML, and owns the Connection object
 * built from them. Each constructor that takes arguments fills the settings and then calls
 * CreateConnection, which builds a serial or TCP connection depending on ConnectionType. The
 * parameterless constructor, which XmlSerializer uses, leaves that connection unset, so
 * CreateConnection must run before Connect, Disconnect or ReadDefaults. Printer limits are read
 * from the device the first time PrinterDefaults is accessed, and then kept.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using Receipt;


namespace ElzabRemotePrinter
{
    public class ConnectionDefinition
    {
        /// <summary>
        /// Stays null until CreateConnection runs. Being private, it is not part of the XML.
        /// </summary>
        private Connection connection;

        /// <summary>
        /// Cache filled by ReadDefaults. Each call to ReadDefaults replaces it.
        /// </summary>
        [XmlIgnore]
        private PrinterDefaults printerDefaults;

        public enum PrinterConnectionType
        {
            SERIAL_USB,
            TCP_IP
        };

        public PrinterConnectionType ConnectionType { get; set; }
        /// <summary>
        /// Left out of the XML. The address travels as text through IpForXml instead.
        /// </summary>
        [XmlIgnore]
        public IPAddress Ip { get; set; }
        /// <summary>
        /// The address is stored as text. Empty or missing text reads back as a null Ip, which is
        /// written as no element.
        /// </summary>
        [XmlElement("Ip")]
        public string IpForXml
        {
            get { return this.Ip?.ToString(); }
            set
            {
                this.Ip = String.IsNullOrEmpty(value) ? null : IPAddress.Parse(value);
            }
        }
        public int TcpPort { get; set; }
        public string SerialPort { get; set; }
        public int BaudRate { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
        public bool StayConnected { get; set; }
        /// <summary>
        /// Has only a getter, so XmlSerializer skips it. The first read opens and closes a
        /// connection to the printer through ReadDefaults.
        /// </summary>
        public PrinterDefaults PrinterDefaults
        { 
            get
            {
                if (this.printerDefaults == null)
                    ReadDefaults();
                return this.printerDefaults;
            }
        }

        public ConnectionDefinition() { }
        public ConnectionDefinition(PrinterConnectionType connectionType, IPAddress ip, int tcpPort, string serialPort, int baudRate, string name, bool active, bool stayConnected = false)
        {
            this.ConnectionType = connectionType;
            this.Ip = ip;
            this.TcpPort = tcpPort;
            this.SerialPort = serialPort;
            this.BaudRate = baudRate;
            this.Name = name;
            this.Active = active;
            this.StayConnected = stayConnected;
            CreateConnection();
        }

        /// <summary>
        /// The serial settings are set to COM1 and 9600, which CreateConnection ignores while the
        /// type is TCP_IP.
        /// </summary>
        public ConnectionDefinition(IPAddress ip, int tcpPort, string name, bool active, bool stayConnected = false)
        {
            this.ConnectionType = PrinterConnectionType.TCP_IP;
            this.SerialPort = "COM1";
            this.BaudRate = 9600;
            this.Ip = ip;
            this.TcpPort = tcpPort;
            this.Name = name;
            this.Active = active;
            this.StayConnected = stayConnected;
            CreateConnection();
        }

        /// <summary>
        /// The IP and port get fixed values, which CreateConnection ignores while the type is
        /// SERIAL_USB.
        /// </summary>
        public ConnectionDefinition(string serialPort, int baudRate, string name, bool active, bool stayConnected = false)
        {
            this.ConnectionType = PrinterConnectionType.SERIAL_USB;
            this.Ip = System.Net.IPAddress.Parse("192.168.0.1");
            this.TcpPort = 1001;
            this.SerialPort = serialPort;
            this.BaudRate = baudRate;
            this.Name = name;
            this.Active = active;
            this.StayConnected = stayConnected;
            CreateConnection();
        }

        /// <summary>
        /// For serial, the port number is what is left after removing "COM", so "COM3" gives 3, and
        /// a name that is not numeric after that makes Int32.Parse throw. For TCP, a null Ip
        /// throws. Calling this again replaces the previous connection object without disconnecting
        /// it.
        /// </summary>
        public void CreateConnection()
        {
            if (this.ConnectionType == PrinterConnectionType.SERIAL_USB)
            {
                this.connection = new SerialPortConnection(Int32.Parse(this.SerialPort.Replace("COM", "")), this.BaudRate, 8, false);
            }
            else
            {
                this.connection = new TcpConnection(this.Ip.ToString(), this.TcpPort, 8, false);
            }
        }

        public void ReadDefaults()
        {
            this.printerDefaults = new PrinterDefaults(this.connection);
        }

        public void Connect()
        {
            this.connection.Connect();
        }

        public void Disconnect()
        {
            this.connection.Disconnect();
        }

        /// <summary>
        /// Serializes this one definition to a string through a StringWriter. The address is
        /// written as text through IpForXml.
        /// </summary>
        public string ToXml()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ConnectionDefinition));
            string result = "";
            using (var writer = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(writer))
                {
                    xmlSerializer.Serialize(xmlWriter, this);
                    result = writer.ToString();
                }
            }
            return result;
        }
    }
}
