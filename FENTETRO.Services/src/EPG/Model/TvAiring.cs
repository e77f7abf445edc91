/*
 * Models one scheduled airing of a program on a channel, storing the start in local time and
 * deriving the end time from a duration in minutes. Airings sort by start time. When two start
 * together, they sort by channel number if both channels parse as positive numbers, and by the
 * ordinal channel text otherwise. TvAiringEx adds a reference to the program, and that reference
 * is left out of serialization.
 */
using System;

namespace FENTETRO.Services.EPG.Model
{
    [Serializable]
    public class TvAiring : IComparable<TvAiring>
    {
        public DateTime AiringEndTime;
        public DateTime AiringTime;
        public float ChannelNumeric;
        public int Duration;
        public bool ImageRequested;
        public TvAiring Next;
        public TvAiring Previous;
        public string ProgramId;
        public int SourceId;

        private string _channel;

        public TvAiring()
        {
        }

        public TvAiring(string programId, DateTime airingTime, int duration, string channel, int sourceId)
        {
            ProgramId = programId;
            // The start is converted to local time before the end is derived from it. For example,
            // a start of 20:00 with a duration of 30 gives an end of 20:30.
            AiringTime = airingTime.ToLocalTime();
            Duration = duration;
            AiringEndTime = AiringTime.AddMinutes(duration);
            Channel = channel;
            SourceId = sourceId;

            // A channel of "5.1" parses to 5.1. A channel of "ESPN" fails to parse and is set to
            // 0, which makes CompareTo fall back to comparing the channel text.
            if (!float.TryParse(Channel, out ChannelNumeric))
            {
                ChannelNumeric = 0;
            }
        }

        public string Channel
        {
            get { return _channel; }
            private set { _channel = value; }
        }

        public string ChannelKey
        {
            get { return string.Format("{0}-{1}", SourceId, Channel); }
        }

        public int CompareTo(TvAiring other)
        {
            int result = AiringTime.CompareTo(other.AiringTime);
            if (result == 0)
            {
                // Both channel numbers must be positive to compare them as numbers. If either
                // channel is text, both are compared as text, so "10" sorts before "9".
                if(ChannelNumeric > 0 && other.ChannelNumeric > 0)
                {
                    result = ChannelNumeric.CompareTo(other.ChannelNumeric);
                }
                else
                {
                    result = string.CompareOrdinal(Channel, other.Channel);
                }
            }

            return result;
        }

		public string GetProgramTime()
		{
			return string.Format("{0} - {1}", AiringTime.ToShortTimeString(), AiringEndTime.ToShortTimeString());
		}

		public bool SameAs(TvAiring other)
		{
			// Start times must match to the exact tick. These are the same three values that
			// TvAirings combines into its duplicate key.
			return ProgramId == other.ProgramId && AiringTime.Ticks == other.AiringTime.Ticks &&
					ChannelKey == other.ChannelKey;
		}
    }

	[Serializable]
	public class TvAiringEx : TvAiring
	{
		/// <summary>
		/// This field is not serialized, so after deserialization Program is null.
		/// </summary>
		[NonSerialized]
		public TvProgram Program;

		public TvAiringEx(string programId, DateTime airingTime, int duration, string channel, int sourceId, TvProgram program) :
			base(programId, airingTime, duration, channel, sourceId)
		{
			Program = program;
		}
	}
}
