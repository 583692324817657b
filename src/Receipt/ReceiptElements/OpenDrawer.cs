/*
 * Asks the printer to open the drawer with the given number. It adds only an empty line to the
 * receipt input file.
 */
namespace Receipt.ReceiptElements
{
    internal class OpenDrawer : IReceiptElement
    {
        public OpenDrawer(int drawerNumber)
        {
            this.drawerNumber = drawerNumber;
        }

        public void SendToPrinter()
        {
            ElzabdrModule.Elzabdr.OpenDrawer(drawerNumber);
        }

        public string GetReceiptInputFileLine() => "";

        public int drawerNumber { get; private set; }
    }
}
