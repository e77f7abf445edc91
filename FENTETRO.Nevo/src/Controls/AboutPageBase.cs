/*
 * Base for full-size pages opened from an about menu. The panel takes its parent's size, and
 * InitPage lays out a 65-pixel header band with the centered title and a back button. Subclasses
 * override InitPage, call the base first, and place content below the band; pressing back hides
 * the page through Show and makes the parent visible again.
 */
using System;
using com.fentetro.nevo.render;
using System.Text;
using FENTETRO.Nevo.Views.Buttons;

namespace FENTETRO.Nevo.Controls
{
    public abstract class AboutPageBase : Panel
    {
        #region Protexted Fields
        protected WizardBackButtonView _btnBack;
        protected ThemeManager _themes;
        #endregion

        #region Private Fields
        private String _title;
        #endregion

        #region Public Properties
        #endregion

        #region Constructors
        protected AboutPageBase(Drawable parent, ThemeManager themes, String title)
            : base(parent.Width,parent.Height)
        {
            _themes = themes;
            _title = title;
            // InitPage runs inside the base constructor, so subclass overrides execute before
            // their own constructor bodies, and _title is assigned first because InitPage reads
            // it.
            InitPage(themes);
        }
        #endregion

        #region Public Methods
        #endregion

        #region Protexted Methods
        protected virtual void InitPage(ThemeManager themes)
        {
            Text txtTitle = new Text(themes.AppTheme.GetFontFor(NevoTheme.Elements.PopupText), _title);
            Add((base.CenterX - txtTitle.CenterX), (65 - txtTitle.Height) / 2, txtTitle);

            _btnBack = new WizardBackButtonView(themes.AppTheme, NevoResourceManager.GetString("Bt_Back"));
            _btnBack.Clicked += OnBackbutton_Clicked;
            Add(10, (65 - _btnBack.Height) / 2, _btnBack);
        }

        protected virtual void OnBackbutton_Clicked(Button sender)
        {
            Show(false);
            this._parent.Visible = true;
        }


        public virtual void Show(bool visible)
        {
            Visible = visible;
        }


        #endregion
    }
}
