namespace FENTETRO.Services.EPG.Model
{
    /// <summary>
    /// Chooses which programs a listing query returns by start time.
    /// </summary>
    public enum ProgramFilter //Currently there are four options: On Now, On Next, Select Time, All
    {
        All = 0,        //All two hours / 4 hours (time might not be important)

        //These FilterOptions currently determine the program start time
        OnNow = 1,       //only the ongoing programs from current moment
        /// <summary>
        /// Its time window is two hours from the current time.
        /// </summary>
        OnNext = 2,      //Shows the programs next in the current time (equivalent to we select todays time and now 2 hour range)
        /// <summary>
        /// Its time window is two hours from the chosen time.
        /// </summary>
        SelectTime = 3  //Select time shows all the programs from the select time to the start time + 2 hours
    }
}
