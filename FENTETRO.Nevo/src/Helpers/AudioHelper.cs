using System;

#if __ANDROID__
using Android.Content;
using Android.Media;
#endif

using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Helpers
{
    static class AudioHelper
    {
#if __ANDROID__
        static AudioManager AndroidAudioManager;

        private static MediaPlayer AndroidMediaPlayer;

        private static Context ApplicationContext;

        public static AudioManager AudioManager
        {
            get
            {
                return AndroidAudioManager;
            }
        }

#endif

        public static FENTETRO.Nevo.Config.Configuration Config
        {
            get { return NevoSmart.Instance.Config; }
        }

        public static float CurrentSystemVolume
        {
            get
            {
#if __ANDROID__
                return AndroidAudioManager.GetStreamVolume(Stream.System);
#endif
            }
        }

        public static bool IsSoundOn
        {
            get
            {
                return FENTETRO.Nevo.AppSettings.Instance.SoundOn;
            }
        }

        public static void AudioClick()
        {
            try
            {
#if __ANDROID__
                if (AndroidAudioManager != null && IsSoundOn)
                {
                    AndroidAudioManager.PlaySoundEffect(SoundEffect.Click, 0.4f);
                }
#endif
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }
        }

        public static void Initialize(
#if __ANDROID__
       Context context
#endif   
        )
        {
#if __ANDROID__
            ApplicationContext = context;
            if (context != null)
            {
                AndroidAudioManager = (AudioManager)context.GetSystemService(Context.AudioService);
            }
#endif
        }

        public static void PauseMediaPlayer()
        {
#if __ANDROID__
            try
            {
                if (AndroidMediaPlayer != null)
                {
                    AndroidMediaPlayer.Pause();
                }
            }
            catch (Exception e)
            {
            }
#endif
        }

        public static void ReleaseMediaPlayer()
        {
#if __ANDROID__
            try
            {
                if (AndroidMediaPlayer != null)
                {
                    AndroidMediaPlayer.Release();
                    AndroidMediaPlayer = null;
                }
            }
            catch (Exception e)
            {
            }
#endif
        }

        public static void Shutdown()
        {
            ReleaseMediaPlayer();
        }

        public static void StartMediaPlayer(
#if __ANDROID__
            int rscId
#endif
            )
        {
#if __ANDROID__
            try
            {
                if (AndroidMediaPlayer != null)
                {
                    AndroidMediaPlayer.Release();
                }

                AndroidMediaPlayer = MediaPlayer.Create(ApplicationContext, rscId);
                if (AndroidMediaPlayer != null)
                {
                    AndroidMediaPlayer.Start();
                }
            }
            catch (Exception e)
            {
            }
#endif
        }

        public static void StopMediaPlayer()
        {
#if __ANDROID__
            try
            {
                if (AndroidMediaPlayer != null)
                {
                    AndroidMediaPlayer.Stop();
                }
            }
            catch (Exception e)
            {
            }
#endif
        }
    }
}
