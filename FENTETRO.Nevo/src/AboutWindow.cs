/*
 * Builds the About dialog inside a fixed 600×540 DialogBox. InitControls places a content panel
 * below a 65-pixel title band, stacks the version and credit texts in it, then adds a four-row
 * list whose row order drives list_IndexSelected and HandleKey. Opening the terms or update page
 * hides the panel and title through the Visible override and shows one of _pages, while the dialog
 * itself stays open. HandleKey with code 0 reverses that for either page, and Close does so for
 * the terms page. Pages are created last and placed at the dialog origin, and their list order
 * (terms 0, update 1) is what the index switches assume.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Nevo.Helpers;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo
{
    /// <summary>
    /// About dialog: a version and credits panel above a four-item list (terms, feedback, tour, check for updates),
    /// plus hidden pages that replace the panel when one of them opens.
    /// </summary>
    public class AboutWindow : DialogBox
    {
        private const int DefaultListHeight = 185;
        private const int DefaultListItemHeight = 60;
        /// <summary>
        /// The window size goes to the base constructor; the list width is derived from it as Width
        /// minus two 30-pixel paddings, which is 540 at the default 600.
        /// </summary>
        private const int DefaultWindowHeight = 540;
        private const int DefaultWindowWidth = 600;

        /// <summary>
        /// Filled by CreatePages; index 0 is the terms page and index 1 the update page, matching
        /// the mapping used in list_IndexSelected, Close and HandleKey.
        /// </summary>
        private List<AboutPageBase> _pages;
        private Panel _panel;
        private ListPanel _listOptions;
        /// <summary>
        /// Copies of the defaults, read once in InitControls to size the list and its rows.
        /// </summary>
        private int _listHeight = DefaultListHeight;
        private int _listItemSize = DefaultListItemHeight;
        private readonly ThemeManager _themes;

        public AboutWindow(ThemeManager themes)
            : base(themes.AppTheme, NevoResourceManager.GetString("ProductName"), string.Empty, themes.AppTheme.CreateOkButton(), null, DefaultWindowWidth, DefaultWindowHeight)
        {
            _themes = themes;
            InitControls();
        }

        /// <summary>
        /// Setting Visible does not change base.Visible: it only hides or shows the content panel
        /// and the title, so the dialog stays open and its getter still reports it visible while a
        /// page covers that area; list_IndexSelected, Close and HandleKey switch between panel and
        /// page this way.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                _panel.Visible = value;
                _title.Visible = value;
            }
        }

        private void CreatePages()
        {
            CheckForUpdatePage updatePage = new CheckForUpdatePage(this, _themes);
            TermOfUsePage termsPage = new TermOfUsePage(this, _themes);

            _pages = new List<AboutPageBase>() { termsPage, updatePage };
            foreach (AboutPageBase page in _pages)
            {
                // Each page is added at the dialog origin and kept hidden until a list row or key
                // shows it.
                Add(0, 0, page);
                page.Visible = false;
            }
        }

        private string GetProductName()
        {
            return NevoResourceManager.GetString("ProductName");
        }

        private string GetProductVersion()
        {
            return NevoSmartApplication.ProductVersion;
        }

        private void InitControls()
        {
            // Centers the title horizontally and inside the 65-pixel band above the panel; a
            // 25-pixel-high title gets Y = (65 - 25) / 2 + 2 = 22.
            _title.X = CenterX - (_title.Width/2);
            _title.Y = (65 - _title.Height) / 2 + 2;

            // hide the back button
            _ok.Visible = false;

            _btnClose.Clicked += OnCloseButtonClicked;

            int padding = 30;

            // The panel fills the dialog below the title band and is added at y = 65, so every
            // position inside it is measured from the bottom of that band.
            _panel = new Panel(Width, Height - 65);

            GLFont hintFont = _themes.AppTheme.GetFontFor(NevoTheme.Elements.Hint);
            string versionText = string.Format(NevoResourceManager.GetString("About_SoftwareVersionLabel"), GetProductVersion());
            Text versionLabel = new Text(hintFont, versionText);
            versionLabel.Tint = Color.Gray;
            // Each text is centered by offsetting its own CenterX from the dialog's, and the texts
            // are chained top to bottom by their Bottom values: 20 pixels after the version line,
            // 5 between the credit lines.
            _panel.AddControl(versionLabel, Alignment.Custom, Alignment.Center, CenterX - versionLabel.CenterX, 10);

            Text patentsLabel = new Text(hintFont, NevoResourceManager.GetString("About_PatentsLabel"));
            // Width is set before the label is placed, so the centering offset below uses this
            // 540-pixel width at the default window size.
            patentsLabel.Width = Width - padding * 2;
            patentsLabel.Tint = Color.Gray;
            _panel.AddControl(patentsLabel, Alignment.Custom, Alignment.Center, CenterX - patentsLabel.CenterX, versionLabel.Bottom + 20);

            Text roviLabel = new Text(hintFont, NevoResourceManager.GetString("About_Rovi"));
            roviLabel.Tint = Color.Gray;
            roviLabel.Width = Width - padding * 2;
            _panel.AddControl(roviLabel, Alignment.Custom, Alignment.Center, CenterX - roviLabel.CenterX, patentsLabel.Bottom + 5);

            Text designedLabel = new Text(hintFont, NevoResourceManager.GetString("About_DesignedLabel"));
            designedLabel.Tint = Color.Gray;
            _panel.AddControl(designedLabel, Alignment.Custom, Alignment.Center, CenterX - designedLabel.CenterX, roviLabel.Bottom + 5);

            _listOptions = new ListPanel(Width - padding * 2, _listHeight, Orientation.Vertical);
            _listOptions.DrawDivider = true;
            _listOptions.AllowSorting = false;
            // Each row spans the full list width and is 60 pixels tall.
            _listOptions.ItemSize = new Size(_listOptions.Width, _listItemSize);
            // The list holds four items, so all of them fit without scrolling.
            _listOptions.FitVisibleItems(4);
            // IndexPressed drives the pressed look and IndexSelected runs the row's action; both
            // receive the row index.
            _listOptions.IndexPressed += new IntDelegate(list_IndexPressed);
            _listOptions.IndexSelected += new IntDelegate(list_IndexSelected);

            // The same two shape instances are handed to all four toggles as their normal and
            // pressed backgrounds.
            Shape toggleShape = new Shape(_listOptions.ItemSize.Width, _listItemSize, ShapeType.Rectangle, Color.Transparent);
            Shape pressedShape = new Shape(_listOptions.ItemSize.Width, _listItemSize, ShapeType.Rectangle, NevoTheme.ItemSelectedBackgroundColor);

            // Rows are added in the order terms, feedback, tour, update check; the indices 0 to 3
            // in list_IndexSelected and HandleKey depend on this order.
            _listOptions.Add(new Toggle(
                toggleShape,
                pressedShape,
                null,
                new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.PopupText), NevoResourceManager.GetString("AboutMenu_Terms"))
            ));
            _listOptions.Add(new Toggle(
                toggleShape,
                pressedShape,
                null,
                new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.PopupText), NevoResourceManager.GetString("AboutMenu_Feedback"))
            ));
            _listOptions.Add(new Toggle(
                toggleShape,
                pressedShape,
                null,
                new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.PopupText), NevoResourceManager.GetString("TurnWizardCaption"))
            ));
            _listOptions.Add(new Toggle(
                toggleShape,
                pressedShape,
                null,
                new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.PopupText), NevoResourceManager.GetString("AboutMenu_CheckUpdates"))
            ));

            // The list sits 10 pixels below the last credit line, centered in the panel.
            _panel.Add(CenterX - _listOptions.CenterX, designedLabel.Bottom + 10, _listOptions);

            Add(0, 65, _panel);

            CreatePages();
        }

        /// <summary>
        /// A valid index marks that row's toggle pressed; any other index, such as -1, instead
        /// releases the toggle of the currently selected row, provided that selection is in range.
        /// </summary>
        private void list_IndexPressed(int i)
        {
            if (i >= 0 && i < _listOptions.Count)
            {
                (_listOptions[i] as Toggle).IsPressed = true;
            }
            else if (_listOptions.SelectedIndex >= 0 && _listOptions.SelectedIndex < _listOptions.Count)
            {
                (_listOptions[_listOptions.SelectedIndex] as Toggle).IsPressed = false;
            }
        }

        /// <summary>
        /// Item 3, the update check, opens the update page.
        /// </summary>
        private void list_IndexSelected(int i)
        {
            // The pressed look is cleared before acting, so the row does not stay highlighted
            // after its page or action runs.
            if (i >= 0 && i < _listOptions.Count)
            {
                (_listOptions[i] as Toggle).IsPressed = false;
            }

            switch (i)
            {
                //Terms of use
                case 0:
                    // Hides the panel and title, then shows the terms page in their place.
                    Visible = false;
                    _pages[0].Show(true);
                    break;

                //Feedback
                case 1:
                    // Feedback only starts an email and leaves the panel showing.
                    SendFeedbackEmail();
                    break;

                // About the Tour
                case 2:
                    {
                        // The panel is hidden first; the dialog is closed and the event raised
                        // only when a handler is attached.
                        Visible = false;

                        if(OnTourShowClick != null)
                        {
                            // settings panel isn't needed anymore, close it before starting the tour 
                            Close(PopupResult.Pressed);
                            OnTourShowClick();
                        }
                    }
                    break;

                // Check for Update
                case 3:
                    Visible = false;
                    _pages[1].Show(true);
                    break;
            }
        }

        private void OnCloseButtonClicked(Button sender)
        {
            Close(PopupResult.Pressed);
        }

        /// <summary>
        /// Any failure opening the support link, including UrlHelper not yet initialized, is
        /// written to debug output and swallowed.
        /// </summary>
        private void OnContactSupportClicked(Button sender)
        {
            try
            {
                UrlHelper.OpenUrlInBrowser(NevoResourceManager.GetString("About_ContactSupportLink"));
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        private void SendFeedbackEmail()
        {
            try
            {
                // The body has two lines, OS version then manufacturer and model, each filled into
                // a localized format string; any failure building it or starting the email is
                // logged to debug output and dropped.
                StringBuilder messageBody = new StringBuilder();
                messageBody.AppendLine(string.Format(NevoResourceManager.GetString("Email_Feedback_OS"), SystemInfo.OSVersion))
                    .AppendLine(string.Format(NevoResourceManager.GetString("Email_Feedback_TabletModel"), SystemInfo.Manufacturer, SystemInfo.Model));

                EmailHelper.StartEmail(NevoResourceManager.GetString("Email_Feedback_To"), NevoResourceManager.GetString("Email_Feedback_Subject"), messageBody.ToString());
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Only the terms page is checked here: if it is open, it is hidden and the panel restored
        /// before the base close, so the next opening starts on the main panel.
        /// </summary>
        public override void Close(PopupResult result)
        {

            if (_pages[0].Visible)
            {
                _pages[0].Show(false);
                Visible = true;
            }

            base.Close(result);
        }

        public override bool HandleKey(int unicode)
        {
            bool handled = false;

            // A key code of 0 closes the dialog from the main panel; while a page is shown it
            // returns to the panel instead. The page is found from the list's SelectedIndex, which
            // still holds the row that opened it; rows 1 and 2 map to no page, so the key falls to
            // the base handler.
            if (unicode == 0)
            {
                if (_panel.Visible)
                {
                    Close(PopupResult.Pressed);
                    handled = true;
                }
                else
                {
                    int pageIndex = -1;

                    // SelectedIndex 3, the update check, maps to the update page.
                    switch (_listOptions.SelectedIndex)
                    {
                        case 0:
                            pageIndex = 0;
                            break;

                        case 3:
                            pageIndex = 1;
                            break;
                    }

                    if (pageIndex >= 0)
                    {
                        _pages[pageIndex].Show(false);
                        Visible = true;
                        handled = true;
                    }
                }
            }

            // Any key not consumed above, including code 0 with no mapped page, goes to DialogBox.
            if (!handled)
            {
                handled = base.HandleKey(unicode);
            }

            return handled;
        }

        /// <summary>
        /// Raised from row 2 after the dialog has closed itself; with no subscriber, that row only
        /// hides the panel.
        /// </summary>
        public event EmptyDelegate OnTourShowClick;
    }
}
