/*
 * Declares a disposable, change-notifying server contract with start, stop, running-state and
 * option-loading members.
 */
using System;
using System.ComponentModel;

namespace CommonLibrary.Servers
{
    public interface IInformationServer : IDisposable, INotifyPropertyChanged
    {
        bool IsRunning { get; }

        void Start();

        void Stop();

        void LoadOptionSettings();
    }
}
