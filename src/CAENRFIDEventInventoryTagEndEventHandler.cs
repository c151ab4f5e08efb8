/*
 * Callback signature for inventory-end events, with sender and
 * CAENRFIDEventInventoryTagEndEventArgs.
 */
using System;


namespace com.renvolor.RFIDLibrary
{ 
    public delegate void CAENRFIDEventInventoryTagEndEventHandler(Object Sender, CAENRFIDEventInventoryTagEndEventArgs errorMessage);
}
