namespace FENTETRO.NevoCommon.Actions
{
    /// <summary>
    /// Success is 0, so a default ActionResult reads as success; Execute sets Failed explicitly.
    /// </summary>
    public enum ActionResult : int
    {
        Success = 0,
        Failed,
        NoConnection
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
    }

    public enum NevoActionStatus : int
    {
        IRStart = 0,
        IRStop,
        IRSuccess,
        IRFail,
        IRNoConnection
    }

    public delegate void NevoActionStatusEvent(NevoActionStatus status, NevoAction action);
}
