/*
 * Exception for errors reported by the Elzabdr library. When built from an error number, it asks
 * ImportedMethods.pErrMessage for the matching text and returns that text as Message.
 */
using System;
using System.Text;
using Receipt.ElzabdrModule;

namespace Receipt
{
    [Serializable]
    public class ElzabdrException : Exception
    {
        private string mess;

        public int errorNumber { get; private set; }
        public ElzabdrException()
        {
        }

        /// <summary>
        /// Only the error-number constructor fills mess, so the other constructors fall back to the
        /// base message.
        /// </summary>
        public override string Message 
        {
            get
            {
                if (mess != null)
                {
                    return mess;
                }
                else
                {
                    return base.Message;
                }
            }
        }

        public ElzabdrException(int errorNo)
        {
            errorNumber = errorNo;
            // A 255-character buffer is handed to pErrMessage to be filled with the description.
            StringBuilder errMessage = new StringBuilder(255);
            ImportedMethods.pErrMessage(errorNo, errMessage);
            mess = errMessage.ToString();
        }

        public ElzabdrException(string message)
            : base(message)
        {
        }

        public ElzabdrException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
