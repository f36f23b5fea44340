namespace CommonLibrary.Protocol
{
    /// <summary>
    /// Defines the request method types posible types
    /// </summary>
    public enum FileTransferRequestMethodTypes
    {
        /// <summary>
        /// No file transfer method is requested
        /// </summary>
        Null = 0,

        /// <summary>
        /// Append file at the server
        /// </summary>
        Append_File = 1,

        /// <summary>
        /// Delete a file on the remote server
        /// </summary>
        Delete_File = 2,

        /// <summary>
        /// Download a file from the server to the local node
        /// </summary>
        Download_File = 3,

        /// <summary>
        /// Request the modification date-time stamp the file at the server
        /// </summary>
        Get_Date_Timestamp = 4,

        /// <summary>
        /// Request the size of a file at the server
        /// </summary>
        Get_File_Size = 5,

        /// <summary>
        /// Request a directory listing at the server
        /// </summary>
        List_Directory = 6,

        /// <summary>
        /// Request a directory listing with detailed file properties at the server
        /// </summary>
        List_Directory_Details = 7,

        /// <summary>
        /// Make a new directory at the server
        /// </summary>
        Make_Directory = 8,

        /// <summary>
        /// Request the name of the current working directory at the server
        /// </summary>
        Print_Working_Directory = 9,

        /// <summary>
        /// Remove a directory at the server - path must be empty
        /// </summary>
        Remove_Directory = 10,

        /// <summary>
        /// Rename a file at the server
        /// </summary>
        Rename = 11,

        /// <summary>
        /// Upload file to the server
        /// </summary>
        Upload_File = 12,

        /// <summary>
        /// Upload file to the server and have UNIQUENAME generate a unique filename at the server.
        /// </summary>
        Upload_File_With_Unique_Name = 13
    }
}
