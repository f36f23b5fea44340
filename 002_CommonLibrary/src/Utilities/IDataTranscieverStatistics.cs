/*
 * Combines overall transfer statistics with separate receive and transmit statistics objects.
 */
namespace CommonLibrary.Utilities
{
    public interface IDataTranscieverStatistics : IDataTransferStatistics, IDataTransfer
    {
        DataTransferStatistics RxData { get; }

        DataTransferStatistics TxData { get; }
    }
}
