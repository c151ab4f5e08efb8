/*
 * Declares, inside the reader class, numeric codes for configuration parameters, custom tag
 * commands and air protocols. It also declares private delegate types for raising tag, mode and
 * inventory-end events. All three enums are protected internal and give every member an explicit
 * value, so the order of members in the source does not change the numbers they convert to.
 */
using System;
using static com.renvolor.RFIDLibrary.CAENRFIDTag.MemBanks;
using com.renvolor.RFIDLibrary.Data;
using System.Runtime.CompilerServices;

namespace com.renvolor.RFIDLibrary
{
    public partial class CAENRFIDReader: IDisposable
    {
        /// <summary>
        /// Numbers 9 and 14 are not assigned: CONFIG_INV_COUNT skips past 9 and CONFIG_QUIETTIME
        /// skips past 14. New entries cannot assume the values are consecutive.
        /// </summary>
        protected internal enum Config
        {
            CONFIG_READCYCLE = 0,
            CONFIG_OBSERVEDTHRESHOLD = 1,
            CONFIG_LOSTTHRESHOLD = 2,
            CONFIG_G2_Q_VALUE = 3,
            CONFIG_G2_SESSION = 4,
            CONFIG_G2_TARGET = 5,
            CONFIG_G2_SELECTED = 6,
            CONFIG_ISO18006B_DESB = 7,
            CONFIG_DWELL_TIME = 8,
            CONFIG_INV_COUNT = 10,
            CONFIG_G2_Q_MIN = 11,
            CONFIG_G2_Q_MAX = 12,
            CONFIG_TID_LENGTH = 13,
            CONFIG_QUIETTIME = 15,
            CONFIG_G2_NUM_MIN_Q = 16,
            CONFIG_G2_SELECT_TARGET = 17,
            CONFIG_G2_SELECT_ACTION = 18,
            CONFIG_G2_SELECT_TRUNCATE = 19
        }
        /// <summary>
        /// Values run without gaps from 0 to 48 in declaration order, so the next member appended
        /// would take 49 to keep the sequence unbroken.
        /// </summary>
        protected internal enum CustomCommandCode
        {
            Hitachi_readLock = 0,
            Hitachi_WriteMultipleWords = 1,
            Hitachi_BlockLock = 2,
            Hitachi_BlockReadLock = 3,
            Hitachi_GetSystemInformation = 4,
            Hitachi_SetAttenuate = 5,
            Fujitsu_Refresh = 6,
            Fujitsu_ChgWordLock = 7,
            Fujitsu_ChgBlockLock = 8,
            Fujitsu_ReadBlockLock = 9,
            Fujitsu_ChgBlockGroupPassword = 10,
            Fujitsu_BurstWrite = 11,
            Fujitsu_BurstErase = 12,
            NXP_ReadProtect = 13,
            NXP_ResetReadProtect = 14,
            NXP_ChangeEAS = 15,
            NXP_EAS_Alarm = 16,
            NXP_Calibrate = 17,
            NXP_ChangeConfig = 18,
            EM4325_GetUID = 19,
            EM4325_GetSensorData = 20,
            EM4325_SendSPI = 21,
            EM4325_ResetAlarms = 22,
            ISO180006C_BroadcastSync = 23,
            IDS_SL900A_Initialize = 24,
            IDS_SL900A_SetLog = 25,
            IDS_SL900A_StartLog = 26,
            IDS_SL900A_EndLog = 27,
            IDS_SL900A_GetSensorValue = 28,
            IDS_SL900A_GetLogState = 29,
            OridaoBegin = 30,
            OridaoCommand = 31,
            OridaoEnd = 32,
            IDS_SL900A_SetLogLimits = 33,
            IDS_SL900A_GetMeasurementSetup = 34,
            IDS_SL900A_GetCalibrationData = 35,
            IDS_SL900A_OpenArea = 36,
            IDS_SL900A_SetPassword = 37,
            IDS_SL900A_GetBatteryLevel = 38,
            RFMicron_MAGNUSS3_ReadTemperature = 39,
            RFMicron_MAGNUSS3_ReadSensor = 40,
            RFMicron_MAGNUSS2_ReadSensor = 41,
            NXP_EnableBrandIdentifier = 42,
            AVERY_SET_COMPOUND_DATA_GENERIC_CUSTOM_REGISTER_1 = 43,
            AVERY_SET_COMPOUND_DATA_GENERIC_CUSTOM_REGISTER_2 = 44,
            AVERY_RUN = 45,
            PRBS = 46,
            CUSTOM_HOP_TABLES = 47,
            NXP_Transparent_Command = 48
        }
        /// <summary>
        /// This is a distinct type from CAENRFIDProtocol, the type CAENRFIDTag stores, so
        /// converting between the two needs an explicit cast.
        /// </summary>
        protected internal enum Proto
        {
            PROTO_ISO180006B = 0,
            PROTO_EPCC1G1 = 1,
            PROTO_ISO180006A = 2,
            PROTO_EPCC1G2 = 3,
            PROTO_MULTI = 4,
            PROTO_EPC119 = 5
        }

        /// <summary>
        /// Unlike the public handler delegates, these take only the event arguments and have no
        /// sender parameter.
        /// </summary>
        private delegate void eventDelegate(CAENRFIDEventArgs e);
        private delegate void eventModeDelegate(CAENRFIDEventModeEventArgs e);
        private delegate void errorDelegate(CAENRFIDEventInventoryTagEndEventArgs errorMessage);
    }
}
