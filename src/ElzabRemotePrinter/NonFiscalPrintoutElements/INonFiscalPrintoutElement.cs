namespace ElzabRemotePrinter.NonFiscalPrintoutElements
{
    /// <summary>
    /// Each element of a non-fiscal printout can both print itself and produce its own line for the
    /// receipt input file.
    /// </summary>
    interface INonFiscalPrintoutElement
    {
        void SendToPrinter();

        string GetReceiptInputFileLine();
    }
}
