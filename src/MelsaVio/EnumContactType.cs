/*
 * Enumerates ladder contact kinds and timer/counter kinds as byte-backed values.
 */
namespace MelsaVio
{
    public enum EnumContactType : byte
    {
        NO_Contact = 0,
        NC_Contact,
        Output_Contact,
        TC_Contact,
        Short_Contact,
        Short_Output_Contact,
        Jump_Contact,
        Compare_Contact,
        Move_Contact,
        Reset_Contact,
        ReceiveMessage_Contact,
        SendMessage_Contact,
        Math_Contact,
        EventLog_Contact,
        DataConvert_Contact,
        MDI_Contact,
        HomeAxis_Contact,
        Arm_Contact,
        LadderSub_Contact,
        Lookup_Contact,
        /// <summary>
        /// Follows the last real kind, so it equals 20, the number of kinds.
        /// </summary>
        MAX_CONTACTS
    }

    /// <summary>
    /// Starts at 1, so 0 is not a defined timer/counter kind; DN_CNT is 5.
    /// </summary>
    public enum EnumTCType : byte
    {
        TON = 1,
        TOFF,
        RTO,
        UP_CNT,
        DN_CNT
    }
}
