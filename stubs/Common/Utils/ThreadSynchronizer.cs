// Plain stand-in of the host workbench: the cross-thread dispatcher (the stand-in dispatches nothing across threads).
namespace Siemens.Welrator.Hmi.Utah.Common.Utils
{
    /// <summary>Suspends and resumes cross-thread dispatching to the current thread; nothing to do here.</summary>
    public static class ThreadSynchronizer
    {
        public static void DisableCurrentThread()
        {
        }

        public static void EnableCurrentThread()
        {
        }
    }
}
