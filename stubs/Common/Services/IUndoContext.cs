// Plain stand-in of the host workbench: undo contexts and transactions.
using System;
using System.Collections.Generic;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Common.Services
{
    /// <summary>An undo scope spanning several contexts.</summary>
    public interface IUndoContext : IDisposable
    {
        void AddContext(IContext context);

        void RemoveContext(IContext context);
    }

    /// <summary>Creates undo contexts.</summary>
    public interface IUndoContextCreateService
    {
        IUndoContext CreateUndoContext(bool enabled);
    }

    /// <summary>Something transactions are opened on.</summary>
    public interface ITransactionHost
    {
    }

    /// <summary>Creates UndoContext objects.</summary>
    public class UndoContextCreateService : IUndoContextCreateService
    {
        public IUndoContext CreateUndoContext(bool enabled)
        {
            return new UndoContext(enabled);
        }
    }

    /// <summary>An undo context; also the host of the transactions opened for its contexts.</summary>
    public class UndoContext : IUndoContext, ITransactionHost
    {
        private readonly List<IContext> contexts = new List<IContext>();

        public UndoContext(bool enabled)
        {
        }

        public void AddContext(IContext context)
        {
            if (!contexts.Contains(context))
            {
                contexts.Add(context);
            }
        }

        public void RemoveContext(IContext context)
        {
            contexts.Remove(context);
        }

        public void Dispose()
        {
            contexts.Clear();
        }
    }

    /// <summary>
    /// Journals every store change from its creation on; Commit keeps the changes, Cancel or Dispose
    /// without Commit reverts them.
    /// </summary>
    public class UtahTransaction : IDisposable
    {
        private List<Action> frame;

        /// <summary>Opens a transaction; the name and the host (may be null) are not needed by the stand-in.</summary>
        public UtahTransaction(string name, ITransactionHost host)
        {
            frame = HmiJournal.Begin();
        }

        public void Commit()
        {
            if (frame != null)
            {
                HmiJournal.Commit(frame);
                frame = null;
            }
        }

        public void Cancel()
        {
            if (frame != null)
            {
                HmiJournal.Rollback(frame);
                frame = null;
            }
        }

        public void Dispose()
        {
            Cancel();
        }
    }
}
