using System;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    #region IContentControlStateChange

    /// <summary>
    /// Marks a content control that follows the state changes of its container.
    /// </summary>
    public interface IContentControlStateChange
    {
    }
    #endregion
}
