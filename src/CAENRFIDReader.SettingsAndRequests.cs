using System;
using System.IO.Ports;
using System.Text;
using System.Collections;
using System.Net.Sockets;
using System.Net.NetworkInformation;

using com.renvolor.RFIDLibrary.Data;
using System.Threading;

namespace com.renvolor.RFIDLibrary {
    /// <summary>
    /// Class for communication with the RFID reader.
    /// </summary>
    public partial class CAENRFIDReader : IDisposable {

        #region IDS_SL900A

        /// <summary>
        /// Gets the calibration data.
        /// </summary>
        protected internal byte[] IDS_SL900A_GetCalibrationData(string Source, CAENRFIDTag Tag) {
            // Sub-command 35 sends no request data and expects a 9-byte reply, which is returned
            // as is.
            byte subcmd = (byte)CustomCommandCode.IDS_SL900A_GetCalibrationData;
            short subcmdlen = 0;
            short retpktlen = 9;

            try {
                // The request data is null, since subcmdlen is 0.
                return CustomCMD_EPC_C1G2(Source, Tag, subcmd, subcmdlen, null, retpktlen);
            } catch (CAENRFIDException ex) {
                // The exception is rethrown with its ToString text as the message, so the original
                // stack trace becomes part of the text.
                throw new CAENRFIDException(ex.ToString());
            }
        }

        /// <summary>
        /// Open a password-level area in SL900A memory.
        /// </summary>
        /// <param name="Source">Logical source.</param>
        /// <param name="Tag">Tag on which to perform opearation.</param>
        /// <param name="PasswordLevel">Specifie level of access: 0 = public, 1 = protected, 2 = secured</param>
        /// <param name="Password">32-bit value representng the password</param>
        protected internal void IDS_SL900A_OpenArea(string Source, CAENRFIDTag Tag, byte PasswordLevel, int Password) {
            byte subcmd = (byte)CustomCommandCode.IDS_SL900A_OpenArea;
            short subcmdlen = 6;
            short retpktlen = 0;

            // The request is 6 bytes: a zero byte, the password level, then the 32-bit password
            // most significant byte first. For example, 0x11223344 is sent as 11 22 33 44.
            byte[] RTData = new byte[subcmdlen];
            RTData[0] = 0;
            RTData[1] = PasswordLevel;
            // The right shift on a negative int carries the sign bit, but the cast to byte keeps
            // only the low 8 bits, so no mask is needed for the top byte.
            RTData[2] = (byte)((Password >> 24));
            RTData[3] = (byte)((Password >> 16) & 0xFF);
            RTData[4] = (byte)((Password >> 8) & 0xFF);
            RTData[5] = (byte)((Password & 0xFF));

            try {
                CustomCMD_EPC_C1G2(Source, Tag, subcmd, subcmdlen, RTData, retpktlen);
            } catch (CAENRFIDException ex) {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        /// <summary>
        /// Set password for the area.
        /// </summary>
        /// <param name="Source">Logical source.</param>
        /// <param name="Tag">Tag on which to perform opearation.</param>
        /// <param name="PasswordLevel">Specifie level of access: 0 = public, 1 = protected, 2 = secured</param>
        /// <param name="Password">32-bit value representng the new password</param>
        protected internal void IDS_SL900A_SetPassword(string Source, CAENRFIDTag Tag, byte PasswordLevel, int Password) {
            byte subcmd = (byte)CustomCommandCode.IDS_SL900A_SetPassword;
            short subcmdlen = 6;
            short retpktlen = 0;

            // The layout matches OpenArea, but sub-command 37 sets the new password for the given
            // level.
            byte[] RTData = new byte[subcmdlen];
            RTData[0] = 0;
            RTData[1] = PasswordLevel;
            RTData[2] = (byte)((Password >> 24));
            RTData[3] = (byte)((Password >> 16) & 0xFF);
            RTData[4] = (byte)((Password >> 8) & 0xFF);
            RTData[5] = (byte)((Password & 0xFF));

            try {
                CustomCMD_EPC_C1G2(Source, Tag, subcmd, subcmdlen, RTData, retpktlen);
            } catch (CAENRFIDException ex) {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// Get battery status.
        /// </summary>
        /// <returns>The battery level and battery type.</returns>
        protected internal byte[] IDS_SL900A_GetBatteryLevel(string Source, CAENRFIDTag Tag, bool BatteryTypeReCheck) {
            byte subcmd = (byte)CustomCommandCode.IDS_SL900A_GetBatteryLevel;
            short subcmdlen = 2;
            short retpktlen = 2;

            byte[] RTData = new byte[subcmdlen];
            // The second byte selects whether the battery type is checked again: 1 re-checks, 0
            // does not. The first byte is always 0.
            if (BatteryTypeReCheck) {
                RTData[0] = 0;
                RTData[1] = 1;
            }
            else {
                RTData[0] = 0;
                RTData[1] = 0;
            }

            try {
                return CustomCMD_EPC_C1G2(Source, Tag, subcmd, subcmdlen, RTData, retpktlen);
            } catch (CAENRFIDException ex) {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        #endregion IDS_SL900A

        #region RFMicron

        /// <summary>
        /// Read temperature.
        /// </summary>
        /// <returns>Temperature value.</returns>
        protected internal byte[] RFMicron_MAGNUSS3_ReadTemperature(string Source, CAENRFIDTag Tag) {
            // Sub-command 39 expects a 12-byte reply, while the two sensor reads expect 4 bytes.
            return do_RFMicron_MAGNUS_S(Source, Tag, (byte)CustomCommandCode.RFMicron_MAGNUSS3_ReadTemperature, 0, 12);
        }

        /// <summary>
        /// Read sensor for supported threshold values.
        /// </summary>
        /// <returns>Sensor events.</returns>
        protected internal byte[] RFMicron_MAGNUSS3_ReadSensor(string Source, CAENRFIDTag Tag) {
            return do_RFMicron_MAGNUS_S(Source, Tag, (byte)CustomCommandCode.RFMicron_MAGNUSS3_ReadSensor, 0, 4);
        }

        /// <summary>
        /// Read sensor for supported threshold values.
        /// </summary>
        /// <returns>Sensor events.</returns>
        protected internal byte[] RFMicron_MAGNUSS2_ReadSensor(string Source, CAENRFIDTag Tag) {
            return do_RFMicron_MAGNUS_S(Source, Tag, (byte)CustomCommandCode.RFMicron_MAGNUSS2_ReadSensor, 0, 4);
        }

        /// <summary>
        /// All MAGNUS reads share this wrapper. Leaving RTData null sends no request data, so
        /// subcmdlen must be 0 when it is omitted.
        /// </summary>
        private byte[] do_RFMicron_MAGNUS_S(string Source, CAENRFIDTag Tag, byte subcmd, short subcmdlen, short retpktlen, byte[] RTData = null) {
            try {
                return CustomCMD_EPC_C1G2(Source, Tag, subcmd, subcmdlen, RTData, retpktlen);
            } catch (CAENRFIDException ex) {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        #endregion RFMicron

        #region ORIDAO

        protected internal ushort Oridao_Begin(string Source, CAENRFIDTag Tag) {
            byte[] ret = null;

            byte subcmd = (byte)CustomCommandCode.OridaoBegin;
            short subcmdlen = 0;
            short retpktlen = 2;
            try {
                ret = CustomCMD_EPC_C1G2(Source, Tag, subcmd, subcmdlen, ret, retpktlen);
                // The reply is expected to be 2 bytes, read as a big-endian handle; for example,
                // 0x01 0x2A gives 298. A reply shorter than 2 bytes throws
                // IndexOutOfRangeException, which the catch here does not wrap.
                return (ushort)((ret[0] << 8) + ret[1]);
            } catch (CAENRFIDException ex) {
                throw new CAENRFIDException(ex.ToString());
            }
        }
        protected internal ushort Oridao_Begin(string Source, CAENRFIDTag Tag, int SecurePassword) {
            byte[] ret = null;

            byte subcmd = (byte)CustomCommandCode.OridaoBegin;
            short subcmdlen = 0;
            short retpktlen = 2;
            try {
                // This overload also passes SecurePassword to the custom command and otherwise
                // behaves like the one above.
                ret = CustomCMD_EPC_C1G2(Source, Tag, subcmd, subcmdlen, ret, retpktlen, SecurePassword);
                return (ushort)((ret[0] << 8) + ret[1]);
            } catch (CAENRFIDException ex) {
                throw new CAENRFIDException(ex.ToString());
            }
        }
        protected internal byte[] Oridao_Command(string Source, CAENRFIDTag Tag, ushort handle, ushort WriteLengthBit, byte[] WriteData, ushort ReplyLengthBit) {
            byte[] ret = null;

            byte subcmd = (byte)CustomCommandCode.OridaoCommand;
            short subcmdlen, writePaddedLength;
            short retpktlen = 0;

            // The write length is given in bits and rounded up to whole bytes, then up to an even
            // byte count. For example, 13 bits become 2 bytes, and 17 bits become 3 bytes and then
            // 4.
            writePaddedLength = (short)(WriteLengthBit / 8);
            if ((WriteLengthBit % 8) != 0) writePaddedLength++;
            if ((writePaddedLength % 2) != 0) writePaddedLength++;

            // Six bytes of prefix come first: the write bit length, the reply bit length and the
            // handle, each as a big-endian 16-bit value.
            subcmdlen = (short)(writePaddedLength + 6);
            ret = new byte[subcmdlen];
            ret[0] = (byte)(WriteLengthBit >> 8);
            ret[1] = (byte)(WriteLengthBit & 0xFF);
            ret[2] = (byte)(ReplyLengthBit >> 8);
            ret[3] = (byte)(ReplyLengthBit & 0xFF);
            ret[4] = (byte)(handle >> 8);
            ret[5] = (byte)(handle & 0xFF);
            // Only the bytes that hold WriteLengthBit bits are copied, so WriteData need not hold
            // the padding, which stays zero.
            Array.Copy(WriteData, 0, ret, 6, (WriteLengthBit + 7) / 8);

            // The reply bit length is rounded up to whole bytes too, so 12 bits expect 2 bytes.
            retpktlen = (short)((ReplyLengthBit + 7) / 8);
            try {
                return CustomCMD_EPC_C1G2(Source, Tag, subcmd, subcmdlen, ret, retpktlen);
            } catch (CAENRFIDException ex) {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        /// <summary>
        /// Sub-command 32 ends the session that Oridao_Begin opened. It sends and expects no data.
        /// </summary>
        protected internal void Oridao_End(string Source, CAENRFIDTag Tag) {
            byte[] ret = null;

            byte subcmd = (byte)CustomCommandCode.OridaoEnd;
            short subcmdlen = 0;
            short retpktlen = 0;

            try {
                CustomCMD_EPC_C1G2(Source, Tag, subcmd, subcmdlen, ret, retpktlen);
            } catch (CAENRFIDException ex) {
                throw new CAENRFIDException(ex.ToString());
            }
        }
        #endregion ORIDAO

        #region r1175O

        /// <summary>
        /// Charge define power on R1175O
        /// </summary>
        /// <param name="ChargeType">Charge type to use</param>
        /// <param name="OnOff">1 to charge, 0 to not charge</param>
        protected internal void ChargeDeviceR1175OReader(short ChargeType, short OnOff) {

            /// Set the length of the packet to be sent
            short BufferLength = HEADER_SIZE;
            /// Contains the status information string
            string Status;

            /// Instantiate the buffer
            IOBuffer OutputBuffer = new IOBuffer(m_data_provider);
            /// Add the header and save the correct pid
            short pid = OutputBuffer.AddHeader();

            /// Add the command and increment the buffer length 				
            BufferLength += OutputBuffer.AddCommand((short)Commands.CHARGEDEVICE_COMMAND); //0xC2

            /// Add inventory AVPs selected and increment the buffer length 
            BufferLength += OutputBuffer.AddShortAVP((short)AVPCommands.AVP_BOOLEAN, OnOff); //0x57
            // The on/off AVP is added before the charge type, and both are short AVPs.
            BufferLength += OutputBuffer.AddShortAVP((short)AVPCommands.AVP_SELUNSEL_OP, ChargeType); //0x66

            /// Store the length of the packet in the proper position of the packet
            OutputBuffer.SetPacketLength(BufferLength);

            /// Send the buffer 				 				
            if (!OutputBuffer.SendPacket()) {
                throw new CAENRFIDException("@ Communication Error [k771]");
            }

            /// Read data and place it in the buffer 
            if (!OutputBuffer.GetPacket()) {
                throw new CAENRFIDException("@ Communication Error [k772]");
            }

            /// Verify the header 				
            if (!OutputBuffer.CheckHeader(pid)) {
                throw new CAENRFIDException("@ Communication Error [k773]");
            }

            /// Verify the command 				  				
            if (!OutputBuffer.CheckCommand((short)Commands.CHARGEDEVICE_COMMAND)) {
                throw new CAENRFIDException("@ Communication Error [k774]");
            }

            /// Get status	 			
            Status = OutputBuffer.getAVPStatus();

            // Any status other than the exact string "Status_OK" becomes the exception message.
            if (Status.Equals("Status_OK")) {
                /// If everything went fine, return.				
                return;
            } else {
                /// throw an exception othewise 
                throw new CAENRFIDException(Status);
            }
        }


        #endregion r1175O

        #region RF_CONTROL

        /// <summary>
        /// Get the RF Regulation. Applies to all RF commands issued after.
        /// </summary>
        /// <returns>RFRegulation to be used</returns>
        public CAENRFIDRFRegulations GetRFRegulation() {
            /// Set the length of the packet to be sent
            short BufferLength = HEADER_SIZE;
            /// Contains the RF regulation information
            short RFRegulation;
            /// Contains the status information string
            string Status;

            /// Instantiate the buffer
            IOBuffer OutputBuffer = new IOBuffer(m_data_provider);
            /// Add the header and save the correct pid
            short pid = OutputBuffer.AddHeader();

            /// Add the command and increment the buffer length 				
            BufferLength += OutputBuffer.AddCommand((short)Commands.GETRFREGULATION_COMMAND); // 0xA2

            /// Store the length of the packet in the proper position of the packet
            OutputBuffer.SetPacketLength(BufferLength);

            /// Send the buffer 				 				
            if (!OutputBuffer.SendPacket()) {
                throw new CAENRFIDException("@ Communication Error [k639]");
            }

            /// Read data and place it in the buffer 
            if (!OutputBuffer.GetPacket()) {
                throw new CAENRFIDException("@ Communication Error [k640]");
            }

            /// Verify the header 				
            if (!OutputBuffer.CheckHeader(pid)) {
                throw new CAENRFIDException("@ Communication Error [k641]");
            }

            /// Verify the command 				  				
            if (!OutputBuffer.CheckCommand((short)Commands.GETRFREGULATION_COMMAND)) {
                throw new CAENRFIDException("@ Communication Error [k642]");
            }

            /// Get the regulation	
            try {
                // Both the regulation and the status are read from the reply. A missing AVP
                // throws, and it is rethrown with ToString text.
                RFRegulation = OutputBuffer.getShortAVP((short)AVPCommands.AVP_RF_REGULATION);

                /// Get status	
                Status = OutputBuffer.getAVPStatus();
            } catch (CAENRFIDException exc) {
                throw new CAENRFIDException(exc.ToString());
            }

            // The short is cast straight to the enum, so an unknown code gives an undefined enum
            // value instead of an error.
            if (Status.Equals("Status_OK")) {
                /// If everything went fine, return regulation.				
                return (CAENRFIDRFRegulations)RFRegulation;
            } else {
                /// throw an exception othewise 
                throw new CAENRFIDException(Status);
            }
        }

        /// <summary>
        /// Set the RF Regulation. Applies to all RF commands issued after. Sending this command will stop all activities.
        /// </summary>
        /// <param name="RFRegulation">Regulation to set</param>
        public void SetRFRegulation(CAENRFIDRFRegulations RFRegulation) {
            /// Set the length of the packet to be sent
            short BufferLength = HEADER_SIZE;
            /// Contains the status information string
            string Status;

            /// Instantiate the buffer
            IOBuffer OutputBuffer = new IOBuffer(m_data_provider);
            /// Add the header and save the correct pid
            short pid = OutputBuffer.AddHeader();

            /// Add the command and increment the buffer length 			
            BufferLength += OutputBuffer.AddCommand((short)Commands.SETRFREGULATION_COMMAND);

            // The regulation goes out as a short AVP of type 119, the same type that
            // GetRFRegulation reads back.
            BufferLength += OutputBuffer.AddShortAVP((short)AVPCommands.AVP_RF_REGULATION, (short)RFRegulation);

            /// Store the length of the packet in the proper position of the packet
            OutputBuffer.SetPacketLength(BufferLength);

            /// Send the buffer 				 				
            if (!OutputBuffer.SendPacket()) {
                throw new CAENRFIDException("@ Communication Error [k643]");
            }

            /// Read data and place it in the buffer 
            if (!OutputBuffer.GetPacket()) {
                throw new CAENRFIDException("@ Communication Error [k644]");
            }

            /// Verify the header 				
            if (!OutputBuffer.CheckHeader(pid)) {
                throw new CAENRFIDException("@ Communication Error [k645]");
            }

            /// Verify the command 				  				
            if (!OutputBuffer.CheckCommand((short)Commands.SETRFREGULATION_COMMAND)) {
                throw new CAENRFIDException("@ Communication Error [k646]");
            }

            /// Get status	 			
            Status = OutputBuffer.getAVPStatus();

            if (Status.Equals("Status_OK")) {
                /// If everything went fine, return.				
                return;
            } else {
                /// throw an exception othewise 
                throw new CAENRFIDException(Status);
            }
        }

        /// <summary>
        /// Get the RF channel in use on the reader.
        /// </summary>
        /// <returns>Code for the RF channel in use</returns>
        public short GetRFChannel() {
            /// Set the length of the packet to be sent
            short BufferLength = HEADER_SIZE;
            /// Contains the channel information
            short RFChannel;
            /// Contains the status information string
            string Status;

            /// Instantiate the buffer
            IOBuffer OutputBuffer = new IOBuffer(m_data_provider);
            /// Add the header and save the correct pid
            short pid = OutputBuffer.AddHeader();

            /// Add the command and increment the buffer length 				
            BufferLength += OutputBuffer.AddCommand((short)Commands.GETCHANNEL_COMMAND);

            /// Store the length of the packet in the proper position of the packet
            OutputBuffer.SetPacketLength(BufferLength);

            /// Send the buffer 				 				
            if (!OutputBuffer.SendPacket()) {
                throw new CAENRFIDException("@ Communication Error [k647]");
            }

            /// Read data and place it in the buffer 
            if (!OutputBuffer.GetPacket()) {
                throw new CAENRFIDException("@ Communication Error [k648]");
            }

            /// Verify the header 				
            if (!OutputBuffer.CheckHeader(pid)) {
                throw new CAENRFIDException("@ Communication Error [k649]");
            }

            /// Verify the command 				  				
            if (!OutputBuffer.CheckCommand((short)Commands.GETCHANNEL_COMMAND)) {
                throw new CAENRFIDException("@ Communication Error [k670]");
            }

            /// Get the channel	
            try {
                // The channel uses AVP type 120 in both the get and the set command.
                RFChannel = OutputBuffer.getShortAVP((short)AVPCommands.AVP_RFCHANNEL);

                /// Get status	
                Status = OutputBuffer.getAVPStatus();
            } catch (CAENRFIDException exc) {
                throw new CAENRFIDException(exc.ToString());
            }

            if (Status.Equals("Status_OK")) {
                /// If everything went fine, return channel.				
                return RFChannel;
            } else {
                /// throw an exception othewise 
                throw new CAENRFIDException(Status);
            }
        }
        /// <summary>
        /// Change the RF channel in use on master
        /// </summary>
        /// <param name="Channel">Code for the new channel</param>
        public void SetRFChannel(short Channel) {
            /// Set the length of the packet to be sent
            short BufferLength = HEADER_SIZE;
            /// Contains the status information string
            string Status;

            /// Instantiate the buffer
            IOBuffer OutputBuffer = new IOBuffer(m_data_provider);
            /// Add the header and save the correct pid
            short pid = OutputBuffer.AddHeader();

            /// Add the command and increment the buffer length 			
            BufferLength += OutputBuffer.AddCommand((short)Commands.SETCHANNEL_COMMAND);

            // The channel code is sent without a range check here, so any check is left to the
            // reader's status reply.
            BufferLength += OutputBuffer.AddShortAVP((short)AVPCommands.AVP_RFCHANNEL, Channel);

            /// Store the length of the packet in the proper position of the packet
            OutputBuffer.SetPacketLength(BufferLength);

            /// Send the buffer 				 				
            if (!OutputBuffer.SendPacket()) {
                throw new CAENRFIDException("@ Communication Error [k671]");
            }

            /// Read data and place it in the buffer 
            if (!OutputBuffer.GetPacket()) {
                throw new CAENRFIDException("@ Communication Error [k672]");
            }

            /// Verify the header 				
            if (!OutputBuffer.CheckHeader(pid)) {
                throw new CAENRFIDException("@ Communication Error [k673]");
            }

            /// Verify the command 				  				
            if (!OutputBuffer.CheckCommand((short)Commands.SETCHANNEL_COMMAND)) {
                throw new CAENRFIDException("@ Communication Error [k674]");
            }

            /// Get status	 			
            Status = OutputBuffer.getAVPStatus();

            if (Status.Equals("Status_OK")) {
                /// If everything went fine, return.				
                return;
            } else {
                /// throw an exception othewise 
                throw new CAENRFIDException(Status);
            }
        }

        /// <summary>
        /// Get the LBT activation status.
        /// </summary>
        /// <returns>LBTMode code (1 enable, 0 disable)</returns>
        [System.Obsolete("Use GetFHSSMode instead.")]
        public short GetLBTMode() {
            /// Set the length of the packet to be sent
            short BufferLength = HEADER_SIZE;
            /// Contains the LBT mode
            short LBTMode;
            /// Contains the status information string
            string Status;

            /// Instantiate the buffer
            IOBuffer OutputBuffer = new IOBuffer(m_data_provider);
            /// Add the header and save the correct pid
            short pid = OutputBuffer.AddHeader();

            /// Add the command and increment the buffer length 				
            BufferLength += OutputBuffer.AddCommand((short)Commands.GETLBTMODE_COMMAND);

            /// Store the length of the packet in the proper position of the packet
            OutputBuffer.SetPacketLength(BufferLength);

            /// Send the buffer 				 				
            if (!OutputBuffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k675]");

            /// Read data and place it in the buffer 
            if (!OutputBuffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k676]");

            /// Verify the header 				
            if (!OutputBuffer.CheckHeader(pid))
                throw new CAENRFIDException("@ Communication Error [k677]");

            /// Verify the command 				  				
            if (!OutputBuffer.CheckCommand((short)Commands.GETLBTMODE_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k678]");

            /// Get the LBT Mode	
            try {
                // GetLBTMode and GetFHSSMode send the same command 160 and read the same AVP 87,
                // so they return the same value.
                LBTMode = OutputBuffer.getShortAVP((short)AVPCommands.AVP_BOOLEAN);

                /// Get status	
                Status = OutputBuffer.getAVPStatus();
            } catch (CAENRFIDException exc) {
                throw new CAENRFIDException(exc.ToString());
            }

            if (Status.Equals("Status_OK")) {
                /// If everything went fine, return the status.				
                return LBTMode;
            } else {
                /// throw an exception othewise 
                throw new CAENRFIDException(Status);
            }
        }

        /// <summary>
        /// Enable or disable LBT feature
        /// </summary>
        /// <param name="LBTMode">LBTMode code (1 enable, 0 disable)</param>
        [System.Obsolete("Use SetFHSSMode instead.")]
        public void SetLBTMode(short LBTMode) {
            /// Set the length of the packet to be sent
            short BufferLength = HEADER_SIZE;
            /// Contains the status information string
            string Status;

            /// Instantiate the buffer
            IOBuffer OutputBuffer = new IOBuffer(m_data_provider);
            /// Add the header and save the correct pid
            short pid = OutputBuffer.AddHeader();

            /// Add the command and increment the buffer length 			
            BufferLength += OutputBuffer.AddCommand((short)Commands.SETLBTMODE_COMMAND);

            // SetLBTMode and SetFHSSMode send the same command 159 with AVP 87.
            BufferLength += OutputBuffer.AddShortAVP((short)AVPCommands.AVP_BOOLEAN, LBTMode);

            /// Store the length of the packet in the proper position of the packet
            OutputBuffer.SetPacketLength(BufferLength);

            /// Send the buffer 				 				
            if (!OutputBuffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k679]");

            /// Read data and place it in the buffer 
            if (!OutputBuffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k680]");

            /// Verify the header 				
            if (!OutputBuffer.CheckHeader(pid))
                throw new CAENRFIDException("@ Communication Error [k681]");

            /// Verify the command 				  				
            if (!OutputBuffer.CheckCommand((short)Commands.SETLBTMODE_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k682]");

            /// Get status	 			
            Status = OutputBuffer.getAVPStatus();

            if (Status.Equals("Status_OK")) {
                return;
            } else {
                /// throw an exception othewise 
                throw new CAENRFIDException(Status);
            }
        }

        /// <summary>
        /// Get the FHSS activation mode.
        /// </summary>
        /// <returns>FHSSMode code (0=disable, 1=fccfhss, 2=ltefhss)</returns>
        public short GetFHSSMode() {
            /// Set the length of the packet to be sent
            short BufferLength = HEADER_SIZE;
            /// Contains the FHSS mode
            short FHSSMode;
            /// Contains the status information string
            string Status;

            /// Instantiate the buffer
            IOBuffer OutputBuffer = new IOBuffer(m_data_provider);
            /// Add the header and save the correct pid
            short pid = OutputBuffer.AddHeader();

            /// Add the command and increment the buffer length 				
            BufferLength += OutputBuffer.AddCommand((short)Commands.GETLBTMODE_COMMAND);

            /// Store the length of the packet in the proper position of the packet
            OutputBuffer.SetPacketLength(BufferLength);

            /// Send the buffer 				 				
            if (!OutputBuffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k683]");

            /// Read data and place it in the buffer 
            if (!OutputBuffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k684]");

            /// Verify the header 				
            if (!OutputBuffer.CheckHeader(pid))
                throw new CAENRFIDException("@ Communication Error [k685]");

            /// Verify the command 				  				
            if (!OutputBuffer.CheckCommand((short)Commands.GETLBTMODE_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k686]");

            /// Get the LBT Mode	
            try {
                // This reads the same reply field as GetLBTMode. Values above 1 select the hopping
                // variants.
                FHSSMode = OutputBuffer.getShortAVP((short)AVPCommands.AVP_BOOLEAN);

                /// Get status	
                Status = OutputBuffer.getAVPStatus();
            } catch (CAENRFIDException exc) {
                throw new CAENRFIDException(exc.ToString());
            }

            if (Status.Equals("Status_OK")) {
                /// If everything went fine, return the status.				
                return FHSSMode;
            } else {
                /// throw an exception othewise 
                throw new CAENRFIDException(Status);
            }
        }

        /// <summary>
        /// Enable or disable FHSS feature
        /// </summary>
        /// <param name="enable">FHSSMode code (0=disable, 1=fccfhss, 2=ltefhss)</param>
        public void SetFHSSMode(short enable) {
            /// Set the length of the packet to be sent
            short BufferLength = HEADER_SIZE;
            /// Contains the status information string
            string Status;

            /// Instantiate the buffer
            IOBuffer OutputBuffer = new IOBuffer(m_data_provider);
            /// Add the header and save the correct pid
            short pid = OutputBuffer.AddHeader();

            /// Add the command and increment the buffer length 			
            BufferLength += OutputBuffer.AddCommand((short)Commands.SETLBTMODE_COMMAND);

            // The mode value is sent unchecked. The reply status decides whether it is accepted.
            BufferLength += OutputBuffer.AddShortAVP((short)AVPCommands.AVP_BOOLEAN, enable);

            /// Store the length of the packet in the proper position of the packet
            OutputBuffer.SetPacketLength(BufferLength);

            /// Send the buffer 				 				
            if (!OutputBuffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k687]");

            /// Read data and place it in the buffer 
            if (!OutputBuffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k688]");

            /// Verify the header 				
            if (!OutputBuffer.CheckHeader(pid))
                throw new CAENRFIDException("@ Communication Error [k689]");

            /// Verify the command 				  				
            if (!OutputBuffer.CheckCommand((short)Commands.SETLBTMODE_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k690]");

            /// Get status	 			
            Status = OutputBuffer.getAVPStatus();

            if (Status.Equals("Status_OK")) {
                return;
            } else {
                /// throw an exception othewise 
                throw new CAENRFIDException(Status);
            }
        }

        /// <summary>
        /// Command 128 switches the RF field on or off with AVP 95. The int is narrowed to short,
        /// so values outside the short range wrap.
        /// </summary>
        [System.Obsolete("For debugging purpose only.")]
        public void _RFControl(int OnOff) {
            /// Set the length of the packet to be sent
            short BufferLength = HEADER_SIZE;
            /// Contains the status information string
            string Status;

            /// Instantiate the buffer
            IOBuffer OutputBuffer = new IOBuffer(m_data_provider);
            /// Add the header and save the correct pid
            short pid = OutputBuffer.AddHeader();

            /// Add the command and increment the buffer length 				
            BufferLength += OutputBuffer.AddCommand((short)Commands.RFONOFF_COMMAND);

            // The cast to short keeps only the low 16 bits of OnOff.
            BufferLength += OutputBuffer.AddShortAVP((short)AVPCommands.AVP_RFONOFF, (short)OnOff);

            /// Store the length of the packet in the proper position of the packet
            OutputBuffer.SetPacketLength(BufferLength);

            /// Send the buffer 				 				
            if (!OutputBuffer.SendPacket()) {
                throw new CAENRFIDException("@ Communication Error [k691]");
            }

            /// Read data and place it in the buffer 
            if (!OutputBuffer.GetPacket()) {
                throw new CAENRFIDException("@ Communication Error [k692]");
            }

            /// Verify the header 				
            if (!OutputBuffer.CheckHeader(pid)) {
                throw new CAENRFIDException("@ Communication Error [k693]");
            }

            /// Verify the command 				  				
            if (!OutputBuffer.CheckCommand((short)Commands.RFONOFF_COMMAND)) {
                throw new CAENRFIDException("@ Communication Error [k694]");
            }

            /// Get status	 			
            Status = OutputBuffer.getAVPStatus();

            if (Status.Equals("Status_OK")) {
                /// If everything went fine, return.				
                return;
            } else {
                /// throw an exception othewise 
                throw new CAENRFIDException(Status);
            }
        }

        #endregion RF_CONTROL

        #region IDS_SESSION

        /// <summary>
        /// Reset a source parameters.
        /// </summary>
        /// <param name="Source">Source to reset.</param>
        ///<exception cref="CAENRFIDException">CAENRFID exception is signaled if an error occurs during the action.</exception>
        protected internal void ResetSession(string Source) {
            /// Set the length of the packet to be sent
            short BufferLength = HEADER_SIZE;
            /// Contains the status information string
            string Status;

            /// Instantiate the buffer
            IOBuffer OutputBuffer = new IOBuffer(m_data_provider);
            /// Add the header and save the correct pid
            short pid = OutputBuffer.AddHeader();

            /// Add the command and increment the buffer length 				
            BufferLength += OutputBuffer.AddCommand((short)Commands.RESETSESSION_COMMAND);

            // The source name is sent as a null-terminated string AVP. A null Source throws before
            // anything is sent.
            BufferLength += OutputBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);

            /// Store the length of the packet in the proper position of the packet
            OutputBuffer.SetPacketLength(BufferLength);

            /// Send the buffer 				 				
            if (!OutputBuffer.SendPacket()) {
                throw new CAENRFIDException("@ Communication Error [k695]");
            }

            /// Read data and place it in the buffer 
            if (!OutputBuffer.GetPacket()) {
                throw new CAENRFIDException("@ Communication Error [k696]");
            }

            /// Verify the header 				
            if (!OutputBuffer.CheckHeader(pid)) {
                throw new CAENRFIDException("@ Communication Error [k697]");
            }

            /// Verify the command 				    				
            if (!OutputBuffer.CheckCommand((short)Commands.RESETSESSION_COMMAND)) {
                throw new CAENRFIDException("@ Communication Error [k698]");
            }

            /// Get status				
            Status = OutputBuffer.getAVPStatus();

            if (Status.Equals("Status_OK")) {
                /// If everything went fine, return				
                return;
            } else {
                /// throw an exception othewise 
                throw new CAENRFIDException(Status);
            }
        }

        /// <summary>
        /// Get the status of a channel.
        /// </summary>
        /// <param name="Channel">Channel to check, only accepts Channel_x value at the time.</param>
        ///<exception cref="CAENRFIDException">CAENRFID exception is signaled if an error occurs during the action.</exception>
        protected internal short GetChannelStatus(string Channel) {
            /// Set the length of the packet to be sent
            short BufferLength = HEADER_SIZE;
            /// Contains channel status information 
            short ChStatus;
            /// Contains the status information string
            string Status;

            /// Instantiate the buffer
            IOBuffer OutputBuffer = new IOBuffer(m_data_provider);
            /// Add the header and save the correct pid
            short pid = OutputBuffer.AddHeader();

            /// Add the command and increment the buffer length 				
            BufferLength += OutputBuffer.AddCommand((short)Commands.GETCHANNELSTATUS_COMMAND);

            // The channel name goes out as string AVP 30, and the status comes back in AVP 87.
            BufferLength += OutputBuffer.AddStringAVP((short)AVPCommands.AVP_CHANNEL_NAME, Channel);

            /// Store the length of the packet in the proper position of the packet
            OutputBuffer.SetPacketLength(BufferLength);

            /// Send the buffer 				 				
            if (!OutputBuffer.SendPacket()) {
                throw new CAENRFIDException("@ Communication Error [k699]");
            }

            /// Read data and place it in the buffer 
            if (!OutputBuffer.GetPacket()) {
                throw new CAENRFIDException("@ Communication Error [k700]");
            }

            /// Verify the header 				
            if (!OutputBuffer.CheckHeader(pid)) {
                throw new CAENRFIDException("@ Communication Error [k701]");
            }

            /// Verify the command 				    				
            if (!OutputBuffer.CheckCommand((short)Commands.GETCHANNELSTATUS_COMMAND)) {
                throw new CAENRFIDException("@ Communication Error [k702]");
            }

            /// Get status	
            try {
                // AVP 87 is reused here for the channel status value.
                ChStatus = OutputBuffer.getShortAVP((short)AVPCommands.AVP_BOOLEAN);

                /// Get status	
                Status = OutputBuffer.getAVPStatus();
            } catch (CAENRFIDException exc) {
                throw new CAENRFIDException(exc.ToString());
            }

            if (Status.Equals("Status_OK")) {
                /// If everything went fine, return the status.				
                return ChStatus;
            } else {
                /// throw an exception othewise 
                throw new CAENRFIDException(Status);
            }
        }

        #endregion IDS_SESSION

        #region IDS_SYSTEM_CONFIG

        /// <summary>
        /// Get the I/O direction.
        /// </summary>
        /// <returns>The I/O direction code.</returns>
        public int GetIODirection() {
            /// Set the length of the packet to be sent
            short BufferLength = HEADER_SIZE;
            /// Contains the information information
            int IODirection;
            /// Contains the status information string
            string Status;

            /// Instantiate the buffer
            IOBuffer OutputBuffer = new IOBuffer(m_data_provider);
            /// Add the header and save the correct pid
            short pid = OutputBuffer.AddHeader();

            /// Add the command and increment the buffer length 				
            BufferLength += OutputBuffer.AddCommand((short)Commands.GETIODIRECTION_COMMAND);

            /// Store the length of the packet in the proper position of the packet
            OutputBuffer.SetPacketLength(BufferLength);

            /// Send the buffer 				 				
            if (!OutputBuffer.SendPacket()) {
                throw new CAENRFIDException("@ Communication Error [k703]");
            }

            /// Read data and place it in the buffer 
            if (!OutputBuffer.GetPacket()) {
                throw new CAENRFIDException("@ Communication Error [k704]");
            }

            /// Verify the header 				
            if (!OutputBuffer.CheckHeader(pid)) {
                throw new CAENRFIDException("@ Communication Error [k705]");
            }

            /// Verify the command 				  				
            if (!OutputBuffer.CheckCommand((short)Commands.GETIODIRECTION_COMMAND)) {
                throw new CAENRFIDException("@ Communication Error [k706]");
            }

            /// Get direction	
            try {
                // The direction is a 4-byte int AVP of type 105, in both the get and the set
                // command.
                IODirection = OutputBuffer.getIntAVP((short)AVPCommands.AVP_IOREGISTER);

                /// Get status	
                Status = OutputBuffer.getAVPStatus();
            } catch (CAENRFIDException exc) {
                throw new CAENRFIDException(exc.ToString());
            }

            if (Status.Equals("Status_OK")) {
                /// If everything went fine, return direction.				
                return IODirection;
            } else {
                /// throw an exception othewise 
                throw new CAENRFIDException(Status);
            }
        }

        /// <summary>
        /// Set the I/O direction.
        /// </summary>
        /// <param name="IODirection">The I/O direction code.</param>
        public void SetIODIRECTION(int IODirection) {
            /// Set the length of the packet to be sent
            short BufferLength = HEADER_SIZE;
            /// Contains the status information string
            string Status;

            /// Instantiate the buffer
            IOBuffer OutputBuffer = new IOBuffer(m_data_provider);
            /// Add the header and save the correct pid
            short pid = OutputBuffer.AddHeader();

            /// Add the command and increment the buffer length 				
            BufferLength += OutputBuffer.AddCommand((short)Commands.SETIODIRECTION_COMMAND);

            // The direction code is sent as given. The status check below is the only validation.
            BufferLength += OutputBuffer.AddIntAVP((short)AVPCommands.AVP_IOREGISTER, IODirection);

            /// Store the length of the packet in the proper position of the packet
            OutputBuffer.SetPacketLength(BufferLength);

            /// Send the buffer 				 				
            if (!OutputBuffer.SendPacket()) {
                throw new CAENRFIDException("@ Communication Error [k707]");
            }

            /// Read data and place it in the buffer 
            if (!OutputBuffer.GetPacket()) {
                throw new CAENRFIDException("@ Communication Error [k708]");
            }

            /// Verify the header 				
            if (!OutputBuffer.CheckHeader(pid)) {
                throw new CAENRFIDException("@ Communication Error [k709]");
            }

            /// Verify the command 				  				
            if (!OutputBuffer.CheckCommand((short)Commands.SETIODIRECTION_COMMAND)) {
                throw new CAENRFIDException("@ Communication Error [k710]");
            }

            /// Get status	 			
            Status = OutputBuffer.getAVPStatus();

            if (Status.Equals("Status_OK")) {
                /// If everything went fine, return.				
                return;
            } else {
                /// throw an exception othewise 
                throw new CAENRFIDException(Status);
            }
        }

        /// <summary>
        /// Set the RS232 settings. New settings apply immediately.
        /// </summary>
        /// <param name="baud">The baud rate</param>
        /// <param name="datab">The data bits</param>
        /// <param name="stopb">The stop bits</param>
        /// <param name="parity">The parity bit setting (on/off)</param>
        /// <param name="flowc">The flow control setting</param>
        public void SetRS232(int baud, int datab, int stopb, CAENRFIDRS232Constants parity, CAENRFIDRS232Constants flowc) {
            /// Set the length of the packet to be sent
            short BufferLength = HEADER_SIZE;
            /// Contains the status information string
            string Status;

            /// Instantiate the buffer
            IOBuffer OutputBuffer = new IOBuffer(m_data_provider);
            /// Add the header and save the correct pid
            short pid = OutputBuffer.AddHeader();

            /// Add the command and increment the buffer length 				
            BufferLength += OutputBuffer.AddCommand((short)Commands.SETRS232_COMMAND);

            // The five serial settings are sent as int AVPs 96 to 100 in a single command 131. The
            // port keeps working at the old settings only until the reply comes back.
            BufferLength += OutputBuffer.AddIntAVP((short)AVPCommands.AVP_BAUDRATE, baud);
            BufferLength += OutputBuffer.AddIntAVP((short)AVPCommands.AVP_DATABIT, datab);
            BufferLength += OutputBuffer.AddIntAVP((short)AVPCommands.AVP_STOPBITS, stopb);
            // The enum values are sent as their underlying ints.
            BufferLength += OutputBuffer.AddIntAVP((short)AVPCommands.AVP_PARITY, (int)parity);
            BufferLength += OutputBuffer.AddIntAVP((short)AVPCommands.AVP_FLOWCONTROL, (int)flowc);

            /// Store the length of the packet in the proper position of the packet
            OutputBuffer.SetPacketLength(BufferLength);

            /// Send the buffer 				 				
            if (!OutputBuffer.SendPacket()) {
                throw new CAENRFIDException("@ Communication Error [k711]");
            }

            /// Read data and place it in the buffer 
            if (!OutputBuffer.GetPacket()) {
                throw new CAENRFIDException("@ Communication Error [k712]");
            }

            /// Verify the header 				
            if (!OutputBuffer.CheckHeader(pid)) {
                throw new CAENRFIDException("@ Communication Error [k713]");
            }

            /// Verify the command 				    				
            if (!OutputBuffer.CheckCommand((short)Commands.SETRS232_COMMAND)) {
                throw new CAENRFIDException("@ Communication Error [k714]");
            }

            /// Get status				
            Status = OutputBuffer.getAVPStatus();

            if (Status.Equals("Status_OK")) {
                /// If everything went fine, return				
                return;
            } else {
                /// throw an exception othewise 
                throw new CAENRFIDException(Status);
            }
        }

        /// <summary>
        /// Set the RS232 settings. New settings apply immediately.
        /// </summary>
        /// <param name="baud">The baud rate</param>
        /// <param name="datab">The data bits</param>
        /// <param name="stopb">The stop bits</param>
        /// <param name="parity">The parity bit setting (on/off)</param>
        /// <param name="flowc">The flow control setting</param>
        /// <param name="persistence">Flag for setting persistence</param>
        public void SetRS232WithPersistence(int baud, int datab, int stopb, CAENRFIDRS232Constants parity, CAENRFIDRS232Constants flowc, bool persistence) {
            /// Set the length of the packet to be sent
            short BufferLength = HEADER_SIZE;
            /// Contains the status information string
            string Status;

            /// Instantiate the buffer
            IOBuffer OutputBuffer = new IOBuffer(m_data_provider);
            /// Add the header and save the correct pid
            short pid = OutputBuffer.AddHeader();

            /// Add the command and increment the buffer length 				
            BufferLength += OutputBuffer.AddCommand((short)Commands.SETRS232_COMMAND);

            BufferLength += OutputBuffer.AddIntAVP((short)AVPCommands.AVP_BAUDRATE, baud);
            BufferLength += OutputBuffer.AddIntAVP((short)AVPCommands.AVP_DATABIT, datab);
            BufferLength += OutputBuffer.AddIntAVP((short)AVPCommands.AVP_STOPBITS, stopb);
            BufferLength += OutputBuffer.AddIntAVP((short)AVPCommands.AVP_PARITY, (int)parity);
            BufferLength += OutputBuffer.AddIntAVP((short)AVPCommands.AVP_FLOWCONTROL, (int)flowc);
            // This differs from SetRS232 only by an extra persistence AVP 87, sent as 1 or 0. Its
            // error codes repeat those of SetRS232.
            BufferLength += OutputBuffer.AddShortAVP((short)AVPCommands.AVP_BOOLEAN, Convert.ToInt16(persistence));

            /// Store the length of the packet in the proper position of the packet
            OutputBuffer.SetPacketLength(BufferLength);

            /// Send the buffer 				 				
            if (!OutputBuffer.SendPacket()) {
                throw new CAENRFIDException("@ Communication Error [k711]");
            }

            /// Read data and place it in the buffer 
            if (!OutputBuffer.GetPacket()) {
                throw new CAENRFIDException("@ Communication Error [k712]");
            }

            /// Verify the header 				
            if (!OutputBuffer.CheckHeader(pid)) {
                throw new CAENRFIDException("@ Communication Error [k713]");
            }

            /// Verify the command 				    				
            if (!OutputBuffer.CheckCommand((short)Commands.SETRS232_COMMAND)) {
                throw new CAENRFIDException("@ Communication Error [k714]");
            }

            /// Get status				
            Status = OutputBuffer.getAVPStatus();

            if (Status.Equals("Status_OK")) {
                /// If everything went fine, return				
                return;
            } else {
                /// throw an exception othewise 
                throw new CAENRFIDException(Status);
            }
        }

        #endregion IDS_SYSTEM_CONFIG

        #region Data members

        #region Miscellaneous
        /// <summary>
        /// The listener runs one inventory stream on a worker thread. It reads either framed tags
        /// or whole non-framed packets, raises an event on every pass, and clears the reader's
        /// in-progress flag under _inventory_mutex when it stops.
        /// </summary>
        private class InventoryListener {

            // things defining the kind of information wanted
            private bool ThereIsRSSI;
            private bool ThereIsTID;
            private bool ThereIsXPC;
            private bool ThereIsPC;
            private bool ThereIsPhase;
            private bool ThereIsFrequency;
            private bool IsCompact;
            private bool IsFramed;

            // the reader of interest
            private CAENRFIDReader TheReader;
            // the source
            private CAENRFIDLogicalSource TheSource;
            // the buffer with input data
            private IOBuffer mBuffer;
            // the pid of the packet
            private short HeaderID;
            // true while the listener's loop runs
            private bool loop;

            private InventorySubCommand subCommand;

            /// <summary>
            /// This flag is volatile because CancelSync sets it from another thread while runThread
            /// polls it in its loop condition.
            /// </summary>
            private volatile bool cancelRequested;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="Reader">The reader</param>
            /// <param name="sBuffer">The buffer with the data</param>
            /// <param name="Source">The source</param>
            /// <param name="headerID">The pid of the packet</param>
            /// <param name="framed">The frame mode</param>
            /// <param name="rssi">Was rssi asked?</param>
            /// <param name="TID">Was tid asked?</param>
            /// <param name="compact">Was compact structure asked?</param>
            /// <param name="XPC">Was xpc asked?</param>
            /// <param name="PC">Was no pc asked?</param>
            /// <param name="PHASE">Was no phase informatio asked?</param>
            /// <param name="FREQUENCY">Was no frequency information asked?</param>
            public InventoryListener(CAENRFIDReader Reader, IOBuffer sBuffer,
                                        CAENRFIDLogicalSource Source, short headerID, bool framed, bool rssi, bool TID, bool compact,
                                        bool XPC, bool PC, bool PHASE, bool FREQUENCY, InventorySubCommand inventorySubCommand) {
                TheReader = Reader;
                TheSource = Source;
                ThereIsRSSI = rssi;
                ThereIsTID = TID;
                ThereIsXPC = XPC;
                ThereIsPC = PC;
                ThereIsPhase = PHASE;
                ThereIsFrequency = FREQUENCY;
                IsCompact = compact;
                mBuffer = sBuffer;
                IsFramed = framed;
                HeaderID = headerID;
                subCommand = inventorySubCommand;
                cancelRequested = false;
            }


            /// <summary>
            /// Inventory will be stopped and this function will block until all
            /// running threads are stopped.
            /// When function finishes, inventory is stopped (synchronization) and
            /// inventory is ready to be restarted
            /// </summary>
            public void CancelSync() {
                // The flag is set before waiting so the worker leaves its loop on its next check.
                // The wait then ends only when runThread clears _inventory_in_progress.
                cancelRequested = true;

                // wait until all run threads finish
                bool isRunning = true;
                // This loop never ends if no runThread is running and _inventory_in_progress is
                // already true, because only runThread clears it.
                while (isRunning) {
                    // The flag is read under the same mutex runThread uses to clear it.
                    TheReader._inventory_mutex.WaitOne();
                    isRunning = TheReader._inventory_in_progress;
                    TheReader._inventory_mutex.ReleaseMutex();
                    // The one-millisecond sleep gives up the time slice so that the poll does not
                    // spin a core.
                    System.Threading.Thread.Sleep(1); // release used time-slice
                }
            }

            /// <summary>
            /// Gets the status of the inventory thread.
            /// </summary>
            /// <returns>True if the thread was evere launched and has not been stopped, false otherwise.</returns>
            public bool ThreadRunning {
                // This stays false until runThread starts, and becomes false again once the end of
                // inventory is seen.
                get { return loop; }
            }

            /// <summary>
            /// Verify if there is data ready to be read from the antenna.
            /// </summary>
            /// <returns>True if the there is data ready to be read, false otherwise.</returns>
            ///<exception cref="CAENRFIDException">CAENRFID exception is signaled if an error occurs during the action.</exception>
            public void runThread() {
                // set the thread ready to go
                loop = true;
                // bool to notify a stop detection
                bool endOfInventory = false;
                // status text for the tag-end event
                string endStatus = String.Empty;

                // counter in the buffer
                int i;
                // size of inventory
                int length;
                // single inventory event
                ArrayList notified;
                // single tag info
                CAENRFIDTag tag;
                // single inventory for the list of inventories
                CAENRFIDNotify inventory;
                // list of inventories for this event
                ArrayList list_of_inventories = new ArrayList();
                // The tags are kept alongside the notifications so the event carries both. The
                // non-framed path adds nothing to this list.
                ArrayList list_of_tags = new ArrayList();
                // loop until the stop invetory state is set
                while (loop && !cancelRequested) {
                    if (IsFramed) { // the inventory is framed
                        try {
                            // A read that throws is skipped with continue, so the loop tries
                            // again. A stream that keeps failing is left only by cancellation.
                            tag = mBuffer.getFramedTag(TheSource, ThereIsRSSI, ThereIsTID, IsCompact, ThereIsXPC, ThereIsPC, ThereIsPhase, ThereIsFrequency, out endOfInventory, out endStatus, subCommand);
                        } catch (Exception) {
                            continue;
                        }

                        // if end notified, change the thread status
                        if (endOfInventory) {
                            // The current tag, if any, is still reported before the loop ends.
                            loop = false;
                        }

                        // if there is new data collected, notify it
                        if (tag != null) {
                            list_of_tags.Add(tag);

                            inventory = new CAENRFIDNotify(tag.GetId(), // epc string
                                                        TheSource.GetName(), // source name
                                                        tag.GetLength(), // epc and length information
                                                        (short)tag.GetType(), // epc format
                                                        1, // only 1 inventory (tag)
                                                        tag.GetTimeStamp(), // the time stamp
                                                        tag.GetRSSI(), // the tag rssi
                                                        tag.GetTID(), // the tag's memory bank
                                                        tag.GetReadPoint(), // the tag's user data bank
                                                        tag.GetXPC(), // the tag's xpc
                                                        tag.GetPC(), // the tag's pc
                                                        tag.GetPhaseBegin(),
                                                        tag.GetPhaseEnd(),
                                                        tag.GetFrequency(),
                                                        tag.GetSubCommand(),
                                                        tag.GetSubCommandResultCode(),
                                                        tag.GetSubCommandData()
                                                        );

                            // add a notification to the list
                            list_of_inventories.Add(inventory);
                        }
                    } else { // the inventory is not framed
                        // verify if it is valid packet
                        if (!(mBuffer.GetPacket() && mBuffer.CheckHeader(HeaderID) && mBuffer.CheckCommand((short)Commands.NEWRAWREADID_COMMAND))) {
                            // Packets whose header pid does not match, or whose command is not 19,
                            // are dropped and the loop reads again.
                            continue;
                        }

                        // collect data inside an arraylist
                        notified = mBuffer.getNotFramedTags(TheSource, ThereIsRSSI, ThereIsTID, out endOfInventory);

                        // if end notified, change the thread status
                        if (endOfInventory) {
                            loop = false;
                        }

                        length = notified.Count;
                        if (length > 0) {
                            for (i = 0; i < length; i++) {
                                // The list is consumed from the front, so index 0 is always the
                                // next tag. The loop count comes from the length saved before any
                                // removal.
                                tag = (CAENRFIDTag)notified[0];
                                // remove the top element from the list
                                notified.RemoveAt(0);

                                inventory = new CAENRFIDNotify(tag.GetId(), // epc string
                                                            TheSource.GetName(), // source name
                                                            tag.GetLength(), // epc and length information
                                                            (short)tag.GetType(), // epc format
                                                            1, // only 1 inventory (tag)
                                                            tag.GetTimeStamp(), // the time stamp
                                                            tag.GetRSSI(), // the tag rssi
                                                            tag.GetTID(), // the tag's memory bank
                                                            tag.GetReadPoint(), // the tag's user data bank
                                                            tag.GetXPC(), // the tag's xpc
                                                            tag.GetPC()); // the tag's pc

                                // add a notification to the list
                                list_of_inventories.Add(inventory);
                            }
                        }
                    }

                    // create the event to notify, this works for full inventory and for 
                    // framed inventory
                    CAENRFIDEventArgs theEvent;
                    // An event is raised on every pass, even with no tags. In that case the event
                    // argument is null, so handlers must accept null.
                    if (list_of_inventories.Count == 0) {
                        theEvent = null;
                    } else {
                        theEvent = new CAENRFIDEventArgs(list_of_inventories, list_of_tags);
                    }
                    // call the event
                    TheReader.fireCAENRFIDEvent(TheReader, theEvent);

                    // clear the list of inventories
                    list_of_inventories.Clear();
                    // Both lists are cleared after the event fires and are reused on the next
                    // pass.
                    list_of_tags.Clear();
                }

                // notify to the thread waiting for the completion of the ending of the thread that
                // the inventory is completed
                TheReader._inventory_mutex.WaitOne();
                // This is cleared before the tag-end event fires, so CancelSync may return before
                // that event is raised.
                TheReader._inventory_in_progress = false;
                TheReader._inventory_mutex.ReleaseMutex();


                // notify that the tag end was detected
                if (!String.IsNullOrEmpty(endStatus)) {
                    // The tag-end event fires only when the framed path set a non-empty end
                    // status. The non-framed path never sets it.
                    TheReader.fireCAENRFIDEventInventoryTagEnd(TheReader, new CAENRFIDEventInventoryTagEndEventArgs(endStatus));
                }
            }
        }

        private partial class IOBuffer {

            // input and output buffers
            private ByteBuffer OBuffer, IBuffer;
            // here we store the pid for the packets
            private short m_pid;
            private DataProvider m_data_provider;

            /// <summary>
            /// Create a buffer where input and output are mixed. This has to be called prior to any
            /// other function in this class. You should allways create buffers instances in these cases.
            /// </summary>
            /// <param name="data_provider">The reader data_provider.</param>
            public IOBuffer(DataProvider data_provider) {
                m_data_provider = data_provider;
            }

            /// <summary>
            /// This function adds a 'standard' header to the buffer. It is the client responsibility
            /// to specify the correct data length (the length of the buffer itself is corrected during sending)
            /// </summary>
            /// <returns>The pid specified in the header.</returns>
            public short AddHeader() {
                // Every packet opens with the preamble, the pid from the data provider and the
                // fixed version word. The pid is taken here, before sending, so the packet built
                // with this header must be the next one sent. Otherwise the pid that CheckHeader
                // compares against will not match the reply.
                short preamble = unchecked((short)0x8001);
                // need this so that data is swapped on windows systems
                int version = 21336;

                ///  This is a problem, I need to provide the correct pid BEFORE sending the packet.
                ///  This would mean that everytime I want to sent something I would have to make sure
                ///  that the when I AddHeader, it is actually the next packet to be sent. I can't send
                ///  something in the middle for example.
                
                m_pid = m_data_provider.NextPid;

                // The buffer starts at 18 bytes so that only the header fits. Each Add*AVP call
                // grows it by copying into a larger array, so the final capacity always equals the
                // bytes written.
                OBuffer = ByteBuffer.allocate(18);
                OBuffer.putShort(preamble);
                // The caller keeps the returned pid and passes it to CheckHeader, which ties the
                // reply to this request.
                OBuffer.putShort(m_pid);
                OBuffer.putInt(version);

                // at the moment the length cannot be added 
                // because the packet is built in several steps.
                // we still need to skip the length, so we
                // just increment the pointer by 2
                OBuffer.position(HEADER_SIZE);

                // The two length bytes at offset 8 are skipped here and left as zero.
                // SetPacketLength fills them in later, once all AVPs have been added.
                return m_pid;
            }

            protected internal short getAVPPid() {
                return m_data_provider.getAVPPid();
            }
            /// <summary>
            /// This replaces OBuffer with a single-byte packet that has no header. It must not be
            /// mixed with AddCommand or the AVP calls, which expect a header to be present.
            /// </summary>
            protected internal void AddAbortCode() {
                // abort request command signature
                byte[] abortreq = new byte[] { 0xab };

                OBuffer = ByteBuffer.allocate(abortreq.Length);
                OBuffer.put(abortreq);
            }

            /// <summary>
            /// Add a command to the packet.
            /// </summary>
            /// <param name="c">The requested command.</param>
            /// <returns>The added size.</returns>
            public short AddCommand(short c) {
                // add null packet length
                OBuffer.putShort((short)0);
                // add payload length
                OBuffer.putShort((short)0x8);
                // add VDP identifier
                OBuffer.putShort((short)AVPCommands.AVP_COMMAND);
                // put the command
                OBuffer.putShort(c);
                // The command is encoded as an 8-byte AVP: a zero word, the length 8, the type 1
                // and the command code. The returned 8 is added to the running packet length.
                return (short)0x8;
            }

            /// <summary>
            /// Add a short type AVP to the packet.
            /// </summary>
            /// <param name="AVPType">The type of the AVP.</param>
            /// <param name="value">The requested command.</param>
            /// <returns>The added size.</returns>
            protected internal short AddShortAVP(short AVPType, short value) {

                // The capacity works as the write offset because every append grows the array to
                // exactly the size written so far. Example: an 18-byte header plus an 8-byte
                // command gives capacity 26, so the next AVP lands at offset 26.
                int length = OBuffer.capacity();
                byte[] tmp = OBuffer.array();
                byte[] newbuffer = new byte[length + 8];

                Array.Copy(tmp, 0, newbuffer, 0, tmp.Length);
                OBuffer = ByteBuffer.wrap(newbuffer);
                OBuffer.position(length);

                // add null packet length
                OBuffer.putShort((short)0);
                // add payload length
                OBuffer.putShort((short)0x8);
                // add VDP identifier
                OBuffer.putShort((short)AVPType);
                // put the command
                OBuffer.putShort(value);
                // A short AVP is always 8 bytes: a zero word, the length word, the type word and a
                // 2-byte value.
                return (short)0x8;
            }

            /// <summary>
            /// Add an integer size AVP to the packet.
            /// </summary>
            /// <param name="AVPType">The type of the AVP.</param>
            /// <param name="value">The requested command.</param>
            /// <returns>The added size.</returns>
            protected internal short AddIntAVP(short AVPType, int value) {

                // An int AVP takes 10 bytes, because the value is 4 bytes instead of 2.
                int length = OBuffer.capacity();
                byte[] tmp = OBuffer.array();
                byte[] newbuffer = new byte[length + 10];

                Array.Copy(tmp, 0, newbuffer, 0, tmp.Length);
                OBuffer = ByteBuffer.wrap(newbuffer);
                OBuffer.position(length);

                // add null packet length
                OBuffer.putShort((short)0);
                // add payload length
                OBuffer.putShort((short)0xa);
                // add VDP identifier
                OBuffer.putShort((short)AVPType);
                // put the command
                OBuffer.putInt(value);
                return (short)0xa;
            }
            
            /// <summary>
            /// Add a AVP type string to the packet.
            /// </summary>
            /// <param name="AVPType">The type of the AVP.</param>
            /// <param name="value">The requested command.</param>
            /// <returns>The added size.</returns>
            protected internal short AddStringAVP(short AVPType, String value) {
                // The size is computed from value.Length, which counts UTF-16 characters, not the
                // UTF-8 bytes written later. An ASCII value like "Source_0" gives 8 + 1 + 6 = 15
                // bytes.
                int length = OBuffer.capacity();
                byte[] strb;
                byte[] tmp = OBuffer.array();
                // A null value throws a NullReferenceException here, before the buffer is changed.
                // An empty string still yields a 7-byte AVP that holds only the terminator.
                byte[] newbuffer = new byte[length + value.Length + 1 + 6];

                Array.Copy(tmp, 0, newbuffer, 0, tmp.Length);
                OBuffer = ByteBuffer.wrap(newbuffer);
                OBuffer.position(length);

                // add null packet length
                OBuffer.putShort((short)0);
                // add payload length
                OBuffer.putShort((short)(value.Length + 1 + 6));
                // add VDP identifier
                OBuffer.putShort((short)AVPType);
                // put the command
                strb = System.Text.Encoding.UTF8.GetBytes(value);
                OBuffer.put(strb);
                // A zero terminator follows the string and is counted in the "+ 1" of the length.
                OBuffer.put((byte)0);

                return (short)(value.Length + 1 + 6);
            }

            /// <summary>
            /// Add a AVP type binary to the packet.
            /// </summary>
            /// <param name="AVPType">The type of the AVP.</param>
            /// <param name="value">The requested command.</param>
            /// <returns>The added size.</returns>
            protected internal short AddDataAVP(short AVPType, byte[] value) {

                int length = OBuffer.capacity();
                byte[] tmp = OBuffer.array();
                // The data AVP adds only a 6-byte prefix and appends the raw bytes without padding
                // or a terminator. A null array throws here.
                byte[] newbuffer = new byte[length + value.Length + 6];

                Array.Copy(tmp, 0, newbuffer, 0, tmp.Length);
                OBuffer = ByteBuffer.wrap(newbuffer);
                OBuffer.position(length);

                // add null packet length
                OBuffer.putShort((short)0);
                // add payload length
                OBuffer.putShort((short)(value.Length + 6));
                // add VDP identifier
                OBuffer.putShort((short)AVPType);
                // put the command
                OBuffer.put(value);

                return (short)(value.Length + 6);
            }

            /// <summary>
            /// Set the length of the complete packet in the right spot of the buffer.
            /// </summary>
            /// <param name="l">The length of the packet.</param>
            protected internal void SetPacketLength(short l) {
                // Offset 8 is the length slot reserved by AddHeader, right after the 2-byte
                // preamble, 2-byte pid and 4-byte version. The position is left after the slot, so
                // any later append must reset it from capacity, as the Add*AVP methods do.
                OBuffer.position(0x8);
                //Data Length
                OBuffer.putShort(l);
            } //End of method SetPacketLength

            /// <summary>
            /// Get the length of the complete packet from the right spot of the buffer.
            /// </summary>
            /// <returns>The length of the packet.</returns>
            protected internal short GetPacketLength() {
                // The stream position is saved and restored so that reading the length does not
                // move the write pointer.
                int tmp = OBuffer.position();
                OBuffer.position(0x8);
                //Data Length
                short ret = OBuffer.getShort();
                OBuffer.position(tmp);
                return ret;
            } //End of method GetPacketLength

            /// <summary>
            /// Sends a packet.
            /// </summary>
            /// <returns>True if the packet is correctly sent, false otherwise.</returns>
            ///<exception cref="CAENRFIDException">CAENRFID exception is signaled if an error occurs during the action.</exception>
            protected internal bool SendPacket() {
                // The whole OBuffer is handed to the data provider. This is why the length must be
                // set before sending.
                return m_data_provider.SendPacket(OBuffer);
            }
        }

        /// <summary>
        /// These are fixed lists of four source names and four antenna names.
        /// </summary>
        private static string[] _source_names = { "Source_0", "Source_1", "Source_2", "Source_3" };
        private static string[] _antennae = { "Ant0", "Ant1", "Ant2", "Ant3" };
        /// <summary>
        /// The timeout is stored as a plain long with no unit stated in this file.
        /// </summary>
        private static long Timeout = 10000;
        #endregion

        #endregion

    }//End of class 
}//End of namespace
