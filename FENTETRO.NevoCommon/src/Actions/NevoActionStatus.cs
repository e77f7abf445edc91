namespace FENTETRO.NevoCommon.Actions
{
    /// <summary>
    /// Success is 0, so a default ActionResult reads as success; Execute sets Failed explicitly.
    /// </summary>
    public enum ActionResult : int
    {
        Success = 0,
        Failed,
        NoConnection,

        // Other spellings, as NevoActionManager writes them.
        Fail = Failed,
        Timeout = NoConnection
    }

    public enum ActionType : int
    {
        None = 0,

        SendIR,
        SendIRMacro,
        SendIRDuration,
        StopIR,

        PageJump,

        Delay,

        Callback,

        /// <summary>
        /// The explicit values 100 and 101 keep these apart from the IR action kinds.
        /// </summary>
        SendSimpleHTTP = 100,
        SendSimpleSerial = 101,

        // Another spelling, as NevoActionManager writes it.
        SendIrDuration = SendIRDuration,
    }

    public enum NevoActionStatus : int
    {
        IRStart = 0,
        IRStop,
        IRSuccess,
        IRFail,
        IRNoConnection,

        // Other spellings, as the action manager and the views write them. Completed is the end
        // of a macro or a stop, so it is IRStop; Error is counted towards the IR-bridge warning,
        // so it is the no-connection status.
        SendIR = IRStart,
        SendingIR = IRStart,
        InProgress = IRStart,
        Processing = IRStart,
        Completed = IRStop,
        Complete = IRStop,
        Success = IRSuccess,
        Fail = IRFail,
        Failed = IRFail,
        Error = IRNoConnection,
        ConnectionTimeout = IRNoConnection
    }

    public delegate void NevoActionStatusEvent(NevoActionStatus status, NevoAction action);
}
