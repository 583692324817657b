/*
 * Holds text-length limits read from the printer. The constructor opens the given connection,
 * queries the Elzabdr module, and disconnects in finally even when a query throws. The
 * parameterless constructor leaves every limit at zero.
 */
using Receipt;
using Receipt.ElzabdrModule;

namespace ElzabRemotePrinter
{
    public class PrinterDefaults
    {
        public int MaxArticleNameLength { get; set; }
        public int MaxArticleNameLengthWithDescription { get; set; }
        public int MaxArticleDescriptionLength { get; set; }
        public int MaxNonFiscalLineLength { get; set; }

        public PrinterDefaults(Connection connection)
        {
            connection.Connect();
            try
            {
                this.MaxArticleNameLength = Elzabdr.GetMaxAmountOfCharactersInLine();
                this.MaxArticleDescriptionLength = Elzabdr.GetMaxAmountOfCharactersInArticleDescription();
                // Example: a line limit of 40 and a description limit of 20 give 40 + 3 * 20 =
                // 100.
                this.MaxArticleNameLengthWithDescription = this.MaxArticleNameLength + 3 * this.MaxArticleDescriptionLength;
            }
            finally
            {
                connection.Disconnect();
            }
        }

        public PrinterDefaults() { }
    }
}
