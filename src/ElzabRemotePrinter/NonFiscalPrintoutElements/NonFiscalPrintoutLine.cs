/*
 * Holds one text line of a non-fiscal printout with its alignment and its wide and large flags.
 * SendToPrinter passes them to Elzabdr.AddUniversalNonFiscalPrintoutLine, with the text converted
 * by SalesDocument.ToCurrentCodePage and each flag sent as 0 or 1.
 */
using Receipt.ElzabdrModule;
using Receipt;

namespace ElzabRemotePrinter.NonFiscalPrintoutElements
{
    class NonFiscalPrintoutLine : INonFiscalPrintoutElement
    {
        /// <summary>
        /// The numeric values are passed to the printer call as they stand, so TO_LEFT is sent as
        /// 1.
        /// </summary>
        public enum Alignment : int
        {
            TO_LEFT = 1,
            CENTER = 2,
            TO_RIGHT = 3
        }

        private string text;
        private Alignment alignment;
        private bool isWide;
        private bool isLarge;

        public NonFiscalPrintoutLine(string text, Alignment alignment = Alignment.TO_LEFT, bool isWide = false, bool isLarge = false)
        {
            this.text = text;
            this.alignment = alignment;
            this.isWide = isWide;
            this.isLarge = isLarge;
        }

        /// <summary>
        /// In this integer form the alignment is cast without a range check, and any non-zero flag
        /// becomes true, so an isWide of 2 counts as wide.
        /// </summary>
        public NonFiscalPrintoutLine(string text, int alignment, int isWide, int isLarge)
        {
            this.text = text;
            this.alignment = (Alignment)alignment;
            this.isWide = System.Convert.ToBoolean(isWide);
            this.isLarge = System.Convert.ToBoolean(isLarge);
        }

        public void SendToPrinter()
        {
            Elzabdr.AddUniversalNonFiscalPrintoutLine(SalesDocument.ToCurrentCodePage(text),
                                                                (int)alignment,
                                                                System.Convert.ToInt32(isWide),
                                                                System.Convert.ToInt32(isLarge));
        }


        public string GetReceiptInputFileLine()
        {
            return "";
        }

    }
}
