/*
 * A connection that, after the base connect, initialises TCP communication with the stored
 * address, port and timeout. It writes those three values, tab-separated, as its receipt input
 * file line.
 */
using Receipt;

namespace Receipt {
    internal class TcpConnection : Connection {
        public TcpConnection(string ip, int tcpPort, int timeout, bool debug = false) : base(debug) {
            this.ip = ip;
            this.tcpPort = tcpPort;
            this.timeout = timeout;
        }

        public override void Connect() {
            base.Connect();
            Receipt.ElzabdrModule.Elzabdr.CommunicationInit2(ip, tcpPort, timeout);
        }

        public override string GetReceiptInputFileLine() => ip + "\t" + tcpPort.ToString() + "\t" + timeout.ToString();

        private string ip;
        private int tcpPort;
        private int timeout;

        private TcpConnection() : base(false) { }
    }
}
