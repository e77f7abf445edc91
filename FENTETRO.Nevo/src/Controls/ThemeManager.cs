/*
 * Registry for the app, remote, button, first-launch and tutorial themes. The NevoTheme given to
 * the constructor is always AppTheme. Remote and button themes are found by name and fall back to
 * the first one registered. The tutorial theme falls back to NevoSmart's tutorial theme when none
 * is loaded, and adding one raises TutorialsLoaded.
 */
using System.Collections.Generic;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls
{
    public class ThemeManager
    {
        protected List<ButtonTheme> _buttonThemes = new List<ButtonTheme>();
        protected List<NevoTheme> _nevoThemes = new List<NevoTheme>();
        protected List<RemoteTheme> _remoteThemes = new List<RemoteTheme>();
        protected FirstTimeLaunchTheme _firstTimeLaunchTheme;
        protected TutorialTheme _tutorials;

        public ThemeManager(NevoTheme theme)
        {
            _nevoThemes.Add(theme);
        }

        public NevoTheme AppTheme
        {
            // Index 0 is the theme passed to the constructor, so this always has a value.
            get { return _nevoThemes[0]; }
        }

        public FirstTimeLaunchTheme FirstTimeLaunchTheme
        {
            get { return _firstTimeLaunchTheme; }
        }

        public TutorialTheme TutorialTheme
        {
            get { return _tutorials == null ? NevoSmart.Instance.NevoTutorialTheme : _tutorials; }
        }

        public event EmptyDelegate TutorialsLoaded;

        public void Add(RemoteTheme theme)
        {
            _remoteThemes.Add(theme);
        }

        public void Add(ButtonTheme theme)
        {
            _buttonThemes.Add(theme);
        }

        /// <summary>
        /// Each call replaces the previous first-launch theme instead of adding to a list.
        /// </summary>
        public void Add(FirstTimeLaunchTheme theme)
        {
            _firstTimeLaunchTheme = theme;
        }

        public void Add(TutorialTheme theme)
        {
            _tutorials = theme;
            // Handlers run after _tutorials is set, so they see the new theme through
            // TutorialTheme.
            if (TutorialsLoaded != null)
            {
                TutorialsLoaded();
            }
        }

        public ButtonTheme GetButtonTheme(string name)
        {
            for (int i = 0; i < _buttonThemes.Count; i++)
            {
                ButtonTheme theme = _buttonThemes[i];
                if (theme.Name == name)
                {
                    return theme;
                }
            }
            // An unknown name returns the first registered button theme. If none is registered,
            // the index throws ArgumentOutOfRangeException.
            return _buttonThemes[0];
        }

        public RemoteTheme GetRemoteTheme(string name)
        {
            for (int i = 0; i < _remoteThemes.Count; i++)
            {
                RemoteTheme theme = _remoteThemes[i];
                if (theme.Name == name)
                {
                    return theme;
                }
            }
            // Like GetButtonTheme, this falls back to the first remote theme and throws if the
            // list is empty.
            return _remoteThemes[0];
        }

        public void RemoveTutorialTheme()
        {
            if (_tutorials != null)
            {
                // The textures are freed before the reference is dropped, and afterwards
                // TutorialTheme returns the NevoSmart fallback.
                _tutorials.FreeTextures();
                _tutorials = null;
            }
        }
    }
}
