/*
 * A connection whose only behaviour of its own is to appear as the line "P" in the receipt input
 * file. The debug flag is passed to the base.
 */
namespace Receipt
{
    internal class PipeConnection : Connection
    {

        private PipeConnection()
            : base(false) { }

        public PipeConnection(bool debug = false) : base(debug)
        {
        }

        public override string GetReceiptInputFileLine() => "P";
    }
}
