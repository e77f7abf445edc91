// Stand-in of Android.Media: the audio manager and media player the app's AudioHelper calls. There is
// no sound device here: a click effect is printed ("[sound] click"), players are accepted and play nothing.
using Android.Content;
using Android.Runtime;

namespace Android.Media
{
	public enum Stream
	{
		VoiceCall = 0,
		System = 1,
		Ring = 2,
		Music = 3
	}

	public enum SoundEffect
	{
		Click = 0
	}

	public class AudioManager : Java.Lang.Object
	{
		public int GetStreamVolume(Stream streamType)
		{
			return 0;
		}

		public void PlaySoundEffect(SoundEffect effectType, float volume)
		{
			StandInHost.Print("[sound] " + effectType.ToString().ToLowerInvariant());
		}
	}

	public class MediaPlayer : Java.Lang.Object
	{
		public static MediaPlayer Create(Context context, int resid)
		{
			return new MediaPlayer();
		}

		public void Start() { }

		public void Pause() { }

		public void Stop() { }

		public void Release() { }
	}
}
