/*
 * Exception raised by receipt code, for example when SalesDocument cannot parse a numeric string;
 * it wraps the original error.
 */
using System;

namespace Receipt
{
    [Serializable]
    public class ReceiptException : Exception
    {
        public ReceiptException()
        {
        }

        public ReceiptException(string message)
            : base(message)
        {
        }

        public ReceiptException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
