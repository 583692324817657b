/*
 * Sends a whole receipt, built from a list of elements, to the fiscal printer and renders it as
 * lines for the receipt input file. SendToPrinter first reads the receipt and unique numbers for
 * the report and counts the items. It then opens an ordinary or journal-only receipt, sends every
 * element in list order with optional pauses, and finally either cancels or ends the receipt. Any
 * printer error stores a failure report carrying the numbers read so far and is rethrown.
 */
using System;
using System.Collections.Generic;

namespace Receipt
{
    internal class SingleReceipt : SalesDocument
    {
        /// <summary>
        /// A new receipt is empty, printed normally and not cancelled.
        /// </summary>
        public SingleReceipt() {
            this.listOfElements = new List<ReceiptElements.IReceiptElement>();
            this.pauseCollection = new HashSet<int>();
            this.onlyToEJ = false;
            this.cancel = false;
        }

        public SingleReceipt(bool onlyToEJ) {
            this.listOfElements = new List<ReceiptElements.IReceiptElement>();
            this.pauseCollection = new HashSet<int>();
            this.onlyToEJ = onlyToEJ;
            this.cancel = false;
        }

        public override void SendToPrinter()
        {
            int receiptNumber = 0;
            string uniqueNumber = "";

            try
            {
                // The reported receipt number is the printer's current number plus one.
                receiptNumber = Receipt.ElzabdrModule.Elzabdr.ReceiptNumber();
                receiptNumber += 1;
                uniqueNumber = Receipt.ElzabdrModule.Elzabdr.ReadUniqueNumber();
                
                // ReceiptItem and PackageItem count as ordinary items; PharmacyReceiptItem is
                // counted separately.
                int numberOfItems = 0;
                int numberOfPharmaItems = 0;
                foreach (ReceiptElements.IReceiptElement receiptElement in listOfElements)
                {
                    if (receiptElement is ReceiptElements.ReceiptItem || receiptElement is ReceiptElements.PackageItem)
                    {
                        ++numberOfItems;
                    }
                    if(receiptElement is ReceiptElements.PharmacyReceiptItem)
                    {
                        ++numberOfPharmaItems;
                    }
                }

                // A receipt without items returns a success report without printing anything; one
                // with pharmacy items for another printer is refused.
                if (numberOfItems == 0 && numberOfPharmaItems == 0 && !Receipt.ElzabdrModule.Elzabdr.IsPrinterPharmacy())     //It must be at least one item on the receipt if the printer isn't pharmacy printer
                {
                    report = new Report(0, "", false, Tuple.Create("type", "receipt"), Tuple.Create("receipt_number", receiptNumber.ToString()), Tuple.Create("unique_number", uniqueNumber));
                    return;
                }

                if(numberOfPharmaItems > 0 && !Receipt.ElzabdrModule.Elzabdr.IsPrinterPharmacy())
                {
                    throw new ReceiptException("Pharmacy items need a pharmacy printer");
                }

                // On a pharmacy printer an empty receipt is not skipped and is opened like any
                // other.
                if (onlyToEJ)
                {
                    Receipt.ElzabdrModule.Elzabdr.ReceiptToEJBegin();
                }
                else
                {
                    Receipt.ElzabdrModule.Elzabdr.ReceiptBegin();
                }

                foreach (ReceiptElements.IReceiptElement receiptElement in listOfElements)
                {
                    // Pause runs before sending the element whose list position is in
                    // pauseCollection.
                    if (pauseCollection.Contains(listOfElements.IndexOf(receiptElement)))
                    {
                        Pause();
                    }
                    receiptElement.SendToPrinter();
                }

                // A cancelled receipt still sends all its elements and is then cancelled instead
                // of ended.
                if (cancel)
                {
                    Receipt.ElzabdrModule.Elzabdr.ReceiptCancel();
                }
                else
                {
                    // With discountSurcharge set, the receipt ends with its amount and a mode;
                    // otherwise it ends with 0.
                    if(discountSurcharge != null)
                    {
                        // The mode adds 1 for an amount instead of a percentage and 2 for a
                        // surcharge: a percent discount is 0 and an amount surcharge is 3.
                        Receipt.ElzabdrModule.Elzabdr.ReceiptEndEx(discountSurcharge.amount, Convert.ToInt32(!discountSurcharge.isPercentage) + 2 * Convert.ToInt32(!discountSurcharge.isDiscount));
                    }
                    else
                    {
                        Receipt.ElzabdrModule.Elzabdr.ReceiptEnd(0);
                    }
                }

                // The success report carries the same receipt number and unique number that a
                // failure report would.
                report = new Report(0, "", false, Tuple.Create("type", "receipt"), Tuple.Create("receipt_number", receiptNumber.ToString()), Tuple.Create("unique_number", uniqueNumber));
            }
            catch (ElzabdrException e)
            {
                // Error 112 (0x70) is reported as a need to refill paper.
                report = new Report(e.errorNumber, e.Message, e.errorNumber == 112, Tuple.Create("type", "receipt"), Tuple.Create("receipt_number", receiptNumber.ToString()), Tuple.Create("unique_number", uniqueNumber));
                throw e;
            }
        }

        public override List<string> GetReceiptInputFileLines(Connection connection = null)
        {
            // The connection line comes first if a connection is given, then "EJ" for a
            // journal-only receipt, then one line per element, including the empty lines of
            // elements that write nothing, and finally "ANULUJ" for a cancelled receipt. Pauses
            // and the end discount are not written.
            List<string> receiptInputFileLines = new List<string>();

            if (connection != null) {
                receiptInputFileLines.Add(connection.GetReceiptInputFileLine());
            }

            if (onlyToEJ) {
                receiptInputFileLines.Add("EJ");
            }
            foreach (ReceiptElements.IReceiptElement receiptElement in listOfElements) {
                receiptInputFileLines.Add(receiptElement.GetReceiptInputFileLine());
            }
            if (cancel) {
                receiptInputFileLines.Add("ANULUJ");
            }
            return receiptInputFileLines;
        }
    }
}
