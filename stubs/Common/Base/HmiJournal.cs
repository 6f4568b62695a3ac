// Plain stand-in of the host workbench: the journal of store changes behind undo transactions.
using System;
using System.Collections.Generic;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>
    /// Records, for every store change made while a transaction is open, the action that reverts it.
    /// A committed frame is kept by the enclosing frame; a rolled-back frame is reverted in reverse order.
    /// </summary>
    internal static class HmiJournal
    {
        private static readonly List<List<Action>> frames = new List<List<Action>>();
        private static int suspended;

        internal static void Record(Action undo)
        {
            if (suspended == 0 && frames.Count > 0)
            {
                frames[frames.Count - 1].Add(undo);
            }
        }

        internal static List<Action> Begin()
        {
            List<Action> frame = new List<Action>();
            frames.Add(frame);
            return frame;
        }

        internal static void Commit(List<Action> frame)
        {
            int index = frames.IndexOf(frame);
            if (index < 0)
            {
                return;
            }
            frames.RemoveAt(index);
            if (index > 0)
            {
                frames[index - 1].AddRange(frame);
            }
        }

        internal static void Rollback(List<Action> frame)
        {
            int index = frames.IndexOf(frame);
            if (index < 0)
            {
                return;
            }
            frames.RemoveAt(index);
            suspended++;
            try
            {
                for (int i = frame.Count - 1; i >= 0; i--)
                {
                    frame[i]();
                }
            }
            finally
            {
                suspended--;
            }
        }

        /// <summary>No recording until the returned object is disposed.</summary>
        internal static IDisposable Suspend()
        {
            suspended++;
            return new Resumer();
        }

        private sealed class Resumer : IDisposable
        {
            private bool done;

            public void Dispose()
            {
                if (!done)
                {
                    done = true;
                    suspended--;
                }
            }
        }
    }
}
