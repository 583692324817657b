/*
 * Sends seven tax rates to the printer through Elzabdr.SetVAT followed by PrintControl(0), and
 * records the outcome in a Report tagged other_operations. On a library error the report takes the
 * error number and text before the exception is passed on. The rates can also be written as one
 * tab-separated input-file line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Receipt.ElzabdrModule;

namespace Receipt
{
    class SetTaxRate : IOperationOnPrinter
    {
        public Report report { get; private set; }
        private List<int> taxRates;

        public SetTaxRate(int[] taxRates)
        {
            // Fewer than seven rates throw; extra values are kept, but only the first seven reach
            // SetVAT.
            if (taxRates.Length < 7)
            {
                throw new ElzabdrException("Błędna ilość stawek podatkowych");
            }
            this.taxRates = taxRates.ToList<int>();
        }

        public void SendToPrinter()
        {
            try
            {
                Elzabdr.SetVAT(taxRates[0], taxRates[1], taxRates[2], taxRates[3], taxRates[4], taxRates[5], taxRates[6]);
                Elzabdr.PrintControl(0);
                report = new Report(0, "", false, new[] { Tuple.Create("type", "other_operations") });
            }
            catch (ElzabdrException ex)
            {
                report = new Report(ex.errorNumber, ex.Message, ex.errorNumber == 0x70, new[] { Tuple.Create("type", "other_operations") });
                throw ex;
            }
        }

        public string GetReceiptInputFileLine()
        {
            List<string> strRates = new List<string>();
            foreach (int rate in taxRates)
            {
                // 10000 and 25500 are written as Z and R. Other rates are divided by 100 with
                // integer division, so 2300 gives 23 and 850 gives 8.
                switch (rate)
                {
                    case 10000:
                        strRates.Add("Z");
                        break;
                    case 25500:
                        strRates.Add("R");
                        break;
                    default:
                        strRates.Add((rate / 100).ToString());
                        break;
                }
            }
            return "U\t" + string.Join("\t", strRates);
        }

        public Report GetReport()
        {
            return report;
        }

        public System.Xml.Linq.XElement GetXmlAnswer()
        {
            throw new NotSupportedException();
        }
    }
}
