/*
 * Base for receipts and invoices: it collects elements, marks pause points, and offers helpers
 * that turn decimal strings into whole numbers and convert text to the printer's code page.
 * Subclasses such as SingleInvoice create the element list and pause set, then print the elements
 * in order, raising PauseReceipt where a pause was marked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Receipt.ReceiptElements;
using Receipt.ElzabdrModule;

namespace Receipt
{
    class SalesDocument : IOperationOnPrinter
    {
        public Report report { get; protected set; }

        /// <summary>
        /// Both collections are left null here; subclass constructors must create them before
        /// AddElement or AddPauseToCollection is called.
        /// </summary>
        protected List<IReceiptElement> listOfElements;
        protected HashSet<int> pauseCollection;
        public DiscountSurcharge discountSurcharge { get; set; }
        public bool onlyToEJ { get; set; }
        public bool cancel { get; set; }

        public event System.Action PauseReceipt;

        public void AddElement(IReceiptElement element)
        {
            listOfElements.Add(element);
        }

        public virtual void SendToPrinter() { }

        public void AddPauseToCollection()
        {
            // Stores the current element count, so the pause fires before the next element added.
            // With three elements stored, the pause comes before the fourth.
            pauseCollection.Add(listOfElements.Count);
        }

        public void Pause()
        {
            // Without a handler attached to PauseReceipt there is nothing to wait for.
            PauseReceipt?.Invoke();
        }

        /// <summary>
        /// Drops the first comma, or the first dot when there is no comma, and parses the digits,
        /// so "12,50" gives 1250 and "3" gives 3. Null or unparsable text becomes a
        /// ReceiptException.
        /// </summary>
        public static Int32 GetQuantityFromString(String value)
        {
            char c = ',';
            try
            {
                if (!value.Contains(c))
                {
                    c = '.';
                    if (!value.Contains(c))
                    {
                        return Int32.Parse(value);
                    }
                }
                return Int32.Parse(value.Remove(value.IndexOf(c), 1));

            }
            catch (System.Exception e)
            {
                throw new ReceiptException("Can't parse passed value", e);
            }

        }

        public static string To1250(String notEncoded)
        {
            Byte[] myBufferChars = System.Text.Encoding.GetEncoding(1250).GetBytes(notEncoded);
            string result = System.Text.Encoding.Default.GetString(myBufferChars);
            return result;
        }

        public static string To852(String notEncoded)
        {
            Byte[] myBufferChars = System.Text.Encoding.GetEncoding(852).GetBytes(notEncoded);
            string result = System.Text.Encoding.Default.GetString(myBufferChars);
            return result;
        }

        /// <summary>
        /// Encodes the text as code page 1250, reads the bytes back through the system default
        /// encoding, and returns the result of passing that string to
        /// Elzabdr.ConvertCStringFromCP1250ToCodePage.
        /// </summary>
        public static String ToCurrentCodePage(String notEncoded)
        {
            Byte[] myBufferChars = System.Text.Encoding.GetEncoding(1250).GetBytes(notEncoded);

            return Elzabdr.ConvertCStringFromCP1250ToCodePage(System.Text.Encoding.Default.GetString(myBufferChars));
        }

        /// <summary>
        /// Counts the characters after the first comma or dot, so "12,50" gives 2 and "7" gives 0.
        /// </summary>
        public static Int32 GetPrecisionFromString(String value)
        {
            char c = ',';
            try
            {
                if (!value.Contains(c))
                {
                    c = '.';
                    if (!value.Contains(c))
                    {
                        return 0;
                    }
                }

                return value.Length - (value.IndexOf(c) + 1);

            }
            catch (System.Exception e)
            {
                throw new ReceiptException("Can't parse passed value", e);
            }
        }

        public virtual List<String> GetReceiptInputFileLines(Connection connection = null)
        {
            List<String> result = new List<String>();

            if (connection != null)
                result.Add(connection.GetReceiptInputFileLine());

            return result;
        }

        public Report GetReport()
        {
            // Builds a fresh report with error number 0 on each call.
            return new Report(0, "", false);
        }

        public XElement GetXmlAnswer()
        {
            return null;
        }
    }
}
