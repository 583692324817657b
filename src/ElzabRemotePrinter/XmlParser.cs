/*
 * Turns a command XML document into one operation object for the printer. GetOperation walks the
 * children of the root command element, skips printer_id, and builds a receipt, invoice,
 * non-fiscal printout, daily report or unique-number read from the single operation element it
 * finds. The builders fill a document through AddElement in a fixed order: items, packages,
 * payments, then additional lines. Elements of one kind therefore stay together whatever their
 * order in the XML. Required values are read directly and throw when missing, while optional ones
 * sit in empty catch blocks that keep the default.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Receipt;
using Receipt.ReceiptElements;
using ElzabRemotePrinter.NonFiscalPrintoutElements;

namespace ElzabRemotePrinter
{
    class XmlParser
    {
        /// <summary>
        /// Reads the text of command/printer_id. If the element is missing or empty,
        /// SelectSingleNode or FirstChild gives null and the call throws NullReferenceException.
        /// </summary>
        public static string GetPrinterId(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.SelectSingleNode("command/printer_id").FirstChild.Value;
        }

        public static IOperationOnPrinter GetOperation(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            var command = doc.SelectSingleNode("command");
            IOperationOnPrinter result = null;
            // Every child node counts here, so an XML comment inside command also reaches the
            // default case and is rejected as an unknown operation.
            foreach (XmlNode node in command.ChildNodes)
            {
                // Once an operation is stored, only printer_id may follow. A second operation
                // element, such as a receipt after an invoice, throws, so each command yields one
                // operation.
                if (result != null)
                {
                    switch (node.Name)
                    {
                        case "printer_id":
                            break;
                        case "receipt":
                        case "invoice":
                        case "daily_report":
                        case "non_fiscal_printout":
                        case "read_unique_number":
                            throw new Exception("Too many operations in one command");
                        default:
                            throw new Exception("Unknown operation \"" + node.Name + "\".");
                    }
                }
                // printer_id is skipped here too, so it may come before or after the operation
                // element.
                switch (node.Name)
                {
                    case "receipt":
                        result = GetReceipt(node);
                        break;
                    case "invoice":
                        result = GetInvoice(node);
                        break;
                    case "non_fiscal_printout":
                        result = GetNonFiscalPrintout(node);
                        break;
                    case "daily_report":
                        result = PrintDailyReport(node);
                        break;
                    case "read_unique_number":
                        result = new Receipt.ReadUniqueNumber();
                        break;

                    default:
                        throw new Exception("Unknown operation \"" + node.Name + "\".");
                    case "printer_id":
                        break;
                }
            }
            // A command that holds only printer_id, or nothing at all, ends here.
            if (result == null)
            {
                throw new Exception("No operations in the command");
            }
            return result;
        }

        /// <summary>
        /// force is optional. A missing or empty element, or text Convert.ToBoolean cannot read
        /// such as "yes", leaves it false; "True" and "false" are read in any letter case.
        /// </summary>
        private static Receipt.OperationsOnPrinter.DailyReport PrintDailyReport(XmlNode node)
        {
            bool force = false;
            try 
	        {
                force = Convert.ToBoolean(node.SelectSingleNode("force").FirstChild.Value);
	        }
            catch {}
            return new Receipt.OperationsOnPrinter.DailyReport(force);
            
        }

        /// <summary>
        /// The receipt gets all items, then packages, payments and additional lines, each group in
        /// document order. Last comes an optional purchaser NIP, which is skipped when
        /// purchaser_nip is missing or empty or when creating it throws.
        /// </summary>
        private static SingleReceipt GetReceipt(XmlNode node)
        {
            SingleReceipt receipt = new SingleReceipt();
            GetArticlesFromNode(receipt, node);
            GetPackagesFromNode(receipt, node);
            GetPaymentsFromNode(receipt, node);
            GetAdditionalLinesFromNode(receipt, node);
            try {
                receipt.AddElement(new PurchaserNIP(node.SelectSingleNode("purchaser_nip").FirstChild.Value));
            }
            catch{}

            return receipt;
        }

        /// <summary>
        /// Line and qr children are added as they are met, so their XML order is kept. Any other
        /// child, comments included, throws.
        /// </summary>
        private static NonFiscalPrintout GetNonFiscalPrintout(XmlNode node)
        {
            NonFiscalPrintout document = new NonFiscalPrintout();

            foreach (XmlNode i in node.ChildNodes)
            {
                switch (i.Name)
                {
                    case "line":
                        GetLineFromNode(document, i);
                        break;
                    case "qr":
                        GetQRCodeFromNode(document, i);
                        break;
                    default:
                        throw new Exception("Unknown nonfiscal printout element: \"" + i.Name + "\"");
                }
            }
            return document;
        }

        /// <summary>
        /// number is the only required field; a missing or empty number element throws
        /// NullReferenceException before anything else is read.
        /// </summary>
        private static SingleInvoice GetInvoice(XmlNode node)
        {
            string invoice_number = node.SelectSingleNode("number").FirstChild.Value;

            String purchaser_signature = "";
            String seller_signature = "";
            List<String> purchaser_name = new List<String>();
            List<String> seller_name = new List<String>();
            String invoiceType = "";
            int numOfCopies = 1;
            String paymentDeadlineDate = "";
            String paymentForm = "";
            bool printSignatureFields = true;


            try { purchaser_signature = node.SelectSingleNode("purchaser_signature").FirstChild.Value; }
            catch { }

            try { seller_signature = node.SelectSingleNode("seller_signature").FirstChild.Value; }
            catch { }


            // Each line child adds one name line. An empty line element throws inside the loop,
            // which stops collection there but keeps the lines already added. SingleInvoice pads
            // the list to six entries and reads only entries 0 to 5.
            try { foreach (XmlNode i in node.SelectSingleNode("purchaser_data").SelectNodes("line"))
                    purchaser_name.Add(i.FirstChild.Value); }
            catch { }

            try { foreach (XmlNode i in node.SelectSingleNode("seller_data").SelectNodes("line"))
                    seller_name.Add(i.FirstChild.Value); }
            catch { }


            try { invoiceType = node.SelectSingleNode("type").FirstChild.Value; }
            catch { }

            // copies must be a plain integer for Int32.Parse: "2" gives 2, while a missing value
            // or "2.0" keeps 1.
            try { numOfCopies = Int32.Parse(node.SelectSingleNode("copies").FirstChild.Value); }
            catch { }

            try { paymentForm = node.SelectSingleNode("payment_form").FirstChild.Value; }
            catch { }

            try { paymentDeadlineDate = node.SelectSingleNode("payment_date").FirstChild.Value; }
            catch { }

            // Signature fields stay on unless print_signature_fields holds text that
            // Convert.ToBoolean reads as false.
            try { printSignatureFields = Convert.ToBoolean(node.SelectSingleNode("print_signature_fields").FirstChild.Value); }
            catch { }

            
            // The invoice is created with its header first and only then filled with the same
            // element groups, in the same order, as a receipt.
            SingleInvoice invoice = new SingleInvoice(invoice_number, invoiceType, seller_name, seller_signature, purchaser_name, purchaser_signature, paymentDeadlineDate, paymentForm, printSignatureFields, numOfCopies);
            GetArticlesFromNode(invoice, node);
            GetPackagesFromNode(invoice, node);
            GetPaymentsFromNode(invoice, node);
            GetAdditionalLinesFromNode(invoice, node);

            return invoice;
        }

        /// <summary>
        /// Each item must have name, price and tax_rate; a missing one throws and stops the whole
        /// parse. quantity, is_correction and unit are optional.
        /// </summary>
        private static void GetArticlesFromNode(SalesDocument document, XmlNode node)
        {
            foreach (XmlNode i in node.SelectNodes("item"))
            {
                String name;
                int price;
                int quantity = 1;
                int quantityPrec = 0;
                int taxCode;
                bool isCorrection = false;
                String unit = "szt.";

                name = i.SelectSingleNode("name").FirstChild.Value;
                price = SalesDocument.GetQuantityFromString(i.SelectSingleNode("price").FirstChild.Value);
                // A price has at most two decimals and is counted in grosze, so "12,5" gives 1250
                // too.
                if (SalesDocument.GetPrecisionFromString(i.SelectSingleNode("price").FirstChild.Value) > 2) // price precision cannot be greater than 2
                {
                    throw new Exception("Wrong price");
                }
                // The scale factor is 10 to the power of the missing decimals: "12" gives 12 times
                // 100, "12.3" gives 123 times 10, and "12.34" gives 1234 times 1.
                price *= (int)Math.Pow(10, 2 - SalesDocument.GetPrecisionFromString(i.SelectSingleNode("price").FirstChild.Value));
                // A tax_rate that starts with a digit is parsed whole, so "2" gives 2. Otherwise
                // only its first letter counts, with A as 1, B as 2 and so on in either case, so
                // "b" gives 2.
                if (Char.IsDigit(i.SelectSingleNode("tax_rate").FirstChild.Value[0]))
                {
                    taxCode = Int32.Parse(i.SelectSingleNode("tax_rate").FirstChild.Value);
                }
                else
                {
                    taxCode = Char.ToUpper(i.SelectSingleNode("tax_rate").FirstChild.Value[0]) - 65 + 1;
                }
                
                try 
	            {	        
                    // Quantity keeps its decimals as a separate precision instead of being scaled,
                    // so "1,5" gives quantity 15 with precision 1. A missing or unreadable value
                    // leaves quantity 1 with precision 0.
                    quantity = SalesDocument.GetQuantityFromString(i.SelectSingleNode("quantity").FirstChild.Value);
                    quantityPrec = SalesDocument.GetPrecisionFromString(i.SelectSingleNode("quantity").FirstChild.Value);
	            }
	            catch 
	            {
	            }
                try 
	            {
                    isCorrection = Convert.ToBoolean(i.SelectSingleNode("is_correction").FirstChild.Value);
	            }
	            catch
	            {
	            }

                try 
	            {
                    unit = i.SelectSingleNode("unit").FirstChild.Value;
	            }
	            catch
	            {
	            }

                document.AddElement(new ReceiptItem(name, price, quantity, isCorrection, taxCode, 0, quantityPrec, unit));
            }
        }


        private static void GetPaymentsFromNode(SalesDocument document, XmlNode node)
        {
            // Payments are numbered from 1 in document order, and each FillPayment gets its
            // number.
            int number = 0;

            foreach (XmlNode payment in node.SelectNodes("payment"))
            {
                number++;
                String name;
                int value;
                name = payment.SelectSingleNode("name").FirstChild.Value;
                value = SalesDocument.GetQuantityFromString(payment.SelectSingleNode("value").FirstChild.Value);
                // Same two-decimal rule as prices, e.g. "10.00" and "10" give 1000.
                if (SalesDocument.GetPrecisionFromString(payment.SelectSingleNode("value").FirstChild.Value) > 2) // price precision cannot be greater than 2
                {
                    throw new Exception("Wrong value");
                }
                value *= (int)Math.Pow(10, 2 - SalesDocument.GetPrecisionFromString(payment.SelectSingleNode("value").FirstChild.Value));

                document.AddElement(new FillPayment(number, name, value, 0));
            }
        }

        /// <summary>
        /// text is required; align, wide and large are optional and default to left, not wide and
        /// not large.
        /// </summary>
        private static void GetLineFromNode(NonFiscalPrintout document, XmlNode i)
        {
            String text;
            String alignment = "left";
            bool isWide = false;
            bool isLarge = false;
            NonFiscalPrintoutLine.Alignment align = NonFiscalPrintoutLine.Alignment.TO_LEFT;

            text = i.SelectSingleNode("text").FirstChild.Value;
            // A missing or empty align leaves the line left-aligned; an unknown one is an error.
            try
            {
                alignment = i.SelectSingleNode("align").FirstChild.Value;
                switch (alignment)
                {
                    case "left":
                        align = NonFiscalPrintoutLine.Alignment.TO_LEFT;
                        break;
                    case "right":
                        align = NonFiscalPrintoutLine.Alignment.TO_RIGHT;
                        break;
                    case "center":
                        align = NonFiscalPrintoutLine.Alignment.CENTER;
                        break;
                    default:
                        throw new Exception("Unknown alignment \"" + alignment + "\"");
                }
            }
            catch (NullReferenceException)
            {

            }

            // wide and large accept what Convert.ToBoolean reads, such as "true"; anything else
            // keeps false.
            try
            {
                isWide = Convert.ToBoolean(i.SelectSingleNode("wide").FirstChild.Value);
            }
            catch
            {

            }

            try
            {
                isLarge = Convert.ToBoolean(i.SelectSingleNode("large").FirstChild.Value);
            }
            catch
            {

            }

            document.AddElement(new NonFiscalPrintoutLine(text, align, isWide, isLarge));
        }

        private static void GetQRCodeFromNode(NonFiscalPrintout document, XmlNode i)
        {
            String text;
            text = i.SelectSingleNode("text").FirstChild.Value;

            document.AddElement(new NonFiscalPrintoutQRCode(text));
        }

        /// <summary>
        /// Unlike items, quantity here is a whole number read by Int32.Parse, so "1,5" fails and
        /// keeps 1. number and price are required, and price uses the same two-decimal scaling as
        /// items.
        /// </summary>
        private static void GetPackagesFromNode(SalesDocument document, XmlNode node)
        {
            foreach (XmlNode i in node.SelectNodes("package"))
            {
                int number;
                int price;
                bool isReturn = false;
                int quantity = 1;

                number = Int32.Parse(i.SelectSingleNode("number").FirstChild.Value);
                price = SalesDocument.GetQuantityFromString(i.SelectSingleNode("price").FirstChild.Value);
                if (SalesDocument.GetPrecisionFromString(i.SelectSingleNode("price").FirstChild.Value) > 2) // price precision cannot be greater than 2
                {
                    throw new Exception("Wrong price");
                }
                price *= (int)Math.Pow(10, 2 - SalesDocument.GetPrecisionFromString(i.SelectSingleNode("price").FirstChild.Value));

                try
                {
                    isReturn = Convert.ToBoolean(i.SelectSingleNode("return").FirstChild.Value);
                }
                catch
                {
                }
                try
                {
                    quantity = Int32.Parse(i.SelectSingleNode("quantity").FirstChild.Value);
                }
                catch
                {
                }


                // The return flag is passed negated as the first argument, so a package that is
                // not a return is passed true.
                document.AddElement(new PackageItem(!isReturn, number, quantity, price));
            }
        }

        /// <summary>
        /// Each additional_line needs a text child; the lines are added in document order after
        /// items, packages and payments.
        /// </summary>
        private static void GetAdditionalLinesFromNode(SalesDocument document, XmlNode node)
        {
            foreach (XmlNode i in node.SelectNodes("additional_line"))
            {
                String text;
                text = i.SelectSingleNode("text").FirstChild.Value;

                document.AddElement(new AdditionalLine(text));
            }
        }
    }
}
