using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Receipt;
using Receipt.ElzabdrModule;
using Xunit;
using static ElzabRemotePrinter.Tests.RunningProgram;

namespace ElzabRemotePrinter.Tests
{
    /// <summary>
    /// The rules the jobs rest on: the printers list and its file, XmlParser's reading of items,
    /// the listener's framing and the cutting of long texts.
    /// </summary>
    [Collection("program")]
    public class RuleTests
    {
        [Theory]
        [InlineData(new[] { true, false }, new[] { true, false })]
        [InlineData(new[] { true, true }, new[] { false, false })]
        [InlineData(new[] { false, false }, new[] { false, false })]
        public void UpdateInfoKeepsTheLinkOpenOnlyWhenExactlyOnePrinterIsActive(bool[] active, bool[] stayConnected)
        {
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
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Folder, Guid.NewGuid().ToString("N"))).FullName);
            try
            {
                var loaded = new ConcurrentDictionary<string, ConnectionDefinition>();
                new Printers(loaded).LoadFromFile();
                Assert.Empty(loaded);

                var printers = new Printers(new ConcurrentDictionary<string, ConnectionDefinition>());
                printers.AddConnection(new ConnectionDefinition(IPAddress.Parse("127.0.0.2"), 1002, "tcp", true));
                printers.AddConnection(new ConnectionDefinition("COM4", 19200, "serial", false));
                printers.SaveToFile();
                new Printers(loaded).LoadFromFile();

                Assert.Equal(new[] { "serial", "tcp" }, loaded.Keys.OrderBy(k => k));
                var tcp = loaded["tcp"];
                Assert.Equal((ConnectionDefinition.PrinterConnectionType.TCP_IP, "127.0.0.2", 1002, true), (tcp.ConnectionType, tcp.MasterIPForXml, tcp.TcpPort, tcp.Active));
                var serial = loaded["serial"];
                Assert.Equal((ConnectionDefinition.PrinterConnectionType.SERIAL_USB, "COM4", 19200, false), (serial.ConnectionType, serial.SerialPort, serial.BaudRate, serial.Active));
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }
        }

        [Theory]
        [InlineData("<name>Bread</name><price>12,50</price><tax_rate>b</tax_rate>", "+\tBread\t2\t1\t1250\tszt.\t0")]
        [InlineData("<name>Ham</name><price>3.5</price><tax_rate>3</tax_rate><quantity>1.250</quantity><unit>kg</unit><is_correction>true</is_correction>", "-\tHam\t3\t1250\t350\tkg\t3")]
        [InlineData("<name>Egg</name><price>1</price><tax_rate>G</tax_rate><quantity>1.2.3</quantity><is_correction>maybe</is_correction>", "+\tEgg\t7\t1\t100\tszt.\t0")]
        public void ItemsAreReadAsIntegersWithTheirDecimalsAndTaxLetters(string item, string line)
        {
            var receipt = (SingleReceipt)XmlParser.GetOperation("<command><receipt><item>" + item + "</item></receipt></command>");

            Assert.Equal(new[] { line }, receipt.GetReceiptInputFileLines());
        }

        [Fact]
        public void AReceiptWithoutItemsIsNotPrinted()
        {
            var (answer, printed) = SendAndRead("<command><printer_id>1</printer_id><receipt><payment><name>Cash</name><value>5.00</value></payment></receipt></command>");

            Assert.Equal("OK", XElement.Parse(answer).Element("result").Value);
            Assert.DoesNotContain("FISCAL RECEIPT", printed);
        }

        [Fact]
        public void CommandsSentTogetherAreAnsweredEachInTurn()
        {
            var answers = Send("<command><printer_id>1</printer_id><read_unique_number/></command><command><printer_id>1</printer_id></command>", 2);

            Assert.Matches("(?s)<result>OK</result>.*<result>ERROR</result>", answers);
        }

        [Fact]
        public void MatchTextLengthCutsLongTextsToThePrintersLineElseThePrinterRefusesThem()
        {
            string text = new string('N', 38) + "-cut-off";
            string receipt = "<command><printer_id>1</printer_id><receipt><item><name>" + text + "</name><price>1.00</price><tax_rate>A</tax_rate></item></receipt></command>";
            string printout = "<command><printer_id>1</printer_id><non_fiscal_printout><line><text>" + text + "</text></line></non_fiscal_printout></command>";
            try
            {
                Assert.Contains(new string('N', 38) + "-c\n", SendAndRead(receipt).printed);
                Assert.Contains(new string('N', 38) + "-c\n", SendAndRead(printout).printed);

                Elzabdr.matchTextLenght = false;
                Assert.Contains("<message>Text too long</message>", Send(receipt));
                Assert.Contains("<message>Text too long</message>", Send(printout));
            }
            finally
            {
                Elzabdr.matchTextLenght = true;
            }
        }
    }
}
