/*
 * Serial-port connection: Connect loads the library through the base class, then opens the link
 * with the stored port, baud rate and timeout.
 */
using Receipt.ElzabdrModule;

namespace Receipt
{
    class SerialPortConnection : Connection
    {
        private int com;
        private int baudRate;
        private int timeout;

        private SerialPortConnection() : base(false) { } // disallow default constructor

        public SerialPortConnection(int com, int baudRate, int timeout, bool debug = false) : base(debug)
        {
            this.com = com;
            this.baudRate = baudRate;
            this.timeout = timeout;
        }

        public override void Connect()
        {
            base.Connect();
            Elzabdr.CommunicationInit(com, baudRate, timeout);
        }

        /// <summary>
        /// Gives the three settings separated by tabs, so 3, 9600 and 5 become 3, 9600 and 5 joined
        /// by tab characters.
        /// </summary>
        public override string GetReceiptInputFileLine()
        {
            return com.ToString() + '\t' + baudRate.ToString() + '\t' + timeout.ToString();
        }
    }
}
