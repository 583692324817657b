/*
 * Extends the printer-operation contract with payment and value, set together by setSummary and
 * read separately, plus two parameterless setters.
 */
namespace Receipt.OperationsOnPrinter
{
    internal interface IValuation : IOperationOnPrinter
    {
        void setSummary(int payment, int value);

        void setIsFirst();

        void setIsPartOfPrescription();

        int getValue();

        int getPayment();
    }
}
