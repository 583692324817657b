/*
 * Asks the printer for its daily report and prints it, storing a success report, or a failure
 * report before rethrowing on a printer error. It also renders itself as an "O" input-file line.
 */
using System;
using System.Xml.Linq;

namespace Receipt.OperationsOnPrinter
{
    class DailyReport : IOperationOnPrinter
    {
        private bool printAlways;

        public Report report { get; private set; }

        public DailyReport(bool printAlways = false)
        {
            this.printAlways = printAlways;
        }

        /// <summary>
        /// Calls without arguments bind to this constructor, which leaves printAlways false.
        /// </summary>
        public DailyReport()
        {
        }

        public void SendToPrinter()
        {
            try
            {
                Receipt.ElzabdrModule.Elzabdr.DailyReport(Convert.ToInt32(printAlways));
                ElzabdrModule.Elzabdr.PrintControl(0);
                report = new Report(0, "", false, Tuple.Create("type", "other_operations"));
            }
            catch (ElzabdrException e)
            {
                report = new Report(e.errorNumber, e.Message, e.errorNumber == 112, Tuple.Create("type", "other_operations"));
                throw e;
            }
        }

        /// <summary>
        /// printAlways true gives "O\t1".
        /// </summary>
        public string GetReceiptInputFileLine() => "O\t" + Convert.ToInt32(printAlways).ToString();

        public Report GetReport()
        {
            return report;
        }

        public XElement GetXmlAnswer()
        {
            return null;
        }
    }
}
