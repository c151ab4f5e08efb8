namespace com.renvolor.RFIDLibrary
{
    /**
  * In order to get or set the RF matching algorithm parameters please use the following codes
  */
    public enum CAENRFIDMatchingParams
    {
        /// <summary>
        /// Parameter code for reading or writing the RF matching algorithm settings.
        /// </summary>
        RPCMATCHRFALG = 0x0E
    };
}
