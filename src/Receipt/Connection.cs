using Receipt.ElzabdrModule;

namespace Receipt
{
    /// <summary>
    /// Base for printer connections; Connect sets the library debug mode, subclasses then open the
    /// link.
    /// </summary>
    public class Connection
    {
        protected bool debug;

        protected Connection(bool debug = false)
        {
            this.debug = debug;
        }

        /// <summary>
        /// Debug mode is set explicitly either way so a previous setting does not linger.
        /// </summary>
        public virtual void Connect()
        {
            if (debug)
            {
                Elzabdr.SetDebugMode();
            }
            else
            {
                Elzabdr.ClearDebugMode();
            }
        }

        public void Disconnect()
        {
            Elzabdr.CommunicationEnd();
        }


        /// <summary>
        /// The base connection writes an empty line to the input file.
        /// </summary>
        public virtual string GetReceiptInputFileLine()
        {
            return "";
        }


    }
}
