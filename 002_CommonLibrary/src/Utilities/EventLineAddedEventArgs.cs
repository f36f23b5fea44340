using System;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Raised by an event logger when it has added a line to its log.
    /// </summary>
    public class EventLineAddedEventArgs : EventArgs
    {
    }
}
