namespace FENTETRO.NevoCommon.Setup.SmartSearch
{
    /// <summary>
    /// Progress of the codeset search, from Idle through the failure and match outcomes.
    /// </summary>
    public enum CodeSearchStatus : int
    {
        Idle = 0,
        Searching, Candidate, Failed, FailedMaxTests, BestMatch, BestMatchMaxTests, PerfectMatch,
        // Never returned by SetupMap.
        DecreaseAccuracy,

        // Other spellings, as the smart code test writes them.
        ContinueSearch = Searching,
        IncreaseAccuracy = Candidate,
        NoMatch = Failed,
        Err = FailedMaxTests,
        ModerateMatch = BestMatch,
        BorderLineMatch = BestMatchMaxTests,
        ExactMatch = PerfectMatch
    };
}
