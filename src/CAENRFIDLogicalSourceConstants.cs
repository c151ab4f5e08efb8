namespace com.renvolor.RFIDLibrary
{
    /// <summary>
    /// Logical Source Constants enumeration
    /// </summary>
    public enum CAENRFIDLogicalSourceConstants
    {
        /***** C1G2 BaseBand Parameters *****/
        /** C1G2 Logical Source: session */
        EPC_C1G2_SESSION_S0,
        /// <summary>
        /// Many members share numeric values (for example SESSION_S0, TARGET_A, SELECTED and
        /// ACTION_000 are all 0). Because of that, converting a value back to a name is ambiguous,
        /// and ToString may return any of the equal names.
        /// </summary>
        EPC_C1G2_SESSION_S1,
        EPC_C1G2_SESSION_S2,
        EPC_C1G2_SESSION_S3,
        /** C1G2 Logical Source: target */
        EPC_C1G2_TARGET_A = 0,
        EPC_C1G2_TARGET_B,
        EPC_C1G2_DUAL_TARGET,
        /** C1G2 Logical Source: Selected */
        EPC_C1G2_SELECTED_YES = 3,
        EPC_C1G2_SELECTED_NO = 2,
        EPC_C1G2_ALL_SELECTED = 0,
        //C1G2 Logical Source: Select target
        EPC_C1G2_SELECT_TARGET_SESSION0 = EPC_C1G2_SESSION_S0,
        EPC_C1G2_SELECT_TARGET_SESSION1 = EPC_C1G2_SESSION_S1,
        EPC_C1G2_SELECT_TARGET_SESSION2 = EPC_C1G2_SESSION_S2,
        EPC_C1G2_SELECT_TARGET_SESSION3 = EPC_C1G2_SESSION_S3,
        /// <summary>
        /// Follows SESSION3, which is 3, so this member takes 4.
        /// </summary>
        EPC_C1G2_SELECT_TARGET_SELECTEDFLAG,
        //C1G2 Logical Source: Select action
        EPC_C1G2_SELECT_ACTION_000 = 0,
        EPC_C1G2_SELECT_ACTION_001,
        EPC_C1G2_SELECT_ACTION_010,
        EPC_C1G2_SELECT_ACTION_011,
        EPC_C1G2_SELECT_ACTION_100,
        EPC_C1G2_SELECT_ACTION_101,
        EPC_C1G2_SELECT_ACTION_110,
        EPC_C1G2_SELECT_ACTION_111,
        //C1G2 Logical Source: Select truncate
        EPC_C1G2_SELECT_TRUNCATE_TRUE = 1,
        /// <summary>
        /// The name reads C1C2, not C1G2. It keeps that spelling because renaming it would break
        /// callers.
        /// </summary>
        EPC_C1C2_SELECT_TRUNCATE_FALSE = 0
    }
}
