/*
 * Lays out the tutorial screen: a full-size dim gray rectangle fills the view in its own panel,
 * and a black control strip is anchored at the bottom centre. The strip holds a "don't show"
 * radio-style toggle at its top left and an exit button at its top right, and pressing that button
 * runs Cancel.
 */
using System.Drawing;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Abstract.View;

namespace FENTETRO.Nevo.Views
{
    class TutorialView : FirstTimeViewBase
    {
        private Panel _controlPnl;
        private Panel _flashPlaceHolder;
        public TutorialView(FENTETRO.Nevo.Controls.ThemeManager themes, Panel parent, int width = 750, int height = 550)
            : base(themes, parent, width, height)
        {}

        private void InitFlash() 
        {
            // The panel matches the view size and is added at the origin before the control strip,
            // so it covers the whole view.
            _flashPlaceHolder = new Panel(this.Width, this.Height);
            _flashPlaceHolder.Add(0, 0, new Shape(this.Width, this.Height, ShapeType.RECTANGLE, Color.DimGray));
            this.Add(0, 0, _flashPlaceHolder);
        }

        protected override void InitControls()
        {
            InitFlash();
            Image radioActive = new Image(_themes.AppTheme[FENTETRO.Nevo.Controls.NevoTheme.ImageResource.radiobutton_off]);
            Image radioNoActive = new Image(_themes.AppTheme[FENTETRO.Nevo.Controls.NevoTheme.ImageResource.radiobutton_on]);

            // The strip is two thirds of the view width and 85 pixels high; at the default width
            // of 750 that is 500 pixels.
            _controlPnl = new Panel(2 * this.Width / 3, 85);
            _controlPnl.Add(0, 0, new Shape(_controlPnl.Width, _controlPnl.Height, ShapeType.RECTANGLE, Color.Black));
            _controlPnl.AddControl(new Toggle(radioActive, radioNoActive, null, 
                new Text(_themes.AppTheme.GetFontFor(this), NevoResourceManager.GetString("DontShow"))), 
                Alignment.NONE, Alignment.TOP_LEFT, 0, 0, 0);
            var closeBtn = _themes.AppTheme.CreatePopupButton(FENTETRO.Nevo.Controls.NevoTheme.ImageResource.pop_okup_lt,
                FENTETRO.Nevo.Controls.NevoTheme.ImageResource.pop_okdown_lt, 150,
                NevoResourceManager.GetString("ExitTutorial"));
            closeBtn.Pressed += Cancel;
            _controlPnl.AddControl(closeBtn, Alignment.NONE, Alignment.TOP_RIGHT, 0, 0, 0);
            this.AddControl(_controlPnl, Alignment.BOTTOM, Alignment.CENTER, 0, 0, 0);
        }
    }
}
