/*
 * Callback signature for reader events, with the sender and a CAENRFIDEventArgs.
 */
using System;


namespace com.renvolor.RFIDLibrary
{
    public delegate void CAENRFIDEventHandler(Object Sender, CAENRFIDEventArgs Event);
}
