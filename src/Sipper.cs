namespace InstrumentInterface
{
    public enum SipDirection
    {
        FORWARD,
        REVERSE
    };

    public enum SipOption
    {
        /// <summary>
        /// The order of these values is fixed by existing measure options. Reordering them or
        /// adding values before the end changes the stored numbers.
        /// </summary>
        SIP_MEASURE_RETURN,  /// XXXX __ CAUTION: THIS IS HARD CODED BASED ON THE PREEXISTING MEAUSRE OPTIONS XXXX 
        SIP_MEASURE_RINSE,
        SIP_BY_SWITCH_PRESS,
        SIP_AUTOSAMPLER
    };

    public enum SipSpeed
    {
        /// <summary>
        /// FAST is zero, so an uninitialised SipSpeed means FAST, not NORMAL.
        /// </summary>
        NORMAL = 1,
        FAST = 0
    };
}
