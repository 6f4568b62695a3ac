// Plain stand-in of the host workbench: the toolbars of a bar manager.
using System.Collections;

namespace Siemens.Welrator.Hmi.Utah.Framework.Resources
{
    /// <summary>The toolbars a WinCCBarManager holds.</summary>
    public class BarsCollection
    {
        private readonly ArrayList bars = new ArrayList();

        public int Count
        {
            get { return bars.Count; }
        }

        public ToolBarX this[int index]
        {
            get { return (ToolBarX)bars[index]; }
        }

        public int IndexOf(ToolBarX bar)
        {
            return bars.IndexOf(bar);
        }

        public void RemoveAt(int index)
        {
            bars.RemoveAt(index);
        }

        internal void Add(ToolBarX bar)
        {
            bars.Add(bar);
        }
    }
}
