/*
 * Drives the running program end to end. Each test sends XML commands over TCP through Send or
 * SendAndRead, then checks the XML answer and the text the printer printed. Commands address
 * printer 1 through Command, and a success answer is compared as a whole string with OK. The tests
 * share one printer, so the daily report tests force a report first to clear what earlier tests
 * sold, and receipt numbers are matched as any digits. The collection attribute keeps these tests
 * from running alongside RuleTests, which uses the same program.
 */
using System.Xml.Linq;
using Xunit;
using static ElzabRemotePrinter.Tests.RunningProgram;

namespace ElzabRemotePrinter.Tests
{
    /// <summary>
    /// Each job a client asks for over TCP, through the listener, the executor, XmlParser, Elzabdr
    /// and the driver stand-in.
    /// </summary>
    [Collection("program")]
    public class JobTests
    {
        /// <summary>
        /// Built with XElement's default formatting, so an answer must match it character for
        /// character, whitespace included.
        /// </summary>
        private static readonly string OK = new XElement("command", new XElement("result", "OK")).ToString();

        /// <summary>
        /// The id 9 used in the error theory below is refused, while 1 reaches the printer.
        /// </summary>
        private static string Command(string operation) => "<command><printer_id>1</printer_id>" + operation + "</command>";

        [Fact]
        public void ReceiptPrintsItsItemsPackagesPaymentsLinesAndNipWithComputedValues()
        {
            var (answer, printed) = SendAndRead(Command("<receipt>"
                + "<item><name>Bread</name><price>3.50</price><tax_rate>A</tax_rate><quantity>2</quantity></item>"
                + "<item><name>Cheese</name><price>12,99</price><tax_rate>2</tax_rate><quantity>0.250</quantity><unit>kg</unit></item>"
                + "<item><name>Bread</name><price>3.50</price><tax_rate>a</tax_rate><is_correction>true</is_correction></item>"
                + "<package><number>3</number><price>0.5</price><quantity>2</quantity></package>"
                + "<payment><name>Cash</name><value>20</value></payment>"
                + "<additional_line><text>Thank you</text></additional_line>"
                + "<purchaser_nip>1234567890</purchaser_nip></receipt>"));

            Assert.Equal(OK, answer);
            Assert.Contains("FISCAL RECEIPT", printed);
            // An item with no unit prints as szt., and 2 × 3.50 = 7.00 under rate A.
            Assert.Matches(@"  2 szt\. x 3\.50  A +7\.00\n", printed);
            // The comma in 12,99 is read like a point, rate 2 prints as B, and 0.250 × 12.99 =
            // 3.2475 is shown as 3.25.
            Assert.Matches(@"  0\.250 kg x 12\.99  B +3\.25\n", printed);
            // A lowercase a is rate A, and a correction with no quantity takes 1 and prints as a
            // negative value.
            Assert.Matches(@"CORRECTION Bread\n  1 szt\. x 3\.50  A +-3\.50\n", printed);
            Assert.Matches(@"Package issued No 3  2 x 0\.50 +1\.00\n", printed);
            // 7.00 + 3.25 − 3.50 + 1.00 = 7.75, and 20.00 paid leaves 12.25 change. The receipt
            // number depends on earlier tests, so any digits are accepted.
            Assert.Matches(@"TOTAL PLN +7\.75\nCash +20\.00\nCHANGE +12\.25\nThank you\nPurchaser's NIP: 1234567890\nReceipt No \d+\nUnique number ELZ12345678\n", printed);
        }

        [Fact]
        public void InvoicePrintsItsNumberSellerBuyerAndPaymentTerms()
        {
            var (answer, printed) = SendAndRead(Command("<invoice><number>FV/7/2026</number><type>VAT</type>"
                + "<seller_data><line>Shop Ltd</line><line>Main St 1</line></seller_data>"
                + "<purchaser_data><line>Buyer Co</line></purchaser_data>"
                + "<payment_form>transfer</payment_form><payment_date>2026-12-28</payment_date><copies>2</copies>"
                + "<print_signature_fields>false</print_signature_fields>"
                + "<item><name>Chair</name><price>150.00</price><tax_rate>A</tax_rate><quantity>2</quantity></item></invoice>"));

            Assert.Equal(OK, answer);
            Assert.Matches(@"INVOICE VAT No FV/7/2026\nSeller:\n  Shop Ltd\n  Main St 1\nBuyer:\n  Buyer Co\nChair\n", printed);
            // 2 × 150.00 = 300.00. An invoice prints no receipt number, and with
            // print_signature_fields false it prints no signature line.
            Assert.Matches(@"TOTAL PLN +300\.00\nPayment: transfer, due 2026-12-28\nCopies: 2\nUnique number", printed);
            Assert.DoesNotContain("Receipt No", printed);
            Assert.DoesNotContain("Issued by", printed);
        }

        [Fact]
        public void DailyReportPrintsTheTotalsByRateSinceTheLastOne()
        {
            // The forced report clears the totals that other tests left, so the report below
            // counts only this receipt.
            Send(Command("<daily_report><force>true</force></daily_report>"));
            Send(Command("<receipt><item><name>Tea</name><price>4.00</price><tax_rate>B</tax_rate><quantity>3</quantity></item></receipt>"));

            var (answer, printed) = SendAndRead(Command("<daily_report/>"));

            Assert.Equal(OK, answer);
            // 3 × 4.00 = 12.00, all of it under B, while A is listed with 0.00.
            Assert.Matches(@"DAILY REPORT No \d+\n  A +23\.00% +0\.00\n  B +8\.00% +12\.00\n", printed);
            Assert.Matches(@"TOTAL PLN +12\.00\n", printed);
        }

        [Fact]
        public void DailyReportWithNothingSoldIsRefusedUnlessForced()
        {
            Send(Command("<daily_report><force>true</force></daily_report>"));

            // Right after a report, an unforced one is refused with this message, while a forced
            // one still prints with a zero total.
            Assert.Contains("Nothing sold since the last daily report", Send(Command("<daily_report/>")));
            var (answer, printed) = SendAndRead(Command("<daily_report><force>true</force></daily_report>"));
            Assert.Equal(OK, answer);
            Assert.Matches(@"TOTAL PLN +0\.00\n", printed);
        }

        [Fact]
        public void NonFiscalPrintoutPrintsAlignedLinesAndQrCodes()
        {
            var (answer, printed) = SendAndRead(Command("<non_fiscal_printout>"
                + "<line><text>Left</text></line>"
                + "<line><text>Centre</text><align>center</align></line>"
                + "<line><text>Right</text><align>right</align><wide>true</wide><large>true</large></line>"
                + "<qr><text>https://example.com/1</text></qr></non_fiscal_printout>"));

            Assert.Equal(OK, answer);
            // On a 40-character line, Centre gets (40 − 6) / 2 = 17 spaces and Right gets 40 − 5 =
            // 35. The wide and large flags show after the text.
            Assert.Contains("NON-FISCAL PRINTOUT\nLeft\n" + new string(' ', 17) + "Centre\n" + new string(' ', 35) + "Right  <wide large>\n"
                + "[QR] https://example.com/1\nNON-FISCAL PRINTOUT END\n", printed);
        }

        [Fact]
        public void ReadUniqueNumberAnswersThePrintersNumber()
        {
            var answer = XElement.Parse(Send(Command("<read_unique_number/>")));

            Assert.Equal("OK", answer.Element("result").Value);
            // The answer names this element unique_numer, and the check uses it as it stands.
            Assert.Equal("ELZ12345678", answer.Element("unique_numer").Value);
        }

        /// <summary>
        /// The cases are an unclosed receipt tag, an unknown printer id, an unknown operation, two
        /// operations, none at all, a price with three decimals, a price that is not a number, and
        /// a rate outside A to G.
        /// </summary>
        [Theory]
        [InlineData("<command><printer_id>1</printer_id><receipt></command>", "Error while parsing XML command")]
        [InlineData("<command><printer_id>9</printer_id><daily_report/></command>", "No printer with passed id")]
        [InlineData("<command><printer_id>1</printer_id><refund/></command>", "Unknown operation \"refund\".")]
        [InlineData("<command><printer_id>1</printer_id><daily_report/><read_unique_number/></command>", "Too many operations in one command")]
        [InlineData("<command><printer_id>1</printer_id></command>", "No operations in the command")]
        [InlineData("<command><printer_id>1</printer_id><receipt><item><name>X</name><price>1.005</price><tax_rate>A</tax_rate></item></receipt></command>", "Wrong price")]
        [InlineData("<command><printer_id>1</printer_id><receipt><item><name>X</name><price>one</price><tax_rate>A</tax_rate></item></receipt></command>", "Can't parse passed value")]
        [InlineData("<command><printer_id>1</printer_id><receipt><item><name>X</name><price>1.00</price><tax_rate>H</tax_rate></item></receipt></command>", "Wrong tax rate")]
        public void ErrorsComeBackAsErrorWithAMessage(string command, string message)
        {
            var answer = XElement.Parse(Send(command));

            Assert.Equal("ERROR", answer.Element("result").Value);
            Assert.Equal(message, answer.Element("message").Value);
        }

        [Fact]
        public void APrinterRefusalLeavesThePrinterReadyForTheNextCommand()
        {
            // This receipt fails on rate H, and the next one must still succeed, so the failed
            // command has to leave the printer able to take a new receipt.
            Send(Command("<receipt><item><name>X</name><price>1.00</price><tax_rate>H</tax_rate></item></receipt>"));

            Assert.Equal(OK, Send(Command("<receipt><item><name>Y</name><price>1.00</price><tax_rate>A</tax_rate></item></receipt>")));
        }
    }
}
