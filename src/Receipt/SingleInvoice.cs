/*
 * Prints an invoice. SendToPrinter reads the unique number, opens the invoice with its header and
 * sends each element in order, pausing where marked. It then closes the invoice by cancelling,
 * with a discount or surcharge, or plainly, each followed by PrintControl(0). The short
 * constructor makes a plain invoice with purchaser name lines and a NIP; the long one makes a
 * detailed invoice with seller and purchaser data, payment terms and copies. The same header and
 * elements can also be written as tab-separated input-file lines, ending with ANULUJ when the
 * invoice is cancelled.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Receipt.ReceiptElements;
using Receipt.ElzabdrModule;

namespace Receipt
{
    class SingleInvoice : SalesDocument
    {
        private string number;
        private string purchaserSignature;
        private string sellerSignature;
        private List<String> purchaserName;
        private List<String> sellerName;
        private string NIP;
        private string type;
        private Int32 numberOfCopies;
        /// <summary>
        /// Chooses between InvoiceBeginEx and InvoiceBegin and between the F2 and F header lines;
        /// fields that the other form never sets are not read.
        /// </summary>
        private bool isDetailed;

        private string paymentDeadline;
        private string paymentForm;
        private bool printSignatureFields;

        /// <summary>
        /// Plain invoice: sellerName stays null and is not used on this path. The caller's own list
        /// is padded with empty strings up to six entries, since the header reads entries 0 to 5.
        /// </summary>
        public SingleInvoice(string number, List<String> name, string NIP)
        {
            listOfElements = new List<IReceiptElement>();
            pauseCollection = new HashSet<Int32>();
            this.number = number;
            this.purchaserName = name;
            this.NIP = NIP;
            this.isDetailed = false;
            while (name.Count < 6)
                name.Add("");
            this.cancel = false;
        }

        /// <summary>
        /// Detailed invoice. Both name lists are padded in place to six entries so indexes 0 to 5
        /// exist, while longer lists keep their extra lines unused.
        /// </summary>
        public SingleInvoice(String number, String type, List<String> seller, String sellerSignature, List<String> purchaser, String purchaserSignature, String paymentDeadline, String paymentForm, Boolean printSignatureFields = true, Int32 numberOfCopies = 0)
        {
            listOfElements = new List<IReceiptElement>();
            pauseCollection = new HashSet<Int32>();
            this.number = number;
            this.printSignatureFields = printSignatureFields;
            this.purchaserName = purchaser;
            this.sellerName = seller;
            this.purchaserSignature = purchaserSignature;
            this.sellerSignature = sellerSignature;
            this.numberOfCopies = numberOfCopies;

            this.paymentDeadline = paymentDeadline;
            this.paymentForm = paymentForm;

            this.type = type;
            this.isDetailed = true;

            while (purchaserName.Count < 6)
                purchaserName.Add("");
            while (sellerName.Count < 6)
                sellerName.Add("");

            this.cancel = false;

        }

        public override void SendToPrinter()
        {
            String nUniNumber = "";

            try
            {
                // The unique number is read before anything is printed, so every report, the error
                // report included, can carry it. It stays empty if this read itself fails.
                nUniNumber = Elzabdr.ReadUniqueNumber();

                // An invoice with no elements prints nothing and is reported as a success.
                if (listOfElements.Count == 0)
                {
                    report = new Report(0, "", false, new[] { Tuple.Create("type", "invoice"), Tuple.Create("invoice_number", number), Tuple.Create("unique_number", nUniNumber) });
                    return;
                }

                // The detailed header converts each string with ToCurrentCodePage; the plain
                // header passes its strings as given.
                if (isDetailed)
                    Elzabdr.InvoiceBeginEx(SalesDocument.ToCurrentCodePage(number),
                                        SalesDocument.ToCurrentCodePage(type),
                                        numberOfCopies,
                                        System.Convert.ToInt32(printSignatureFields),
                                        SalesDocument.ToCurrentCodePage(sellerName[0]),
                                        SalesDocument.ToCurrentCodePage(sellerName[1]),
                                        SalesDocument.ToCurrentCodePage(sellerName[2]),
                                        SalesDocument.ToCurrentCodePage(sellerName[3]),
                                        SalesDocument.ToCurrentCodePage(sellerName[4]),
                                        SalesDocument.ToCurrentCodePage(sellerName[5]),
                                        SalesDocument.ToCurrentCodePage(sellerSignature),
                                        SalesDocument.ToCurrentCodePage(purchaserName[0]),
                                        SalesDocument.ToCurrentCodePage(purchaserName[1]),
                                        SalesDocument.ToCurrentCodePage(purchaserName[2]),
                                        SalesDocument.ToCurrentCodePage(purchaserName[3]),
                                        SalesDocument.ToCurrentCodePage(purchaserName[4]),
                                        SalesDocument.ToCurrentCodePage(purchaserName[5]),
                                        SalesDocument.ToCurrentCodePage(purchaserSignature),
                                        SalesDocument.ToCurrentCodePage(paymentDeadline),
                                        SalesDocument.ToCurrentCodePage(paymentForm));
                else
                    Elzabdr.InvoiceBegin(number,
                                        purchaserName[0],
                                        purchaserName[1],
                                        purchaserName[2],
                                        purchaserName[3],
                                        purchaserName[4],
                                        purchaserName[5],
                                        NIP);




                foreach (var element in listOfElements)
                {
                    // IndexOf finds the element's position, so a pause stored by
                    // AddPauseToCollection runs just before that element is sent.
                    if (pauseCollection.Contains(listOfElements.IndexOf(element)))
                    {
                        Pause();
                    }
                    element.SendToPrinter();
                }

                // Cancel takes precedence over a discount or surcharge; only one closing call is
                // made.
                if (cancel)
                {
                    Elzabdr.ReceiptCancel();
                    Elzabdr.PrintControl(0);
                }
                else if (discountSurcharge != null)
                {
                    // The mode adds 1 for an amount instead of a percentage and 2 for a surcharge,
                    // e.g. a percentage discount gives 0, an amount surcharge gives 3.
                    Elzabdr.ReceiptEndEx(discountSurcharge.amount, Convert.ToInt32(!discountSurcharge.isPercentage) + 2 * Convert.ToInt32(!discountSurcharge.isDiscount));
                    Elzabdr.PrintControl(0);
                }
                else
                {
                    Elzabdr.ReceiptEnd(0);
                    Elzabdr.PrintControl(0);
                }

                // The success report lists the type, the invoice number and the unique number read
                // at the start.
                report = new Report(0, "", false, new[] { Tuple.Create("type", "invoice"), Tuple.Create("invoice_number", number), Tuple.Create("unique_number", nUniNumber) });
            }
            catch (ElzabdrException ex)
            {
                // On a library error the report takes the error number and message, and sets
                // refillPaper when the number is 0x70; the exception then reaches the caller.
                report = new Report(ex.errorNumber, ex.Message, ex.errorNumber == 0x70, new[] { Tuple.Create("type", "invoice"), Tuple.Create("invoice_number", number), Tuple.Create("unique_number", nUniNumber) });
                throw ex;
            }

        }

        /// <summary>
        /// Returns the same lines as GetReceiptInputFileLines, under a name for invoices.
        /// </summary>
        public List<String> GetInvoiceInputFileLines(Connection connection = null)
        {
            return GetReceiptInputFileLines(connection);
        }

        /// <summary>
        /// Builds the file lines in printing order: an optional connection line, the header, one
        /// line per element, and ANULUJ at the end when cancelled.
        /// </summary>
        public override List<String> GetReceiptInputFileLines(Connection connection = null)
        {
            List<String> input = new List<String>();

            if (connection != null)
                input.Add(connection.GetReceiptInputFileLine());

            // Fields are tab-separated in the order the printer call takes them; a detailed invoice
            // has copies and the signature flag at the end.
            if (isDetailed)
                input.Add("F2" + '\t' + number + '\t' + type + '\t' + sellerName[0] + '\t' + sellerName[1] + '\t' + sellerName[2] + '\t' + sellerName[3] + '\t' + sellerName[4] + '\t' + sellerName[5] + '\t' + sellerSignature + '\t' + purchaserName[0] + '\t' + purchaserName[1] + '\t' + purchaserName[2] + '\t' + purchaserName[3] + '\t' + purchaserName[4] + '\t' + purchaserName[5] + '\t' + purchaserSignature + '\t' + paymentDeadline + '\t' + paymentForm + '\t' + numberOfCopies.ToString() + '\t' + System.Convert.ToInt32(printSignatureFields).ToString());
            else
                input.Add("F" + '\t' + number + '\t' + purchaserName[0] + '\t' + purchaserName[1] + '\t' + purchaserName[2] + '\t' + purchaserName[3] + '\t' + purchaserName[4] + '\t' + purchaserName[5] + '\t' + NIP);

            // Each element contributes one line, in the order it was added.
            foreach (IReceiptElement element in listOfElements)
            {
                input.Add(element.GetReceiptInputFileLine());
            }

            if (cancel)
            {
                input.Add("ANULUJ");
            }

            return input;
        }

    }
}
