/*
 * Checks the rules beneath the jobs, some through the running program and some by building Receipt
 * library documents directly and printing them with PrintedOnALink. It covers when a printer link
 * stays open, the printers file, how XmlParser turns item fields into input file lines, the
 * listener's handling of several commands and of reset connections, the cutting of long texts,
 * discounts and surcharges, pharmacy items, currency payments and invoice input lines. Several
 * tests change shared state: the current directory, the culture, Elzabdr.matchTextLenght or the
 * listener's answer queue. Each test puts that state back, either in a finally block or before its
 * checks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Receipt;
using Receipt.ElzabdrModule;
using Receipt.ReceiptElements;
using Xunit;
using static ElzabRemotePrinter.Tests.RunningProgram;

namespace ElzabRemotePrinter.Tests
{
    /// <summary>
    /// The rules the jobs rest on: the printers list and its file, XmlParser's reading of items,
    /// the listener's framing and connections, the cutting of long texts and the Receipt library's
    /// documents.
    /// </summary>
    [Collection("program")]
    public class RuleTests
    {
        /// <summary>
        /// With two printers and one active, only that one stays connected; with two active or none
        /// active, both links stay closed.
        /// </summary>
        [Theory]
        [InlineData(new[] { true, false }, new[] { true, false })]
        [InlineData(new[] { true, true }, new[] { false, false })]
        [InlineData(new[] { false, false }, new[] { false, false })]
        public void UpdateInfoKeepsTheLinkOpenOnlyWhenExactlyOnePrinterIsActive(bool[] active, bool[] stayConnected)
        {
            // The printers here live in a dictionary made for this test alone.
            var printers = new Printers(new ConcurrentDictionary<string, ConnectionDefinition>());
            for (int i = 0; i < active.Length; i++)
                printers.AddConnection(new ConnectionDefinition(IPAddress.Loopback, 1001, i.ToString(), active[i]));

            printers.UpdateInfo();

            Assert.Equal(stayConnected, active.Select((a, i) => printers.GetConnection(i.ToString()).StayConnected));
        }

        [Fact]
        public void ThePrintersFileKeepsEachPrintersSettings()
        {
            string previous = Directory.GetCurrentDirectory();
            // The printers file is read and written as printers in the current directory, so the
            // test moves into a fresh folder under Folder and moves back in finally.
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Folder, Guid.NewGuid().ToString("N"))).FullName);
            try
            {
                var loaded = new ConcurrentDictionary<string, ConnectionDefinition>();
                new Printers(loaded).LoadFromFile();
                // With no file yet, loading leaves the dictionary empty instead of failing.
                Assert.Empty(loaded);

                File.WriteAllText("printers", "<ArrayOfConnectionDefinition><ConnectionDefinition><ConnectionType>SERIAL_USB</ConnectionType>"
                    + "<Ip /><SerialPort>COM5</SerialPort><BaudRate>9600</BaudRate><Name>no address</Name></ConnectionDefinition></ArrayOfConnectionDefinition>");
                var withoutAddress = new Printers(new ConcurrentDictionary<string, ConnectionDefinition>());
                withoutAddress.LoadFromFile();
                withoutAddress.SaveToFile();
                // A serial printer read with an empty Ip element is saved back with no Ip element
                // at all.
                Assert.DoesNotContain("<Ip>", File.ReadAllText("printers"));

                var printers = new Printers(new ConcurrentDictionary<string, ConnectionDefinition>());
                printers.AddConnection(new ConnectionDefinition(IPAddress.Parse("127.0.0.2"), 1002, "tcp", true));
                printers.AddConnection(new ConnectionDefinition("COM4", 19200, "serial", false));
                printers.SaveToFile();
                // The loaded dictionary, still empty, now takes both saved printers, keyed by
                // name.
                new Printers(loaded).LoadFromFile();

                Assert.Equal(new[] { "serial", "tcp" }, loaded.Keys.OrderBy(k => k));
                var tcp = loaded["tcp"];
                Assert.Equal((ConnectionDefinition.PrinterConnectionType.TCP_IP, "127.0.0.2", 1002, true), (tcp.ConnectionType, tcp.IpForXml, tcp.TcpPort, tcp.Active));
                var serial = loaded["serial"];
                Assert.Equal((ConnectionDefinition.PrinterConnectionType.SERIAL_USB, "COM4", 19200, false), (serial.ConnectionType, serial.SerialPort, serial.BaudRate, serial.Active));
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }
        }

        /// <summary>
        /// Each line holds a + (or - for a correction), the name, the rate number, the quantity as
        /// an integer, the price in hundredths, the unit and the quantity's decimals. So 12,50
        /// becomes 1250, b becomes 2, and 1.250 becomes 1250 with 3 decimals. The Egg case shows
        /// that an unreadable quantity falls back to 1 with no decimals and that an unreadable
        /// is_correction counts as false.
        /// </summary>
        [Theory]
        [InlineData("<name>Bread</name><price>12,50</price><tax_rate>b</tax_rate>", "+\tBread\t2\t1\t1250\tszt.\t0")]
        [InlineData("<name>Ham</name><price>3.5</price><tax_rate>3</tax_rate><quantity>1.250</quantity><unit>kg</unit><is_correction>true</is_correction>", "-\tHam\t3\t1250\t350\tkg\t3")]
        [InlineData("<name>Egg</name><price>1</price><tax_rate>G</tax_rate><quantity>1.2.3</quantity><is_correction>maybe</is_correction>", "+\tEgg\t7\t1\t100\tszt.\t0")]
        public void ItemsAreReadAsIntegersWithTheirDecimalsAndTaxLetters(string item, string line)
        {
            // No printer_id is needed, since the command is only parsed and never sent.
            var receipt = (SingleReceipt)XmlParser.GetOperation("<command><receipt><item>" + item + "</item></receipt></command>");

            Assert.Equal(new[] { line }, receipt.GetReceiptInputFileLines());
        }

        [Fact]
        public void AReceiptWithoutItemsIsNotPrinted()
        {
            // With only a payment and no item, the answer is still OK but nothing is printed.
            var (answer, printed) = SendAndRead("<command><printer_id>1</printer_id><receipt><payment><name>Cash</name><value>5.00</value></payment></receipt></command>");

            Assert.Equal("OK", XElement.Parse(answer).Element("result").Value);
            Assert.DoesNotContain("FISCAL RECEIPT", printed);
        }

        [Fact]
        public void CommandsSentTogetherAreAnsweredEachInTurn()
        {
            // Both commands arrive in one send and the helper waits for two answers. The second
            // has no operation, so the answers must come back as OK and then ERROR, in that order.
            var answers = Send("<command><printer_id>1</printer_id><read_unique_number/></command><command><printer_id>1</printer_id></command>", 2);

            Assert.Matches("(?s)<result>OK</result>.*<result>ERROR</result>", answers);
        }

        [Fact]
        public void AClientThatResetsItsConnectionIsLetGoAndOthersAreStillServed()
        {
            string command = "<command><printer_id>1</printer_id><read_unique_number/></command>";
            Send(command);

            // A client resets right after it connects, right after a whole command, and while its answer
            // is owed: that answer is held back until the reset has been read. The first two race the
            // listener, so each is tried a few times.
            var answers = AsynchronousSocketListener.QueueRe;
            for (int attempt = 0; attempt < 5; attempt++)
                foreach (var (sent, answerOwed) in new[] { ("", false), (command, false), (command, true) })
                {
                    if (answerOwed)
                        AsynchronousSocketListener.QueueRe = new ConcurrentQueue<Tuple<string, string>>();
                    var reset = new TcpClient("127.0.0.1", 9999).Client;
                    reset.Send(Encoding.UTF8.GetBytes(sent));
                    // Waits at most 50 × 100 ms = 5 s, and only in the owed case.
                    for (int i = 0; i < 50 && answerOwed && answers.IsEmpty; i++)
                        Thread.Sleep(100);
                    // A linger time of zero makes Close reset the connection instead of ending it
                    // normally.
                    reset.LingerState = new LingerOption(true, 0);
                    reset.Close();
                    if (answerOwed)
                        Thread.Sleep(200);
                    AsynchronousSocketListener.QueueRe = answers;
                    // After each kind of reset, another client must still get its answer.
                    Assert.Contains("<result>OK</result>", Send(command));
                }

            // Every client has gone, so the listener holds no connection.
            var clients = (ConcurrentDictionary<string, Socket>)typeof(AsynchronousSocketListener)
                .GetField("clients", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            for (int i = 0; i < 50 && !clients.IsEmpty; i++)
                Thread.Sleep(100);
            Assert.Empty(clients);
        }

        [Fact]
        public void MatchTextLengthCutsLongTextsToThePrintersLineElseThePrinterRefusesThem()
        {
            // 38 Ns plus -cut-off is 46 characters; cut to the 40-character line, it keeps the 38
            // Ns and -c.
            string text = new string('N', 38) + "-cut-off";
            string receipt = "<command><printer_id>1</printer_id><receipt><item><name>" + text + "</name><price>1.00</price><tax_rate>A</tax_rate></item></receipt></command>";
            string printout = "<command><printer_id>1</printer_id><non_fiscal_printout><line><text>" + text + "</text></line></non_fiscal_printout></command>";
            try
            {
                Assert.Contains(new string('N', 38) + "-c\n", SendAndRead(receipt).printed);
                Assert.Contains(new string('N', 38) + "-c\n", SendAndRead(printout).printed);

                // With cutting off, the same texts reach the printer whole and come back as
                // errors. The flag is static and shared by every test, so finally sets it back to
                // true.
                Elzabdr.matchTextLenght = false;
                Assert.Contains("<message>Text too long</message>", Send(receipt));
                Assert.Contains("<message>Text too long</message>", Send(printout));
            }
            finally
            {
                Elzabdr.matchTextLenght = true;
            }
        }

        /// <summary>
        /// Tea costs 10.00. A percentage of 1000 is 10.00% and an amount of 100 is 1.00, so each
        /// case takes off or adds 1.00, giving 9.00 or 11.00.
        /// </summary>
        [Theory]
        [InlineData(true, true, 1000, @"  Discount +-1\.00\n-+\nTOTAL PLN +9\.00\n")]
        [InlineData(true, false, 100, @"  Discount +-1\.00\n-+\nTOTAL PLN +9\.00\n")]
        [InlineData(false, true, 1000, @"  Surcharge +1\.00\n-+\nTOTAL PLN +11\.00\n")]
        [InlineData(false, false, 100, @"  Surcharge +1\.00\n-+\nTOTAL PLN +11\.00\n")]
        public void ADiscountOrSurchargeEndingAReceiptOrAnInvoiceIsAppliedAsGiven(bool isDiscount, bool isPercentage, int amount, string ending)
        {
            // The same ending is checked on a receipt and on an invoice with one buyer line and a
            // NIP.
            foreach (var document in new SalesDocument[] { new SingleReceipt(), new SingleInvoice("FV/1", new List<string> { "Buyer" }, "1234567890") })
            {
                document.AddElement(new ReceiptItem("Tea", 1000, 1, false, 1, 0, 0, "szt."));
                document.discountSurcharge = new DiscountSurcharge(isDiscount, amount, isPercentage);

                Assert.Matches(ending, PrintedOnALink(document));
            }
        }

        [Fact]
        public void AReceiptWithPharmacyItemsIsRefusedByAnOrdinaryPrinter()
        {
            // The library refuses pharmacy items with a ReceiptException, whether they stand alone
            // or follow an ordinary item.
            foreach (bool withOrdinaryItem in new[] { false, true })
            {
                var receipt = new SingleReceipt();
                if (withOrdinaryItem)
                    receipt.AddElement(new ReceiptItem("Tea", 1000, 1, false, 1, 0, 0, "szt."));
                receipt.AddElement(new PharmacyReceiptItem("Aspirin", 999, 1, false, 1, 0, "szt.", "Rp", "123", 500, "50%"));

                Assert.Throws<ReceiptException>(() => PrintedOnALink(receipt));
            }
        }

        [Fact]
        public void ACurrencyPaymentIsCountedAtItsRateWhateverTheCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // The Polish culture writes decimals with a comma, yet the rate 4.25, written with a
            // point, must still be read as 4.25.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pl-PL");
            try
            {
                var receipt = new SingleReceipt();
                receipt.AddElement(new ReceiptItem("Tea", 1000, 1, false, 1, 0, 0, "szt."));
                receipt.AddElement(new CurrencyPayment("EUR", 300, "4.25"));

                // 300 is 3.00 EUR, and 3.00 × 4.25 = 12.75 paid against 10.00 leaves 2.75 change.
                Assert.Matches(@"Paid in EUR 3\.00 at 4\.25 = 12\.75\nCHANGE +2\.75\n", PrintedOnALink(receipt));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ASimpleInvoiceWritesItsBuyerAndNipToTheInputFile()
        {
            var invoice = new SingleInvoice("FV/1", new List<string> { "Buyer Co" }, "1234567890");

            // The line holds F, the number, six buyer name fields of which only the first is
            // filled, and the NIP, all separated by tabs.
            Assert.Equal(new[] { "F\tFV/1\tBuyer Co\t\t\t\t\t\t1234567890" }, invoice.GetReceiptInputFileLines());
        }
    }
}
