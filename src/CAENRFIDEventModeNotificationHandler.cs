/*
 * Callback signature for mode notifications, with sender and CAENRFIDEventModeEventArgs.
 */
using System;


namespace com.renvolor.RFIDLibrary
{  
    public delegate void CAENRFIDEventModeNotificationHandler(Object Sender, CAENRFIDEventModeEventArgs notification);
}
