using System;
using DateTimeHelper;
using System.IO.Ports;


namespace com.renvolor.RFIDLibrary
{
    /// <summary>
    /// Arguments that are used by the notification event on inventory operation
    /// </summary>
    public class CAENRFIDEventArgs : EventArgs
    {
        /// <summary>
        /// CAENRFIDEventArgs constructors
        /// </summary>
        /// <param name="obj">obj: A vector of type CAENRFIDNotify</param>
        /// <seealso cref="CAENRFIDNotify"/>
        public CAENRFIDEventArgs(System.Collections.ArrayList obj)
        {
            // Every element of the list must be a CAENRFIDNotify, or CopyTo throws.
            data = new CAENRFIDNotify[obj.Count];
            obj.CopyTo(data);
        }

        /// <summary>
        /// CAENRFIDEventArgs constructor to handle additional Memory bank content that comes with an Opcode.
        /// This is the version that handles the 5.0 libraries or greater
        /// </summary>
        /// <param name="obj">Regular data from the tag (PC, RSSI, EPC)</param>
        /// <param name="nData2">Other memory banks content</param>
        public CAENRFIDEventArgs(System.Collections.ArrayList obj, System.Collections.ArrayList nData2) : this(obj)
        {
            // TagsData stays null when the single-list constructor is used.
            this.tagsData = new CAENRFIDTag[nData2.Count];
            nData2.CopyTo(this.tagsData);
        }

        /// <summary>
        /// Handles the data provided by the reader from the event
        /// This is only left for backwards compatibility. Use Data instead.
        /// </summary>
        /// <returns>All CAENRFIDNotifys</returns>
        [Obsolete("Use the Data method instead.")]
        public CAENRFIDNotify[] getData()
        {
            // A copy is returned so callers cannot alter the stored array.
            CAENRFIDNotify[] ret = new CAENRFIDNotify[data.Length];
            Array.Copy(data, 0, ret, 0, data.Length);
            return ret;
        }

        /// <summary>
        /// Handles the data provided by the reader from the event
        /// </summary>
        /// <returns>All CAENRFIDNotifys</returns>
        [Obsolete("Use the TagsData method instead.")]
        public CAENRFIDNotify[] Data { get { return this.getData(); } }

        /// <summary>
        /// Tags and the aditional content asscoiated with them (e.g. when an Opcode is used)
        /// </summary>
        public CAENRFIDTag[] TagsData { get { return this.tagsData; } }

        /// <summary>
        /// Both arrays are fixed at construction; TagsData hands out the stored array itself, not a
        /// copy.
        /// </summary>
        private readonly CAENRFIDNotify[] data;
        private readonly CAENRFIDTag[] tagsData;
    }


    /// <summary>
    /// Arguments that are used by the notification event on inventory operation when the reader sends the END message
    /// </summary>
    public class CAENRFIDEventInventoryTagEndEventArgs : EventArgs
    {
        /// <summary>
        /// CAENRFIDEventInventoryTagEndEventArgs constructors
        /// </summary>
        /// <param name="message">message: data that makes the event return the END status to the front-end</param>
        public CAENRFIDEventInventoryTagEndEventArgs(System.Object message)
        {
            // Any message other than exactly "Status_OK" counts as an error; a null message throws
            // here.
            _isError = !message.Equals("Status_OK");
            // The cast throws InvalidCastException if the message is not a string.
            _errorMessage = (string)message;
        }

        /// <summary>
        /// Checks if the operation returned any kind of error
        /// </summary>
        public bool IsError { get { return _isError;  } }
        /// <summary>
        /// End status message
        /// </summary>
        public string Message { get { return _errorMessage; } }

        /// <summary>
        /// Holds the full status text, including "Status_OK" on success.
        /// </summary>
        private readonly string _errorMessage;
        private readonly bool _isError;
    }

    /// <summary>
    /// Arguments that are used by the notification event on other operations than inventory
    /// </summary>
    public class CAENRFIDEventModeEventArgs : EventArgs
    {
        /// <summary>
        /// The type is stored but never read by this class.
        /// </summary>
        short avpType;
        int avpValue;
        internal CAENRFIDEventModeEventArgs(short type, int value)
        {
            avpType = type;
            avpValue = value;
        }
        /// <summary>
        /// Gets notified value
        /// </summary>
        public CAENRFIDReaderEventType GetEventValue()
        {
            // The raw value is cast unchecked, so it may not match a named CAENRFIDReaderEventType
            // member.
            return (CAENRFIDReaderEventType)avpValue;
        }
    }

    /// <summary>
    ///  Exception class for man when the are any problems with the reader.
    /// </summary>
    public class CAENRFIDException : Exception
    {

        #region Attributes

        /// <summary>
        /// Error message for the exception.
        /// </summary>
        private string Error = "";

        #endregion

        #region Methods

        /// <summary>
        /// Constructor. Creates a new empty Exception.
        /// </summary>
        public CAENRFIDException() { }

        /// <summary>
        /// Constructor. Creates a new exception with the error message supplied.
        /// </summary>
        /// <param name="error">
        /// Error message.
        /// </param>
        public CAENRFIDException(String error)
        {
            // Only the text after the first '@' is kept; with no '@' IndexOf gives -1 and the
            // whole string is kept.
            int index = error.IndexOf("@");
            Error = error.Substring(index + 1);

        }

        /// <summary>
        /// Overrides the toString() method. 
        /// Returns a string signalling the exception and the error message.
        /// </summary>
        /// <returns>
        /// A string.
        /// </returns>
        override public String ToString()
        {
            return "RFID Error: " + Error;
        }

        /// <summary>
        /// Message, ToString and getError all give the same prefixed text, and the empty default
        /// yields just the prefix.
        /// </summary>
        override public String Message
        {
            get
            {
                return "RFID Error: " + Error;
            }
        }

        /// <summary>
        /// Returns a string with the error string of the exception.
        /// Ex: RFID Error: ReaderUnknownCommand
        /// </summary>
        /// <returns> A string with the error.</returns>
        public String getError()
        {
            return "RFID Error: " + Error;
        }


        #endregion
    }

}
