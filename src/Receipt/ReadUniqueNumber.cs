/*
 * Reads the printer's unique number through Elzabdr and keeps both the number and a Report tagged
 * with type other_operations. SendToPrinter must run before GetReport or GetXmlAnswer return
 * anything but null.
 */
using System;
using System.Xml.Linq;
using Receipt.ElzabdrModule;

namespace Receipt
{
    class ReadUniqueNumber : IOperationOnPrinter
    {
        public Report report { get; private set; }
        public String uniqueNumber;

        public ReadUniqueNumber()
        {
            this.uniqueNumber = null;
        }

        public void SendToPrinter()
        {
            try
            {
                uniqueNumber = Elzabdr.ReadUniqueNumber();
                report = new Report(0, "", false, new[] { Tuple.Create("type", "other_operations") });
            }
            catch (ElzabdrException ex)
            {
                // On a library error the report carries the error number and text, and sets
                // refillPaper when the number is 0x70. The exception is then still passed on to
                // the caller.
                report = new Report(ex.errorNumber, ex.Message, ex.errorNumber == 0x70, new[] { Tuple.Create("type", "other_operations") });
                throw ex;
            }
        }

        public string GetReceiptInputFileLine()
        {
            throw new NotSupportedException();
        }

        public Report GetReport()
        {
            return report;
        }

        public XElement GetXmlAnswer()
        {
            if (uniqueNumber != null)
            {
                return new XElement("unique_numer", uniqueNumber);
            }
            else
            {
                return null;
            }
        }
    }
}
