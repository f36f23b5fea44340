/*
 * Holds one snapshot of a file transfer and renders it in two forms: a comma-separated line, or a
 * Hashtable of strings. The snapshot covers the request method, the file name, whether the
 * transfer is active, its percent progress, its result and any exception. Every property has a
 * protected setter, so values come in through a constructor. Equality compares name, method,
 * result, activity and progress, and leaves the exception out.
 */
using System;

namespace CommonLibrary.Protocol
{
    //--------------------------------------------------------------------------
    public class FileTransferStatusType
    {
        /// <summary>
        /// Prefix for the trace messages that the members below write.
        /// </summary>
        const string className = "FileTransferStatusType";

        #region public properties

        /// <summary>
        /// Holds only the file-name part of the name passed to the full constructor. A default
        /// instance has String.Empty.
        /// </summary>
        public String Name { get; protected set; }
        public FileTransferRequestMethodTypes RequestMethod { get; protected set; }
        public FileTransferResultType Result { get; protected set; }
        public bool IsActive { get; protected set; }
        /// <summary>
        /// Stored as given; ToString appends a percent sign, so 40 prints as 40%.
        /// </summary>
        public Int32 Progress { get; protected set; }
        /// <summary>
        /// Left null by the default constructor. ToHashtable reports null as [no_exception], and
        /// equality ignores this property.
        /// </summary>
        public Exception FileTransferException { get; protected set; }
        #endregion

        #region constructors

        //-----------------------------
        public FileTransferStatusType()
        {
            String trace = "::FileTransferStatusType";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + trace);

            // These defaults also run before the body of the full constructor, which chains here
            // through this() and then overwrites each of them.
            Name = String.Empty;
            RequestMethod = FileTransferRequestMethodTypes.Null;
            Result = FileTransferResultType.Null;
            IsActive = false;
            Progress = 0;
        }
        //-----------------------------
        public FileTransferStatusType(FileTransferRequestMethodTypes requestMethod,
                                      String name = "",
                                      Boolean isActive = false,
                                      Int32 progress = 0,
                                      FileTransferResultType result = FileTransferResultType.Null,
                                      Exception exception = null) : this()

        {
            String trace = "::FileTransferStatusType";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + trace);

            // Only a non-empty name is cut down to its file part, so logs/report.txt becomes
            // report.txt. A null argument passes through unchanged, so Name ends up null rather
            // than String.Empty.
            if (!String.IsNullOrEmpty(name))
            {
                name = System.IO.Path.GetFileName(name);
            }
            Name = name;
            RequestMethod = requestMethod;
            Result = result;
            IsActive = isActive;
            Progress = progress;
            FileTransferException = exception;

        }

        #endregion

        #region ditto

        //-----------------------------
        public override String ToString()
        {
            // Both branches emit the same five fields and differ only in Active or NotActive. A
            // default instance prints Null,,NotActive,0%,Null.
            if (IsActive)
            {
                return (RequestMethod.ToString() + "," +
                        Name + "," +
                        "Active" + "," +
                        Progress.ToString() + "%," +
                        Result.ToString());
            }
            else
                return (RequestMethod.ToString() + "," +
                        Name + "," +
                        "NotActive" + "," +
                        Progress.ToString() + "%," +
                        Result.ToString());

        }

        //-----------------------------
        public System.Collections.Hashtable ToHashtable()
        {
            String trace = "::ToHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + trace);

            // Every value is stored as a string. The exception becomes its ToString text in square
            // brackets, or [no_exception] when there is none. The six keys are distinct, so no Add
            // call meets a duplicate key.
            System.Collections.Hashtable parameters = new System.Collections.Hashtable();
            parameters.Add("RequestMethod", RequestMethod.ToString());
            parameters.Add("Name", Name);
            parameters.Add("IsActive", IsActive.ToString());
            parameters.Add("Progress", Progress.ToString());
            parameters.Add("Result", Result.ToString());
            parameters.Add("FileTransferException",
                (FileTransferException == null ? "[no_exception]" :
                                        String.Format("[{0}]", FileTransferException.ToString())));

            return (parameters);
        }

        #endregion

        #region Equals

        //-----------------------------
        public override bool Equals(object obj)
        {
            // If parameter is null, return false.
            String trace = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + trace);

            if (obj == null)
            {
                return false;
            }

            // The as cast yields null for any object of another type, so such objects compare
            // unequal.
            FileTransferStatusType p = obj as FileTransferStatusType;
            if (p == null)
            {
                return false;
            }

            return equals(this, p);
        }
        //-----------------------------
        public virtual bool Equals(FileTransferStatusType value)
        {
            // If parameter is null, return false.
            String trace = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + trace);

            if (value == null)
            {
                return false;
            }
            return equals(this, value);
        }
        //-----------------------------
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        //-----------------------------
        bool equals(FileTransferStatusType a, FileTransferStatusType b)
        {
            String trace = "::equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + trace);

            // The null cases come first so the field checks below never dereference null. Reached
            // through either Equals overload, a is this and b is already non-null.
            if (Object.ReferenceEquals(a, null) && Object.ReferenceEquals(b, null))
            {
                return true;
            }

            if (Object.ReferenceEquals(a, null) || Object.ReferenceEquals(b, null))
            {
                return false;
            }

            // String != compares by value and is case-sensitive, so report.txt and Report.txt
            // differ.
            if (a.Name != b.Name)
            {
                return false;
            }

            if (a.RequestMethod != b.RequestMethod)
            {
                return false;
            }

            if (a.Result != b.Result)
            {
                return false;
            }

            if (a.IsActive != b.IsActive)
            {
                return false;
            }

            if (a.Progress != b.Progress)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
