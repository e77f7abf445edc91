/*
 * A program guide setup wizard step where the user picks a country, a guide language, a postal
 * code and then a TV provider. CreateBody lays out these controls top to bottom. _countryNames and
 * _countryCodes are parallel lists, and _localeInfos lines up index for index with the language
 * drop-down entries. Pressing Enter in the postal code field fetches providers on a background
 * task and fills _list. Selecting a provider saves the choice into the shared
 * ProgramGuideSetupContext, handles the context and advances the wizard. Reload restores the saved
 * country, locale, postal code and provider whenever the wizard is visible.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Java.Util;
using FENTETRO.Nevo.Config;
using FENTETRO.Services.EPG;
using FENTETRO.Services.EPG.Model;
using FENTETRO.Services.Rovi;

using com.fentetro.nevo.render;
using static com.fentetro.nevo.render.App;
using FENTETRO.Nevo.Abstract.View.Wizard;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.EPG;
using FENTETRO.Nevo.EPG;
using FENTETRO.Nevo.Flow.Implementation.ProgramGuideSetupFlow;

namespace FENTETRO.Nevo.Views.ProgramGuide.Landscape
{
    public class SelectProviderWizardStepLandscapeView : WizardStepViewBase
    {
        /// <summary>
        /// Holds country codes at the same indices as the display names in _countryNames;
        /// selections made by name are turned into codes by index.
        /// </summary>
        private readonly List<string> _countryCodes = new List<string>();
        private readonly List<string> _countryNames = new List<string>();
        /// <summary>
        /// Index in _list of the provider toggle currently shown as pressed; -1 means none.
        /// </summary>
        private int curSelectedIndex = -1;
        private const int FieldHeight = 44;
        private const int FieldWidth = 350;
        private int _fieldWidth = FieldWidth;
        private ComboDropDown _countryDropDown;

        /// <summary>
        /// Rebuilt by LoadLocales for each country; SelectedLocale reads it with the language
        /// drop-down's index, so both must stay the same length and order.
        /// </summary>
        private readonly List<FENTETRO.Services.EPG.LocaleInfo> _localeInfos = new List<FENTETRO.Services.EPG.LocaleInfo>();
        /// <summary>
        /// Nothing fills this list here, so the language drop-down starts with no entries until
        /// LoadLocales runs.
        /// </summary>
        private readonly List<string> _locales = new List<string>();
        private ComboDropDown _languageDropDown;
        private ListPanel _list;
        private Panel _providerPnl;
        private NevoInputText _zipcodeInputRow;

        public SelectProviderWizardStepLandscapeView(int width, int height, ProgramGuideSetupContext context, ThemeManager themes, Configuration config) :
            base(width, height, context, themes)
        {
            if (config == null)
                throw new ArgumentNullException("config");


            if (themes == null)
                throw new ArgumentNullException("themes");

            Title = NevoResourceManager.GetString("ProgramGuideSetupWizardCaption");

            CreateBody();
        }

        /// <summary>
        /// Base spacing unit in pixels; layout uses multiples of it, for example the description
        /// sits 5 * 3 = 15 px from the top.
        /// </summary>
        protected int RowsVerticalMargin
        {
            get { return 5; }
        }

        private void button_Clicked(Button sender)
        {
            _countryDropDown.ShowDropDown(true);
        }

        /// <summary>
        /// Builds the controls in vertical order. Each control's Y comes from the Bottom of the one
        /// above it, so adding or reordering rows means updating the next row's offset too. Any
        /// exception is logged, and the body stays partly built.
        /// </summary>
        private void CreateBody()
        {
            try
            {
                ProgramGuideSetupContext context = Context as ProgramGuideSetupContext;

                Text DescriptionTxt = new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.PopupText),
                    NevoResourceManager.GetString("ProgramGuideProviderCaption"));
                Add((Width - DescriptionTxt.Width) / 2, RowsVerticalMargin * 3, DescriptionTxt);

                // Demo mode offers only the United States; otherwise country names and codes come
                // from the key/value pairs of RoviCountryCodes.
                if (AppSettings.Instance.DemoMode)
                {
                    _countryNames.Add("United States");
                    _countryCodes.Add("US");
                }
                else
                {
                    foreach (var c in RoviDataManager.RoviCountryCodes)
                    {
                        _countryNames.Add(c.Key);
                        _countryCodes.Add(c.Value);
                    }
                }

                // Falls back to the first country name; an empty country list makes this throw
                // into the catch below.
                var defaultCountry = _countryNames[0];
                var defaultzipCode = String.Empty;
                if (context.ChannelGuideSettings == null)
                {
                    context.ChannelGuideSettings = new GuideSettings();
                }

                // In demo mode the country is forced to "US", so the branch below always finds it
                // and the default country becomes "United States".
                if (AppSettings.Instance.DemoMode)
                {
                    context.ChannelGuideSettings.Country = "US";
                    context.ChannelGuideSettings.PostalCode = "90210";
                }

                if (!String.IsNullOrEmpty(context.ChannelGuideSettings.Country))
                {
                    var contryInd = _countryCodes.IndexOf(context.ChannelGuideSettings.Country);
                    if (contryInd >= 0)
                        defaultCountry = _countryNames[contryInd];
                }
                else
                {
                    var language = String.Empty;
                    // Masking the LCID with 0xFF keeps the primary language id. For example, de-DE
                    // (0x0407) gives 7, which maps to "de". Any id without a case maps to "en",
                    // and 127 uses the Java default locale's language.
                    switch (CultureInfo.CurrentCulture.LCID & 0xFF)
                    {
                        case 7:
                            language = "de";
                            break;
                        case 10:
                            language = "es";
                            break;
                        case 12:
                            language = "fr";
                            break;
                        case 127:
                            language = Java.Util.Locale.Default.Language;
                            break;
                        default:
                            language = "en";
                            break;
                    }
                    if (!String.IsNullOrEmpty(language))
                    {
                        // The language code is passed to the country-name lookup; only a non-empty
                        // result replaces the default.
                        var name = RoviManagerBase.GetCountryNameByCode(language);
                        if (!String.IsNullOrEmpty(name))
                            defaultCountry = name;
                    }
                }

                defaultzipCode = context.ChannelGuideSettings.PostalCode;
                

                // The country selector is passed a display name, not a code, because the drop-down
                // matches its selection against its labels.
                InitCountrySelector(defaultCountry, DescriptionTxt.Bottom + RowsVerticalMargin * 2);

                int xOff = (Width - _fieldWidth) / 2;

                _zipcodeInputRow = new NevoInputText(_themes.AppTheme, _fieldWidth);
                // Starts numeric; OnCountrySelected switches to free text for any country other
                // than "US".
                _zipcodeInputRow.InputType = InputType.NUMBERS;
                _zipcodeInputRow.MaxLength = 16;
                _zipcodeInputRow.EnterKeyPressed += onZipEntered;
                _zipcodeInputRow.Hint = NevoResourceManager.GetString("ProgramGuideZipHint");
                if (AppSettings.Instance.DemoMode)
                {
                    _zipcodeInputRow.TextChanged += (string s) =>
                    {
                    };
                }

                if (!String.IsNullOrEmpty(defaultzipCode))
                {
                    _zipcodeInputRow.Value = defaultzipCode;
                }
                Add(xOff + RowsVerticalMargin, _languageDropDown.Bottom + RowsVerticalMargin * 2, _zipcodeInputRow);

                // The panel stays hidden until a provider search adds items to _list.
                _providerPnl = new Panel(Width, (Height - _zipcodeInputRow.Bottom));

                Add(0, _zipcodeInputRow.Bottom + RowsVerticalMargin * 3, _providerPnl);

                Text ProgramProviderTxt = new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.PopupText), NevoResourceManager.GetString("ProgramGuideProviderSelect"));
                _providerPnl.Add((Width - ProgramProviderTxt.Width) / 2, 0, ProgramProviderTxt);

                var panelHeight = Height / 2;
                var separator = new Image(_themes.AppTheme[NevoTheme.Setup.line_seperator]);
                var _background = _themes.AppTheme.CreateSelectListBackground(_fieldWidth * 2, panelHeight);
                _providerPnl.Add((Width - _background.Width) / 2, ProgramProviderTxt.Bottom + RowsVerticalMargin * 2, _background);
                // The list width is the background's inner width plus 8 px.
                var columnWidth = _background.Width - _background.MarginLeft - _background.MarginRight + 8;

                _list = new ListPanel(columnWidth, panelHeight, Orientation.Vertical);
                _list.ClipControls = true;
                _list.AllowClipping = true;
                var offX = _background.MarginLeft;
                var offY = _background.MarginTop;
                var listBg = new Shape(_list.Width, _list.Height,
                    ShapeType.VerticalGradient,
                    NevoTheme.LandingItemBackgroundColor);
                _providerPnl.Add(_background.X + offX, _background.Y + offY, listBg);
                _providerPnl.Add(_background.X + offX, _background.Y + offY, _list);
                _list.AllowSorting = false;
                _list.Divider = separator;
                _list.ItemSize = new System.Drawing.Size(_list.Width, FieldHeight);
                // Makes room for one more row than fully fits. For example, a 300 px list with a 2
                // px separator shows 300 / (44 + 2) + 1 = 7 items.
                _list.FitVisibleItems(_list.Height / (FieldHeight + separator.Height) + 1);
                _list.IndexSelected += _list_IndexSelected;
                _list.IndexPressed += _list_IndexPressed;
                _providerPnl.Visible = _list.Count > 0;
            }
            catch (Exception e)
            {
                FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine("SelectProviderWizardStepLandscapeView: " + e.ToString());
            }
        }

        /// <summary>
        /// Creates a drop-down with one left-aligned button per option. All buttons share one
        /// transparent shape. The selected index is the first button whose label equals
        /// selectedOption, or -1 when none matches or the match throws.
        /// </summary>
        private ComboDropDown CreateComboBox(int maxDropdownItems, IEnumerable<string> options, string selectedOption, int width, int height)
        {
            var cont = new ComboDropDown(_themes.AppTheme, width);
            cont.DropDownButton.AllowSorting = false;
            cont.DropDownButton.VisibleItems = maxDropdownItems;
            cont.DropDownButton.DefaultItemHeight = height;
            var shape = new Shape(width, height, ShapeType.VerticalGradient, System.Drawing.Color.Transparent);
            List<Button> buttons = new List<Button>();
            foreach (var o in options)
            {
                var btn = new Button(shape,
                    null,
                    null,
                    new Text(_themes.AppTheme.GetFont(16), o));
                btn.HorizontalAlignment = Alignment.Near;
                buttons.Add(btn);
            }
            var ind = -1;
            try
            {
                var item = buttons.Where((f) =>
                {
                    return f.Label.Equals(selectedOption);
                }).FirstOrDefault();
                if (item != null)
                    ind = buttons.IndexOf(item);
            }
            catch (Exception e)
            {
                FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
            }
           
            cont.SetList(buttons.Cast<Drawable>().ToList());
            cont.SelectedIndex = ind;
            return cont;

        }

        /// <summary>
        /// Returns an empty list when no postal code is entered. Otherwise it looks up services for
        /// the selected country's code and the postal code, and flattens every group into one
        /// toggle per Service. Each toggle is 10 px narrower than the list item, stores the Service
        /// in Tag, and does not handle events itself.
        /// </summary>
        List<Drawable> GetProvidersData()
        {
            var res = new List<Drawable>();
            if (!String.IsNullOrEmpty(_zipcodeInputRow.Value))
            {
                var services = RoviDataManager.Instance.GetServices(_countryCodes[_countryDropDown.SelectedIndex], _zipcodeInputRow.Value);

                foreach (var pair in services)
                {
                    foreach (Service p in pair.Value)
                    {
                        Shape s = new Shape(_list.ItemSize.Width - 10, _list.ItemSize.Height, ShapeType.VerticalGradient,
                            NevoTheme.LandingItemBackgroundColor);
                        Shape ps = new Shape(_list.ItemSize.Width - 10, _list.ItemSize.Height, ShapeType.VerticalGradient,
                           NevoTheme.ItemSelectedBackgroundColor);
                        Toggle t = new Toggle(s, ps, null, new Text(_themes.AppTheme.GetFont(14), p.Name));
                        t.Tag = p;
                        t.HorizontalAlignment = Alignment.Center;
                        t.CanHandleEvents = false;
                        res.Add(t);
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Adds the country drop-down and then the language drop-down below it. The language list
        /// is filled from the first country code with no preferred locale, whichever country ends
        /// up selected.
        /// </summary>
        private void InitCountrySelector(string countryCode, int y)
        {
            _countryDropDown = CreateComboBox(10, _countryNames, countryCode, _fieldWidth, FieldHeight + 1);
            _countryDropDown.IndexSelected += OnCountrySelected;
            _countryDropDown.DropDownButton.ShowDivider = true;
            Add((Width - _fieldWidth) / 2 + RowsVerticalMargin, y + RowsVerticalMargin, _countryDropDown);

            _languageDropDown = CreateComboBox(4, _locales, string.Empty, _fieldWidth, FieldHeight + 1);
            _languageDropDown.IndexSelected += _languageDropDown_IndexSelected;
            Add((Width - _fieldWidth) / 2 + RowsVerticalMargin, _countryDropDown.Bottom + RowsVerticalMargin, _languageDropDown);
            _languageDropDown.Enabled = false;
            LoadLocales(_countryCodes[0], string.Empty);
        }

        /// <summary>
        /// Replaces the locale entries for a country. The preferred locale is selected if it is
        /// present; otherwise index 0 is selected. With no languages, the drop-down is cleared and
        /// disabled, and SelectedLocale then returns an empty string.
        /// </summary>
        void LoadLocales(string countryCode, string locale)
        {
            var langData = RoviDataManager.Instance.GetLanguages(countryCode);
            _localeInfos.Clear();
            _localeInfos.AddRange(langData);
            _languageDropDown.Clear();
            if (_localeInfos.Count > 0)
            {

                var shape = new Shape(_fieldWidth, FieldHeight + 1, ShapeType.VerticalGradient, System.Drawing.Color.Transparent);
                List<Button> buttons = new List<Button>();
                foreach (var o in _localeInfos)
                {
                    var btn = new Button(shape,
                        null,
                        null,
                        new Text(_themes.AppTheme.GetFont(16), o.Name));
                    btn.HorizontalAlignment = Alignment.Near;
                    buttons.Add(btn);
                }
                var ind = 0;
                if (!String.IsNullOrEmpty(locale))
                {
                    try
                    {
                        var item = _localeInfos.Where((f) =>
                        {
                            return f.Locale.Equals(locale);
                        }).FirstOrDefault();
                        if (item != null)
                            ind = _localeInfos.IndexOf(item);
                    }
                    catch (Exception e)
                    {
                        FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
                    }
                }

                _languageDropDown.SetList(buttons.Cast<Drawable>().ToList());
                _languageDropDown.SelectedIndex = ind;
                _languageDropDown.Enabled = true;
            }
            else
            {
                _languageDropDown.Enabled = false;
            }
        }

        /// <summary>
        /// Changing the country reloads the languages and resets the preferred locale; the provider
        /// list and the postal code are left as they are.
        /// </summary>
        private void OnCountrySelected(int i)
        {
            if (_countryCodes != null)
            {
                if (i >= 0 && i < _countryCodes.Count)
                {
                    string selCountry = _countryCodes[i];
                    LoadLocales(selCountry, string.Empty);
                    _zipcodeInputRow.InputType = selCountry == "US" ? InputType.NUMBERS : InputType.TEXT;
                }
            }
        }

        /// <summary>
        /// Runs the provider search off the calling thread, with a waiting dialog that the finally
        /// block always hides. The search needs a postal code, and either an empty list or a
        /// selected country with a non-empty code. The saved ServiceId is marked pressed and
        /// selected; if several entries match, the last one wins, and with no match the selection
        /// becomes -1.
        /// </summary>
        private void onZipEntered()
        {
            NevoSmart.ShowWaitingDialog(true);
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if ((_list.Count == 0 && !String.IsNullOrEmpty(_zipcodeInputRow.Value))
                    || (_countryDropDown.SelectedIndex >= 0 && !String.IsNullOrEmpty(_countryCodes[_countryDropDown.SelectedIndex])
                    && !String.IsNullOrEmpty(_zipcodeInputRow.Value)))
                    {
                        ProgramGuideSetupContext context = Context as ProgramGuideSetupContext;
                        _list.Clear();
                        List<Drawable> ds = GetProvidersData();

                        curSelectedIndex = -1;
                        if (ds != null)
                        {
                            for (var i = 0; i < ds.Count; i++)
                            {
                                if (context.ChannelGuideSettings.ServiceId > 0 &&
                                    ((ds[i] as Toggle).Tag as Service).ServiceId == context.ChannelGuideSettings.ServiceId)
                                {
                                    curSelectedIndex = i;
                                    (ds[i] as Toggle).IsPressed = true;
                                }
                                _list.Add(ds[i]);
                            }
                            _list.SelectedIndex = curSelectedIndex;

                        }
                        _providerPnl.Visible = true;
                    }
                }
                catch (Exception e)
                {

                    FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
                }
                finally
                {
                    NevoSmart.ShowWaitingDialog(false);
                }
            });
        }

        /// <summary>
        /// Copies the current country code, postal code, locale and chosen service into the context
        /// settings, then loads that service's channels into the context. Guide info is set only
        /// when the temporary guide resources have no channel logos loaded yet. An exception only
        /// logs a stack trace, and any settings already written stay changed.
        /// </summary>
        void SaveData(string name, int serviceId, string serviceType)
        {
            ProgramGuideSetupContext context = Context as ProgramGuideSetupContext;
            try
            {
                int oldServiceId = context.ChannelGuideSettings.ServiceId;

                context.ChannelGuideSettings.Country = _countryCodes[_countryDropDown.SelectedIndex];
                context.ChannelGuideSettings.PostalCode = _zipcodeInputRow.Value;
                context.ChannelGuideSettings.ServiceName = name;
                context.ChannelGuideSettings.ServiceId = serviceId;
                context.ChannelGuideSettings.ServiceType = serviceType;
                context.ChannelGuideSettings.Locale = SelectedLocale();

                if (oldServiceId != serviceId)
                {
                    //if service id is changed new fleet of channels is to be loaded
                    context.ChannelGuideSettings.IncludedChannels.Clear();
                    context.ChannelGuideSettings.Favorites.Clear();
                }

                List<TvChannel> tvChannels = RoviDataManager.Instance.GetChannels(serviceId);
                context.Channels = tvChannels;

                GuideResources res = GuideResourceManager.Instance.GetTempGuideResources(serviceId);
                if (!res.ChanLogosLoaded)
                {
                    res.SetGuideInfo(serviceId, tvChannels.ToArray());
                }
            }
            catch (Exception e)
            {
                FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.StackTrace);
            }
        }

        string SelectedLocale()
        {
            // Relies on the language drop-down's index lining up with _localeInfos.
            if (_localeInfos.Count > 0)
                return _localeInfos[_languageDropDown.SelectedIndex].Locale;
            return string.Empty;
        }

        void _languageDropDown_IndexSelected(int i)
        {
        }

        /// <summary>
        /// Keeps one toggle pressed at a time: it releases the previously pressed toggle, presses
        /// the new one and records its index. Negative indices are ignored.
        /// </summary>
        private void _list_IndexPressed(int i)
        {
            if (i >= 0)
            {
                if (curSelectedIndex >= 0)
                    (_list[curSelectedIndex] as Toggle).IsPressed = false;
                (_list[i] as Toggle).IsPressed = true;
                curSelectedIndex = i;
            }
        }
        /// <summary>
        /// Selecting a provider saves it, handles the context and moves to the next step, all on a
        /// background task. If the item's tag is not a Service, the null dereference is caught,
        /// logged and the step does not advance; the waiting dialog is hidden either way.
        /// </summary>
        private void _list_IndexSelected(int i)
        {
            if (i >= 0)
            {
                curSelectedIndex = i;

                NevoSmart.ShowWaitingDialog(true);
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        var service = _list[i].Tag as Service;
                        SaveData(service.Name, service.ServiceId, service.Type);
                        this.Context.Handle();
                        Next();
                    }
                    catch (Exception e)
                    {

                        FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
                    }
                    finally
                    {
                        NevoSmart.ShowWaitingDialog(false);
                    }
                });
            }
        }

        /// <summary>
        /// Restores the controls from the context settings on a background task, and only when the
        /// wizard parent is visible. Settings with a country restore that country, its locale and
        /// the postal code. When a postal code and a ServiceId are both present, the providers are
        /// refetched and the first one matching both name and id is selected and pressed. Settings
        /// without a country reset to the United States with an empty postal code and an empty
        /// provider list.
        /// </summary>
        public override void Reload()
        {
            base.Reload();
            if (_wizardParent.Visible)
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        ProgramGuideSetupContext context = Context as ProgramGuideSetupContext;
                        if (context.ChannelGuideSettings != null)
                        {
                            if (!String.IsNullOrEmpty(context.ChannelGuideSettings.Country))
                            {

                                var contryInd = _countryCodes.IndexOf(context.ChannelGuideSettings.Country);
                                if (contryInd >= 0)
                                    _countryDropDown.SelectedIndex = contryInd;
                                LoadLocales(context.ChannelGuideSettings.Country, context.ChannelGuideSettings.Locale);
                                _zipcodeInputRow.Value = context.ChannelGuideSettings.PostalCode;
                                if (!String.IsNullOrEmpty(_zipcodeInputRow.Value) && context.ChannelGuideSettings.ServiceId > 0)
                                {

                                    // The list is cleared first so calling Reload again does not
                                    // list providers twice.
                                    _list.Clear();
                                    _list.AddRange(GetProvidersData());
                                    if (_list.Count > 0)
                                    {
                                        for (int i = 0; i < _list.Count; i++)
                                        {
                                            Service curSer = _list[i].Tag as Service;
                                            if (curSer.Name == context.ChannelGuideSettings.Name
                                                && curSer.ServiceId == context.ChannelGuideSettings.ServiceId)
                                            {
                                                _list.SelectedIndex = i;
                                                (_list[i] as Toggle).IsPressed = true;
                                                break;
                                            }
                                        }
                                    }

                                }
                            }
                            else
                            {
                                var countryIndex = _countryNames.IndexOf("United States");
                                _countryDropDown.SelectedIndex = countryIndex;
                                LoadLocales(_countryCodes[countryIndex], string.Empty);
                                _zipcodeInputRow.Value = string.Empty;
                                _list.Clear();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
                    }
                });
            }
        }
    }
}
