using Receipt.ElzabdrModule;

namespace Receipt
{
    /// <summary>
    /// Base for printer connections; Connect loads the library and sets its debug mode, subclasses
    /// then open the link.
    /// </summary>
    public abstract class Connection : IConnect
    {
        protected bool debug;

        protected Connection(bool debug = false)
        {
            this.debug = debug;
        }

        /// <summary>
        /// Loads the driver library before any command; subclasses that override this must call the
        /// base first.
        /// </summary>
        public virtual void Connect()
        {
            Elzabdr.LoadLibrary(debug);
        }

        /// <summary>
        /// Frees the driver library loaded in Connect.
        /// </summary>
        public virtual void Disconnect()
        {
            Elzabdr.FreeLibrary();
        }

        public abstract string GetReceiptInputFileLine();
    }
}
