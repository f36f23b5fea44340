using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace CommonLibrary
{
    /// <summary>
    /// FTP를 이용하여 파일을 업로드 하기 위한 C# 클래스 
    /// </summary>
    public class FtpUpLoader : IFtpUpLoaderConfiguration, IDisposable
    {
        /// <summary>
        /// DEBUG STUFF!
        /// </summary>
        private const string className = "FtpUpLoader";

        /// <summary>
        /// 버퍼 사이즈
        /// </summary>
        private const int BUFFER_LENGTH = 2048;

        /// <summary>
        /// 파일 전송 상태를 알기 위해 사용하는 ManualResetEvent
        /// </summary>
        private ManualResetEvent waitObject;

        /// <summary>
        /// 업로드 진행 정도를 알기 위해 사용하는  event delegate 
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// 로컬 파일의 물리적 파일명 포함 경로
        /// </summary>
        public string LocalFilePath
        {
            get;
            set;
        }

        /// <summary>
        ///  리모트 파일의 가상 디렉토리
        /// </summary>
        public string RemoteDirectory
        {
            get;
            set;
        }

        /// <summary>
        ///  업로드된 리모트 파일명
        /// </summary>
        public string RemoteFileName
        {
            get;
            set;
        }

        /// <summary>
        /// 리모트 호스트 IP 주소
        /// </summary>
        public string RemoteIpAddress
        {
            get;
            set;
        }

        /// <summary>
        /// FTPWebRequest 인스턴스
        /// </summary>
        public FtpWebRequest Request
        {
            get;
            private set;
        }

        /// <summary>
        /// 파일 전송 상태의 정보를 포함하는 FtpState 인스턴스
        /// </summary>
        public FtpState State
        {
            get;
            private set;
        }

        /// <summary>
        /// 전송 목적지 경로를 나타내는 URI 객체
        /// </summary>
        public Uri TargetUri
        {
            get;
            private set;
        }

        /// <summary>
        /// FTP 서버 접속 사용자명
        /// </summary>
        public string UserName
        {
            get;
            set;
        }

        /// <summary>
        /// FTP 서버 접속 비밀번호
        /// </summary>
        public string Password
        {
            get;
            set;
        }

        /// <summary>
        /// IFtpUpLoaderConfiguration properties:
        /// </summary>
        public RequestCachePolicy DefaultCachePolicy
        {
            get;
            set;
        }

        public X509CertificateCollection ClientCertificates
        {
            get;
            set;
        }

        public bool EnableSsl
        {
            get;
            set;
        }

        public bool KeepAlive
        {
            get;
            set;
        }

        public IWebProxy Proxy
        {
            get;
            set;
        }

        public int ReadWriteTimeout
        {
            get;
            set;
        }

        public int Timeout
        {
            get;
            set;
        }

        public bool UseBinary
        {
            get;
            set;
        }

        public bool UsePassive
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor 파라메타 있음 버전
        /// </summary>
        /// <param name="remoteIpAddress">remote ip address</param>
        /// <param name="remoteDirectory">remote directory</param>
        /// <param name="configuration">FtpUpLoader custom configuration values</param>
        public FtpUpLoader(string remoteIpAddress, string remoteDirectory, FtpUpLoaderConfiguration configuration)
            : this()
        {
            string strMethodName = "::FtpUpLoader";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            // The configuration is applied before initializeRequest so that the first request is
            // built with these credentials and settings, not the defaults set by the protected
            // constructor.
            UpdateConfiguration(configuration);

            this.RemoteIpAddress = remoteIpAddress;
            this.RemoteDirectory = remoteDirectory;
            this.initializeRequest("ftp://" + this.RemoteIpAddress + this.RemoteDirectory);
        }

        /// <summary>
        /// Constructor 파라메타 있음 버전
        /// </summary>
        /// <param name="remoteIpAddress">remote ip address</param>
        /// <param name="remoteDirectory">remote directory</param>
        /// <param name="userName">remote user name</param>
        /// <param name="password">remote password</param>
        public FtpUpLoader(string remoteIpAddress, string remoteDirectory, string userName, string password)
            : this()
        {
            string strMethodName = "::FtpUpLoader";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            this.RemoteIpAddress = remoteIpAddress;
            this.RemoteDirectory = remoteDirectory;

            this.UserName = userName;
            this.Password = password;
            this.initializeRequest("ftp://" + RemoteIpAddress + RemoteDirectory);
        }

        /// <summary>
        /// Renames the file in this.RemoteDirectory named oldFileName to newFileName
        /// </summary>
        /// <param name="oldFileName">file to be renamed</param>
        /// <param name="newFileName">new name of the file</param>
        public void RenameTargetFile(string oldFileName, string newFileName)
        {
            string strMethodName = "::RenameTargetFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            //Check if the file to rename exists on the target.
            if (this.doesFileExistOnTarget(oldFileName) == false)
            {
                string message = "Failed to find file on remote machine. File (" + oldFileName + ") not found in the following directory: " + this.RemoteDirectory;
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + strMethodName + ": " + message);
                throw (new FileNotFoundException(message));
            }

            //The file exists, try to rename.
            try
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + strMethodName + ": Found file to rename: " + oldFileName);
                renameTargetFile(oldFileName, newFileName);
            }
            catch(Exception e)
            {
                string message = "Failed to delete file on remote machine. Exception: " + e.Message;
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + strMethodName + ": " + message);
                throw (new Exception(message));
            }
        }

        /// <summary>
        /// Deletes the file in this.RemoteDirectory named fileName.
        /// </summary>
        /// <param name="fileName">file to be deleted</param>
        public void DeletTargetFile(string fileName)
        {
            string strMethodName = "::DeletTargetFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            //Check if the file to delete exists on the target.
            if (this.doesFileExistOnTarget(fileName) == false)
            {
                string message = "Failed to find file on remote machine. File (" + fileName + ") not found in the following directory: " + this.RemoteDirectory;
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + strMethodName + ": " + message);
                throw (new FileNotFoundException(message));
            }

            //The file exists, try to delete it.
            try
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + strMethodName + ": Found file to delete: " + fileName);
                deletTargetFile(fileName);
            }
            catch(Exception e)
            {
                string message = "Failed to delete file on remote machine. Exception: " + e.Message;
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + strMethodName + ": " + message);
                throw (new Exception(message));
            }
        }

        /// <summary>
        /// Deletes the directory this.RemoteDirectory on the remote FTP server.
        /// </summary>
        /// <param name="checkIfDirectoryExists">true = list and log the directory contents before deleting it</param>
        public void DeletTargetDirectory(bool checkIfDirectoryExists = true)
        {
            string strMethodName = "::DeletTargetDirectory";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            //Check if the request directory exists first.
            if (checkIfDirectoryExists == true)
            {
                FileStruct[] fileStructs;

                fileStructs = this.listRemoteDirectory();
                Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + strMethodName + ": Found directory to delete: " + this.RemoteDirectory);
                foreach (FileStruct fileStruct in fileStructs)
                {
                    if (fileStruct.IsDirectory == true)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Critical, 8, "<DIR> " + fileStruct.Name + "," + fileStruct.Owner + "," + fileStruct.Flags + "," + fileStruct.CreateTime);
                    }
                    else
                        Debugging.TRACE_EVENT(TraceEventType.Critical, 8, fileStruct.Name + "," + fileStruct.Owner + "," + fileStruct.Flags + "," + fileStruct.CreateTime);
                }
            }

            //The directory exists, try to delete it.
            try
            {
                // Many FTP servers refuse RMD on a directory that still holds files. Any such
                // refusal is thrown as an Exception.
                deletTargetDirectory();
            }
            catch (Exception e)
            {
                string message = "Failed to delete directory on remote machine. Exception: " + e.Message;
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + strMethodName + ": " + message);
                throw (new Exception(message));
            }
        }

        /// <summary>
        /// 로컬 PC의 파일을 FTP(file transfer protocol)서버에  업로드(uploading)한다.
        /// </summary>
        /// <param name="option">Abort = do not upload the file; Overwrite = upload the file and overwrite any file of the same name on the remote server; Rename = rename the file and upload the file to the remote server.</param> 
        public void UpLoad(FileTransferOption option = FileTransferOption.Abort)
        {
            string strMethodName = "::UpLoad";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            //Has a valid local file path to an existing file been supplied?
            if (string.IsNullOrEmpty(this.LocalFilePath))
            {
                throw (new ArgumentNullException("LocalFilePath is null"));
            }
            //Has a remote file name been supplied? If not, use the local file name.
            if(string.IsNullOrEmpty(this.RemoteFileName))
            {
                this.RemoteFileName = Path.GetFileName(this.LocalFilePath);
            }

            //Check if file exists.
            if (doesFileExistOnTarget(this.RemoteFileName) == true)
            {
                // Abort returns without an error or exception, so the caller cannot tell a skipped
                // upload from a finished one except through the trace log.
                if (option == FileTransferOption.Abort)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + strMethodName + ": File exists, aborting: " + this.RemoteFileName);
                    return;
                }
                else if (option == FileTransferOption.Overwrite)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + strMethodName + ": File exists, deleting: " + this.RemoteFileName);
                    // The remote copy is deleted first, and the new file is then stored under the
                    // same name by the STOR below.
                    this.deletTargetFile(this.RemoteFileName);
                    Thread.Sleep(100);
                }
                else if (option == FileTransferOption.Rename)
                {
                    string newFileName = Path.GetFileNameWithoutExtension(this.RemoteFileName) + "-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + Path.GetExtension(this.RemoteFileName);
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + strMethodName + ": File exists, renaming: " + newFileName);
                    this.renameTargetFile(this.RemoteFileName, newFileName);
                    Thread.Sleep(100);
                }
            }

            // A new request is built for the transfer itself because doesFileExistOnTarget and the
            // delete or rename calls above each replace Request. An FtpWebRequest cannot be sent a
            // second time.
            this.initializeRequest("ftp://" + RemoteIpAddress + RemoteDirectory + this.RemoteFileName);

            Request.Method = "STOR";

            // Each transfer gets a state of its own: the event of a finished one stays set.
            State = new FtpState();
            State.Request = Request;
            State.LocalFilePath = LocalFilePath;

            //This object indicates whether the current upload operation is complete.
            waitObject = State.OperationComplete;
            // The upload runs as a chain of callbacks: endGetStreamCallback writes the file, then
            // endGetResponseCallback reads the server's reply. Every path through them sets
            // OperationComplete, on success or failure.
            Request.BeginGetRequestStream(endGetStreamCallback, State);

            //Wait for the upload to complete.
            waitObject.WaitOne();
            // WaitOne blocks the calling thread until a callback signals. Any exception caught on
            // the callback thread is stored in State and thrown again here, so the caller sees the
            // failure on its own thread.
            if (State.OperationException != null)
            {
                throw State.OperationException;
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + strMethodName + ": The operation completed - " + State.StatusDescription);
            }
        }

        /// <summary>
        /// Downloads the file this.RemoteFileName from this.RemoteDirectory to local file path this.LocalFilePath.
        /// </summary>
        /// <param name="option">Abort = do not download the file if a local file exists; Overwrite = delete the existing local file and download the file; Rename = copy the existing local file to a time-stamped name, delete it and download the file.</param>
        public void Download(FileTransferOption option = FileTransferOption.Abort)
        {
            string strMethodName = "::Download";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            //Has a valid local file path to an existing file been supplied?
            if (string.IsNullOrEmpty(this.LocalFilePath))
            {
                throw (new ArgumentNullException("LocalFilePath is null"));
            }
            //Has a remote file name been supplied? If not, use the local file name.
            if (string.IsNullOrEmpty(this.RemoteFileName))
            {
                // Same derivation as in UpLoad. The remote name is taken from the local path when
                // none was set.
                this.RemoteFileName = Path.GetFileName(this.LocalFilePath);
            }

            //Check if file exists.
            if (File.Exists(this.LocalFilePath) == true)
            {
                if (option == FileTransferOption.Abort)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + strMethodName + ": File exists, aborting: " + this.LocalFilePath);
                    return;
                }
                else if (option == FileTransferOption.Overwrite)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + strMethodName + ": File exists, deleting: " + this.LocalFilePath);
                    // The local file is removed first because File.OpenWrite in the download
                    // callback does not truncate an existing file. Bytes past the new length would
                    // otherwise remain.
                    File.Delete(this.LocalFilePath);
                    Thread.Sleep(100);
                }
                else if (option == FileTransferOption.Rename)
                {
                    string newFileName = Path.Combine(Path.GetDirectoryName(this.LocalFilePath), Path.GetFileNameWithoutExtension(this.LocalFilePath) + "-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + Path.GetExtension(this.LocalFilePath));
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + strMethodName + ": File exists, renaming: " + newFileName);
                    File.Copy(this.LocalFilePath, newFileName);
                    File.Delete(this.LocalFilePath);
                    Thread.Sleep(100);
                }
            }

            // The remote file's size is asked first: it is the total for the download's progress,
            // and Mono's RETR response leaves ContentLength at -1.
            this.initializeRequest("ftp://" + this.RemoteIpAddress + this.RemoteDirectory + this.RemoteFileName);
            Request.Method = WebRequestMethods.Ftp.GetFileSize;
            long remoteFileSize;
            using (FtpWebResponse response = (FtpWebResponse)Request.GetResponse())
            {
                remoteFileSize = response.ContentLength;
            }

            this.initializeRequest("ftp://" + this.RemoteIpAddress + this.RemoteDirectory + this.RemoteFileName);

            Request.Method = "RETR";

            // Each transfer gets a state of its own: the event of a finished one stays set.
            State = new FtpState();
            State.Request = Request;
            State.LocalFilePath = LocalFilePath;
            State.RemoteFileSize = remoteFileSize;

            //This object indicates whether the current download operation is complete.
            waitObject = State.OperationComplete;
            // For RETR the data arrives on the response stream, so the chain starts with
            // BeginGetResponse rather than a request stream.
            Request.BeginGetResponse(endDownloadGetStreamCallback, State);

            //Wait for the download to complete.
            waitObject.WaitOne();
            if (State.OperationException != null)
            {
                throw State.OperationException;
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + strMethodName + ": The operation completed - " + State.StatusDescription);
            }
        }

        /// <summary>
        /// 로컬 PC의 파일을 FTP(file transfer protocol)서버에  업로드(uploading)한다.
        /// </summary> 
        /// <param name="filePath">로컬 파일의 물리적 파일명 포함 경로</param> 
        public void UpLoad(string filePath)
        {
            string strMethodName = "::UpLoad";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            this.LocalFilePath = filePath;
            this.UpLoad(FileTransferOption.Abort);
        }

        /// <summary>
        /// Updates the configuration values for the Ftp upload
        /// </summary> 
        /// <param name="configuration">FtpUpLoader custom configuration values</param>
        public void UpdateConfiguration(FtpUpLoaderConfiguration configuration)
        {
            string strMethodName = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            this.ClientCertificates = configuration.ClientCertificates;
            this.DefaultCachePolicy = configuration.DefaultCachePolicy;
            this.EnableSsl = configuration.EnableSsl;
            this.KeepAlive = configuration.KeepAlive;
            this.Password = configuration.Password;
            this.Proxy = configuration.Proxy;
            this.ReadWriteTimeout = configuration.ReadWriteTimeout;
            this.Timeout = configuration.Timeout;
            this.UseBinary = configuration.UseBinary;
            this.UsePassive = configuration.UsePassive;
            this.UserName = configuration.UserName;

            // The request is rebuilt only when one already exists, so that the new settings reach
            // the current Request and TargetUri.
            if (Request != null && TargetUri != null)
                this.initializeRequest(TargetUri.AbsoluteUri);
        }

        /// <summary>
        /// Dispose operation.
        /// </summary>
        public void Dispose()
        {
            string strMethodName = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            // After Dispose, State is null, so UpLoad and Download cannot be called again on this
            // instance.
            if (this.waitObject != null)
            {
                this.waitObject.Dispose();
                this.waitObject = null;
            }

            if(this.Request != null)
            {
                this.Request = null;
            }

            if(this.State != null)
            {
                this.State = null;
            }

            if (this.TargetUri != null)
            {
                this.TargetUri = null;
            }
        }

        /// <summary>
        /// Converts this class to string
        /// </summary>
        public override string ToString()
        {
            string strMethodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            string result = string.Empty;
            result = result + "LocalFilePath=" + LocalFilePath;
            result = result + ", RemoteDirectory=" + RemoteDirectory;
            result = result + ", RemoteFileName=" + RemoteFileName;
            result = result + ", RemoteIpAddress=" + RemoteIpAddress;

            if (Request == null)
                result = result + ", Request=null";
            else
                result = result + ", Request={" + Request.ToString() + "}";

            if (State == null)
                result = result + ", State=null";
            else
                result = result + ", State={" + State.ToString() + "}";

            if (TargetUri == null)
                result = result + ", TargetUri=null";
            else
                result = result + ", TargetUri={" + TargetUri.ToString() + "}";

            result = result + ", UserName=" + this.UserName;
            result = result + ", Password=****";

            return result;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        protected FtpUpLoader()
        {
            string strMethodName = "::FtpUpLoader";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            LocalFilePath = string.Empty;
            RemoteDirectory = string.Empty;
            RemoteFileName = string.Empty;
            RemoteIpAddress = string.Empty;

            Request = null;
            // State must be non-null because UpLoad and Download write the request and local path
            // into it without checking.
            State = new FtpState(); //Need to set this to something!
            TargetUri = null;

            UserName = "";
            Password = "";

            // BypassCache makes every LIST, STOR and RETR go to the server instead of reusing a
            // cached response.
            DefaultCachePolicy = new RequestCachePolicy(RequestCacheLevel.BypassCache);
            ClientCertificates = new X509CertificateCollection();
            EnableSsl = false;
            KeepAlive = true;
            Proxy = null;
            // The defaults are in milliseconds: 300000 ms (5 minutes) for stream reads and writes,
            // and 100000 ms (100 seconds) for getting a response.
            ReadWriteTimeout = 300000;
            Timeout = 100000;
            UseBinary = true;
            UsePassive = true;
        }

        /// <summary>
        /// 업로드 안내 메시지 event에 전달하기 위한 receive funtion
        /// </summary>
        /// <param name="progressPercentage">progress 백분율</param>
        /// <param name="userState">저장 object</param>
        protected void OnProgressChanged(int progressPercentage, object userState)
        {
            string strMethodName = "::OnProgressChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            //Any event handlers?
            if (this.ProgressChanged != null)
            {
                //Fire off the event.
                this.ProgressChanged(this, new ProgressChangedEventArgs(progressPercentage, userState));
            }
        }

        /// <summary>
        /// 업로드를 시작할 때에 실행되는 callback method
        /// </summary>
        private void endGetStreamCallback(IAsyncResult ar)
        {
            string strMethodName = "::endGetStreamCallback";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            FtpState state = (FtpState)ar.AsyncState;

            try
            {
                // EndGetRequestStream throws here if the connection or login failed. The catch
                // below then records the error and releases the waiting caller.
                using (Stream requestStream = state.Request.EndGetRequestStream(ar))
                {
                    //Copy the file contents to the request stream.
                    const int bufferLength = BUFFER_LENGTH;
                    byte[] buffer = new byte[bufferLength];

                    int bytesRead = 0;
                    int bytesTotalRead = 0;
                    int prevProgress = -1;
                    using (FileStream fs = System.IO.File.OpenRead(state.LocalFilePath))
                    {
                        do
                        {
                            // The loop makes one last pass when Read returns 0. That pass writes
                            // zero bytes and adds nothing, then the loop ends.
                            bytesRead = fs.Read(buffer, 0, bufferLength);
                            requestStream.Write(buffer, 0, bytesRead);
                            bytesTotalRead += bytesRead;

                            //Update user about our progress.
                            double progress = ((double)bytesTotalRead / fs.Length);
                            // Adding 0.005 before scaling rounds to the nearest percent. For
                            // example, 1023 of 2048 bytes is 0.4995, which becomes 50.0 and is
                            // reported as 50.
                            progress = (progress + 0.005) * 100;
                            // An event fires only when the whole percent changes, so a large file
                            // raises at most about 101 events, not one per 2048-byte block.
                            if (prevProgress != (int)progress)
                            {
                                prevProgress = (int)progress;
                                this.OnProgressChanged((int)progress, null);
                            }
                        } while (bytesRead != 0);
                    }

                    Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + strMethodName + ": Writing " + bytesTotalRead + " bytes to the stream.");

                    //Close off the request stream.
                    requestStream.Close();
                }

                //Start an asynchronous get response operation next().
                state.Request.BeginGetResponse(endGetResponseCallback, state);
            }
            catch (Exception exception)
            {
                // OperationComplete must be set on failure as well, or UpLoad/Download would wait
                // forever.
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + strMethodName + ": Could not get the request stream.");
                state.OperationException = exception;
                state.OperationComplete.Set();
            }
        }

        /// <summary>
        /// 다운로드를 시작할 때에 실행되는 callback method
        /// </summary>
        private void endDownloadGetStreamCallback(IAsyncResult ar)
        {
            string strMethodName = "::endDownloadGetStreamCallback";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            FtpState state = (FtpState)ar.AsyncState;

            try
            {
                WebResponse resp = state.Request.EndGetResponse(ar);
                using (Stream requestStream = resp.GetResponseStream())
                {
                    //Copy the response stream to the local file.
                    const int bufferLength = BUFFER_LENGTH;
                    byte[] buffer = new byte[bufferLength];

                    int bytesTotalRead = 0;
                    int bytesRead = 0;
                    int prevProgress = -1;
                    using (FileStream fs = System.IO.File.OpenWrite(state.LocalFilePath))
                    {
                        do
                        {
                            bytesRead = requestStream.Read(buffer, 0, bufferLength);
                            if (bytesRead > 0)
                            {
                                fs.Write(buffer, 0, bytesRead);
                                bytesTotalRead += bytesRead;

                                //Update user about our progress.
                                double progress = ((double)bytesTotalRead / state.RemoteFileSize);
                                progress = (progress + 0.005) * 100;
                                if (prevProgress != (int)progress)
                                {
                                    prevProgress = (int)progress;
                                    this.OnProgressChanged((int)progress, null);
                                }
                            }
                        } while (bytesRead != 0);
                    }

                    Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + strMethodName + ": Writing " + bytesTotalRead + " bytes to the stream.");

                    //Close off the response stream.
                    requestStream.Close();
                }

                //Start an asynchronous get response operation next().
                state.Request.BeginGetResponse(endGetResponseCallback, state);
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + strMethodName + ": Could not get the request stream.");
                state.OperationException = exception;
                state.OperationComplete.Set();
            }
        }

        /// <summary>
        /// 업로드가 완료되면 실행되는 callback method
        /// </summary>
        private static void endGetResponseCallback(IAsyncResult ar)
        {
            string strMethodName = "::endGetResponseCallback";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            FtpState state = (FtpState)ar.AsyncState;
            try
            {
                // EndGetResponse throws if the server rejected the transfer. That error then
                // reaches the caller through OperationException.
                using (FtpWebResponse response = (FtpWebResponse)state.Request.EndGetResponse(ar))
                {
                    response.Close();
                    state.StatusDescription = response.StatusDescription;
                }

                //Signal the main application thread that 
                //the operation is heeding completion.
                state.OperationComplete.Set();
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + strMethodName + ": Error getting response.");
                state.OperationException = exception;
                state.OperationComplete.Set();
            }
        }

        /// <summary>
        /// Parses a remote directory listing into FileStruct items
        /// </summary>
        /// <param name="datastring">raw directory listing returned by the server</param>
        /// <returns>the files and directories in the listing, without "." and ".."</returns>
        private FileStruct[] getList(string datastring)
        {
            string strMethodName = "::getList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            List<FileStruct> listFiles = new List<FileStruct>();
            // Records are split on '\n' only, so a trailing '\r' stays on each line. The record
            // parsers remove it with Trim.
            string[] records = datastring.Split('\n');

            // The format is decided once, from the first record that matches either pattern, and
            // then applied to every record. If none match, the result is an empty array.
            FileListStyle _directoryListStyle = guessFileListStyle(records);
            foreach (string s in records)
            {
                // Blank records, such as the one after the final newline, are skipped.
                if (_directoryListStyle != FileListStyle.Unknown && s != "")
                {
                    FileStruct f = new FileStruct();
                    f.Name = "..";
                    switch (_directoryListStyle)
                    {
                        case FileListStyle.UnixStyle:
                            f = parseFileStructFromUnixStyleRecord(s);
                            break;
                        case FileListStyle.WindowsStyle:
                            f = parseFileStructFromWindowsStyleRecord(s);
                            break;
                    }
                    // "." and ".." entries are left out, so callers see only real children of the
                    // directory.
                    if (f.Name != "." && f.Name != "..")
                    {
                        listFiles.Add(f);
                    }
                }
            }

            return listFiles.ToArray();
        }

        /// <summary>
        /// Guess the FTP directory listing format
        /// </summary>
        private FileListStyle guessFileListStyle(string[] recordList)
        {
            string strMethodName = "::guessFileListStyle";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            foreach (string s in recordList)
            {
                // A Unix record starts with ten type and permission characters, for example
                // "drwxr-xr-x". The length must be over 10 before Substring(0, 10) is taken.
                if (s.Length > 10 && Regex.IsMatch(s.Substring(0, 10), "(-|d)(-|r)(-|w)(-|x)(-|r)(-|w)(-|x)(-|r)(-|w)(-|x)"))
                {
                    return FileListStyle.UnixStyle;
                }
                else if (s.Length > 8 && Regex.IsMatch(s.Substring(0, 8), "[0-9][0-9]-[0-9][0-9]-[0-9][0-9]"))
                {
                    return FileListStyle.WindowsStyle;
                }
            }
            return FileListStyle.Unknown;
        }

        /// <summary>
        /// Parsing windows style directory file items
        /// </summary>
        /// <param name="record">The remote file record from the serer.</param>
        /// <returns>FileStruct file object</returns>
        private FileStruct parseFileStructFromWindowsStyleRecord(string record)
        {
            string strMethodName = "::parseFileStructFromWindowsStyleRecord";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            FileStruct f = new FileStruct();
            try
            {
                // This expects a record like "01-15-21  03:04PM  <DIR>  logs" or "01-15-21
                // 03:04PM  1234 a.txt". The date is 8 characters and the time is 7.
                string processstr = record.Trim();
                string strdate = processstr.Substring(0, 8);
                processstr = processstr.Substring(8, processstr.Length - 8).Trim();
                string strtime = processstr.Substring(0, 7);
                processstr = processstr.Substring(7, processstr.Length - 7).Trim();
                DateTime dt;
                CultureInfo enUS = new CultureInfo("en-US");
                // The en-US culture is fixed so that the AM/PM marker parses the same way whatever
                // the machine's locale.
                if (!DateTime.TryParseExact(strdate + " " + strtime, "MM-dd-yy hh:mmtt", enUS,
                                DateTimeStyles.None, out dt))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + strMethodName + string.Format(": Remote file date/time format is not valid: [{0}]", strdate + " " + strtime));
                    // If the date cannot be parsed, a fixed fallback date is used so the entry is
                    // still listed instead of failing the whole listing.
                    dt = new DateTime(2020, 1, 1, 0, 0, 0);
                }
                f.CreateTime = dt;
                if (processstr.Substring(0, 5) == "<DIR>")
                {
                    f.IsDirectory = true;
                    processstr = processstr.Substring(5, processstr.Length - 5).Trim();
                }
                else
                {
                    // For a file, the size and the space after it are skipped. Everything left,
                    // spaces included, is the name.
                    int pos = processstr.IndexOf(' ') + 1;
                    processstr = processstr.Substring(pos, processstr.Length - pos);

                    f.IsDirectory = false;
                }
                f.Name = processstr;
            }
            catch (Exception ex)
            {
                // Any Substring or parse failure is reported as a FormatException that carries the
                // raw record, so that record can be found in logs.
                throw new FormatException(string.Format("Error parsing remote file record [{0}]", record), ex);
            }
            return f;
        }

        /// <summary>
        /// Parsing linux style directory file items
        /// </summary>
        /// <param name="record">The remote file record from the serer.</param>
        /// <returns>FileStruct file object</returns>
        private FileStruct parseFileStructFromUnixStyleRecord(string record)
        {
            string strMethodName = "::parseFileStructFromUnixStyleRecord";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            FileStruct f = new FileStruct();
            // This expects a record like "-rw-r--r-- 1 owner group 1234 Jan 15 10:30 a.txt".
            string processstr = record.Trim();
            f.Flags = processstr.Substring(0, 9);
            f.IsDirectory = (f.Flags[0] == 'd');
            // Substring(11) skips the ten permission characters and the space after them.
            processstr = (processstr.Substring(11)).Trim();
            // The link count is dropped here. Owner and group follow, then the size, which is
            // dropped below.
            cutSubstringFromStringWithTrim(ref processstr, ' ', 0);   //skip one part
            f.Owner = cutSubstringFromStringWithTrim(ref processstr, ' ', 0);
            f.Group = cutSubstringFromStringWithTrim(ref processstr, ' ', 0);
            cutSubstringFromStringWithTrim(ref processstr, ' ', 0);   //skip one part
            // The cut ends at the first space at or after index 8, which keeps a three-part date.
            // For example, "Jan 15 10:30 a.txt" yields "Jan 15 10:30", with the space at index 12.
            string createTimeStr = cutSubstringFromStringWithTrim(ref processstr, ' ', 8);
            DateTime _createTime = new DateTime();
            bool parsed = DateTime.TryParse(createTimeStr, out _createTime);
            // When TryParse fails, _createTime is DateTime.MinValue. The entry is still returned.
            if (!parsed)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + strMethodName + ": DateTime.TryParse failed.");
            }
            f.CreateTime = _createTime;
            // The name is the rest of the record, so names that contain spaces are kept whole.
            f.Name = processstr;   //Rest is name

            return f;
        }

        private string cutSubstringFromStringWithTrim(ref string s, char c, int startIndex)
        {
            string strMethodName = "::cutSubstringFromStringWithTrim";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            // The character must occur at or after startIndex. Otherwise IndexOf returns -1 and
            // Substring throws ArgumentOutOfRangeException.
            int pos1 = s.IndexOf(c, startIndex);
            string retString = s.Substring(0, pos1);
            // The separator and any spaces after it are removed, so consecutive calls step through
            // space-padded columns.
            s = (s.Substring(pos1)).Trim();
            return retString;
        }

        /// <summary>
        /// 생성자에서 초기화 해야하는 FtpWebRequest 전용 Method
        /// </summary>
        /// <param name="uri">전송 대상지의 경로</param>
        private void initializeRequest(string uri)
        {
            string strMethodName = "::initializeRequest";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            // Each call replaces TargetUri and Request. Any earlier request object is no longer
            // reachable through this instance.
            this.TargetUri = new Uri(uri);
            this.Request = ((FtpWebRequest)WebRequest.Create(TargetUri));

            this.Request.Credentials = new NetworkCredential(this.UserName, this.Password);
            this.Request.CachePolicy = this.DefaultCachePolicy;
            this.Request.ClientCertificates = this.ClientCertificates;
            this.Request.EnableSsl = this.EnableSsl;
            this.Request.KeepAlive = this.KeepAlive;
            this.Request.Proxy = this.Proxy;
            this.Request.ReadWriteTimeout = this.ReadWriteTimeout;
            this.Request.Timeout = this.Timeout;
            this.Request.UseBinary = this.UseBinary;
            // The usePassiveFtp environment variable, when set, overrides the UsePassive property.
            // Only "true", in any letter case, selects passive mode; any other non-empty value
            // selects active mode.
            string userPassive = System.Environment.GetEnvironmentVariable("usePassiveFtp");
            if (String.IsNullOrEmpty(userPassive))
                this.Request.UsePassive = this.UsePassive;
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + strMethodName + ": Using environment variable: Passive Ftp mode = " + userPassive);
                this.Request.UsePassive = userPassive.ToLower().Equals("true");
            }
        }

        /// <summary>
        /// Renames the file in this.RemoteDirectory named oldFileName to newFileName
        /// </summary>
        /// <param name="oldFileName">file to be renamed</param>
        /// <param name="newFileName">new name of the file</param>
        private void renameTargetFile(string oldFileName, string newFileName)
        {
            string strMethodName = "::renameTargetFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            //Rename the file on the remote server.
            try
            {
                string result = string.Empty;
                Debugging.TRACE_EVENT(TraceEventType.Start, 256, className + strMethodName + ": Renaming file: " + oldFileName);

                // The rename is sent against the old name's URI. RenameTo is the new name and is
                // resolved by the server.
                this.initializeRequest("ftp://" + RemoteIpAddress + RemoteDirectory + oldFileName);

                Request.Method = "RENAME";
                Request.RenameTo = newFileName;

                using (FtpWebResponse response = Request.GetResponse() as FtpWebResponse)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.ASCII))
                    {
                        result = reader.ReadToEnd();
                    }
                    //Close off the streams.
                }

                Debugging.TRACE_EVENT(TraceEventType.Stop, 512, className + strMethodName + ": File renamed successfully! oldFileName=" + oldFileName + ", newFileName=" + newFileName);
            }
            catch(Exception e)
            {
                string message = "Failed to rename file on remote machine. Exception: " + e.Message;
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + strMethodName + ": " + message);
                throw (new Exception(message));
            }
        }

        /// <summary>
        /// Delets the target file (fileName) on the remote FTP server in remote directory this.RemoteDirectory
        /// </summary>
        /// <param name="fileName">filename of file on the remote FTP server in remote directory this.RemoteDirectory to be deleted</param>
        private void deletTargetFile(string fileName)
        {
            string strMethodName = "::deletTargetFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            //Delete the file on the remote server.
            try
            {
                string result = string.Empty;
                Debugging.TRACE_EVENT(TraceEventType.Start, 256, className + strMethodName + ": Deleting file: " + fileName);

                // DELE acts on the file URI built from RemoteDirectory and the given name.
                this.initializeRequest("ftp://" + RemoteIpAddress + RemoteDirectory + fileName);

                Request.Method = "DELE";

                using (FtpWebResponse response = Request.GetResponse() as FtpWebResponse)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.ASCII))
                    {
                        result = reader.ReadToEnd();
                    }
                    //Close off the streams.
                }

                Debugging.TRACE_EVENT(TraceEventType.Stop, 512, className + strMethodName + ": File deleted successfully: " + fileName);
            }
            catch (Exception e)
            {
                string message = "Failed to delete file on remote machine. Exception: " + e.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + strMethodName + ": " + message);
                throw (new Exception(message));
            }
        }

        /// <summary>
        /// Returns a the directory listing in this.RemoteDirectory on the remote FTP server
        /// </summary>
        /// <returns>FileStruct[] where FileStruct is the directory listing in this.RemoteDirectory on the remote FTP server.</returns>
        private FileStruct[] listRemoteDirectory()
        {
            string strMethodName = "::doesFileExistOnTarget";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            FileStruct[] fileStructs = null;

            //Fetch the list of files.
            try
            {
                // LIST is sent to the directory URI, which is why RemoteDirectory needs its
                // trailing '/'.
                this.initializeRequest("ftp://" + RemoteIpAddress + RemoteDirectory);

                Request.Method = "LIST";
                string result = string.Empty;

                using (FtpWebResponse response = Request.GetResponse() as FtpWebResponse)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.ASCII))
                    {
                        result = reader.ReadToEnd();
                    }
                    //Close off the streams.
                }

                fileStructs = this.getList(result);
                Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + strMethodName + ": Directory listing obtained.");
            }
            catch (Exception e)
            {
                string message = "An error occurred Listing Directory Details. Exception: " + e.Message;
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + strMethodName + ": " + message);
                throw (new ApplicationException(string.Format("Exception listing remote directory [{0}]", "ftp://" + RemoteIpAddress + RemoteDirectory), e));
            }

            return fileStructs;
        }

        /// <summary>
        /// Determines if a file exists in this.RemoteDirectory on the remote FTP server
        /// </summary>
        /// <param name="fileName">file to search for</param>
        /// <returns>true = file exists in this.RemoteDirectory on the remote FTP server; false = otherwise.</returns>
        private bool doesFileExistOnTarget(string fileName)
        {
            string strMethodName = "::doesFileExistOnTarget";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            //Fetch the list of files.
            try
            {
                FileStruct[] fileStructs;

                fileStructs = this.listRemoteDirectory();
                //Log the listing.
                foreach (FileStruct fileStruct in fileStructs)
                {
                    if (fileStruct.IsDirectory == true)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Information, 8, "<DIR> " + fileStruct.Name + "," + fileStruct.Owner + "," + fileStruct.Flags + "," + fileStruct.CreateTime);
                        continue;
                    }
                    else
                        Debugging.TRACE_EVENT(TraceEventType.Information, 8, fileStruct.Name + "," + fileStruct.Owner + "," + fileStruct.Flags + "," + fileStruct.CreateTime);

                    // The match is exact and case-sensitive. Directories with the same name never
                    // count as a match.
                    if (fileStruct.Name == fileName)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + strMethodName + ": Found file: " + fileStruct.Name);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                string message = "An error occurred Listing Directory Details. Exception: " + e.Message;
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + strMethodName + ": " + message);
                // A listing failure is thrown rather than reported as "not found", so callers
                // never act on an unknown answer.
                throw (new ApplicationException("An error occurred Listing Directory Details", e));
            }

            return false;
        }

        /// <summary>
        /// Determine if the given file exists on the current machine.
        /// </summary>
        /// <returns>true = file exists, false otherwise.</returns>
        public bool doesFileExistOnLocalMachine(string fileName)
        {
            string strMethodName = "::doesFileExistOnLocalMachine";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            try
            {
                return File.Exists(fileName);
            }
            catch (Exception e)
            {
                string message = "An error occurred listing local directory. Exception: " + e.Message;
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + strMethodName + ": " + message);
            }

            return false;
        }

        /// <summary>
        /// Deletes the current directory this.RemoteDirectory on the remote FTP server.
        /// </summary>
        private void deletTargetDirectory()
        {
            string strMethodName = "::deletTargetDirectory";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strMethodName);

            //Delete the directory on the remote server.
            try
            {
                string result = string.Empty;
                Debugging.TRACE_EVENT(TraceEventType.Start, 256, className + strMethodName + ": Deleting directory: " + this.RemoteDirectory);

                // RMD targets RemoteDirectory itself, so no file name is appended.
                this.initializeRequest("ftp://" + RemoteIpAddress + RemoteDirectory);

                Request.Method = "RMD";

                using (FtpWebResponse response = Request.GetResponse() as FtpWebResponse)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.ASCII))
                    {
                        result = reader.ReadToEnd();
                    }
                    //Close off the streams.
                }

                Debugging.TRACE_EVENT(TraceEventType.Stop, 512, className + strMethodName + ": Directory deleted successfully: " + this.RemoteDirectory);

            }
            catch (Exception e)
            {
                string message = "Failed to delete directory on remote machine. Exception: " + e.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + strMethodName + ": " + message);
                throw (new Exception(message));
            }
        }
    }

    /// <summary>
    /// Represents a file or a directory on a remote machine.  This is not a part of .NET FTP standard library.
    /// </summary>
    public struct FileStruct
    {
        /// <summary>
        /// This holds the permission characters of a Unix-style record. It stays null for
        /// Windows-style records.
        /// </summary>
        public string Flags
        {
            get;
            set;
        }

        /// <summary>
        /// Owner and Group are filled only from Unix-style records.
        /// </summary>
        public string Owner
        {
            get;
            set;
        }

        public string Group
        {
            get;
            set;
        }

        public bool IsDirectory
        {
            get;
            set;
        }

        public DateTime CreateTime
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public override string ToString()
        {
            string result = string.Empty;
            result = result + "Flags=" + this.Flags;
            result = result + ", Owner=" + this.Owner;
            result = result + ", Group=" + this.Group;
            result = result + ", IsDirectory=" + this.IsDirectory.ToString();
            result = result + ", CreateTime=" + this.CreateTime.ToString();
            result = result + ", Name=" + this.Name;
            return result;
        }
    }
}
