using System.Xml.Linq;

namespace Receipt
{
    /// <summary>
    /// One command for the printer: it is sent, then gives its report and its XML answer (null when
    /// it has none).
    /// </summary>
    internal interface IOperationOnPrinter
    {
        void SendToPrinter();

        Report GetReport();

        XElement GetXmlAnswer();
    }
}
