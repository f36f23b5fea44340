/*
 * Defines a disposable, change-notifying event logger with a path, a delimiter and a folder size
 * limit. It exposes verbose and concise DataTable views and writes lines with an optional trace
 * flag. An event is raised as lines are added.
 */
using System;
using System.ComponentModel;
using System.Data;

namespace CommonLibrary.Utilities
{
    public interface IEventLogger : IDisposable, INotifyPropertyChanged
    {
        event EventHandler<EventLineAddedEventArgs> EventLineAdded;

        bool LoggingEnabled { get; set; }

        bool IsLogging { get; }

        string Path { get; set; }

        char Delimiter { get; }

        int FolderSizeLimit { get; }

        DataTable TableVerbose { get; }

        DataTable TableConcise { get; }

        #region Methods

        void Start();

        void Stop();

        void WriteLine(string line);

        void WriteLine(string line, bool trace);

        void LoadOptionSettings();

        void SaveOptionSettings();

        #endregion
    }
}
