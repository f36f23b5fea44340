using System.ComponentModel;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Logs property changes of the devices it subscribes to; each SubscribeDeviceEvents call
    /// should be paired with an UnsubscribeDeviceEvents for the same object.
    /// </summary>
    public interface IDeviceEventLogger : IEventLogger
    {
        #region Methods

        /// <summary>
        ///     Subscribes to the event logger.
        /// </summary>
        /// <param name="value">The object with the events to log.</param>
        void SubscribeDeviceEvents(INotifyPropertyChanged value);

        /// <summary>
        ///     Unsubscribes from the event logger.
        /// </summary>
        /// <param name="value">The object with the events to log.</param>
        void UnsubscribeDeviceEvents(INotifyPropertyChanged value);

        #endregion
    }
}
