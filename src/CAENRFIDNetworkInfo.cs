namespace com.renvolor.RFIDLibrary {
    /// <summary>
    /// This class is used to access network info for RENVOLOR UHF RFID readers.
    /// </summary>
    public class CAENRFIDNetworkInfo {

        /// <value>Reader's IP address</value>
        private string ipAddress;
        /// <value>Reader's IP netmask</value>
        private string ipNetMask;
        /// <value>Reader's IP gateway</value>
        private string ipGateway;

        /// <value>Constructor of the class</value>
        /// <param name="ipAddress">IP address of the reader</param>
        /// <param name="ipNetMask">Netmask of the reader</param>
        /// <param name="ipGateway">Gateway of the reader</param>
        internal CAENRFIDNetworkInfo(string ipAddress, string ipNetMask, string ipGateway) {
            // The three strings are stored exactly as given, with no parsing or format check, so
            // any text, including null, comes back unchanged from the getters.
            this.ipAddress = ipAddress;
            this.ipNetMask = ipNetMask;
            this.ipGateway = ipGateway;
        }

        /// <returns>The IP address of the reader</returns>
        public string Address {
            // This class has no setters, so an instance keeps the values it was built with; only
            // code inside this library can construct one.
            get {
                return ipAddress;
            }
        }

        /// <returns>The network mask of the reader</returns>
        public string Netmask {
            get {
                return ipNetMask;
            }
        }

        /// <returns>The gateway address of the reader</returns>
        public string Gateway {
            get {
                return ipGateway;
            }
        }
    }
}
