namespace Receipt
{
    /// <summary>
    /// A link to the printer: Connect before the commands, Disconnect after them.
    /// </summary>
    public interface IConnect
    {
        void Connect();

        void Disconnect();

        string GetReceiptInputFileLine();
    }
}
