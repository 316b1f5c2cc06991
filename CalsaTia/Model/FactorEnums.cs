/*
 * The codes an invoice keeps in Factor_Tbl.Result (its state at the tax service) and
 * Factor_Tbl.Subject (what it is), with the meanings ResultName and StatusName give them.
 */
namespace CalsaTia.Model
{
    public enum FactorResultEnum
    {
        HasError = -2,
        HasWarnning = -1,
        NoError = 1,
        SendSuccessfully = 2,
        NoSend = 3
    }

    public enum FactorSubjectEnum
    {
        Main = 1,
        Correction = 2,
        Deportation = 3,
        ReturnOfSale = 4
    }
}
