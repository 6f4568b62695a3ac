using Siemens.Welrator.Hmi.Utah.Common.Services;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    /// <summary>
    /// Opens the undo transactions of the library pane.
    /// </summary>
    public static class TransactionString
    {
        /// <summary>
        /// Opens a transaction named after the label (e.g. "Item_Move") on the given host.
        /// Disposing it without Commit rolls the changes back.
        /// </summary>
        public static UtahTransaction CreateUtahTransaction(string label, ITransactionHost transactionHost)
        {
            return new UtahTransaction(label, transactionHost);
        }
    }
}
