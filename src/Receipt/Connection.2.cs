namespace Receipt {

    internal abstract class Connection : IConnect {

        public Connection(bool debug = false) {
            this.debug = debug;
        }

        /// <summary>
        /// Loads the driver library before any command; subclasses that override this must call the
        /// base first.
        /// </summary>
        public virtual void Connect() {
            Receipt.ElzabdrModule.Elzabdr.LoadLibrary(debug);
        }

        /// <summary>
        /// Frees the driver library loaded in Connect.
        /// </summary>
        public virtual void Disconnect() {
            Receipt.ElzabdrModule.Elzabdr.FreeLibrary();
        }

        public abstract string GetReceiptInputFileLine();

        private bool debug;
    }
}
