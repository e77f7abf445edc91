/*
 * Hosts the device setup lists in a wizard overlay: top and full device-type lists, top and full
 * brand lists, a code-test panel and a customization panel, with every list placed at the same
 * spot just below a 60-pixel strip. The constructor builds the panels in a fixed order and then
 * hides them all, so callers choose which one to show. The Recreate methods refill a list from a
 * DeviceContext and attach one clicked delegate to every selectable row. The back button, GoBack
 * and key code 0 all lead to the BackClicked event, and ShowPopup centers the shared code-set
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.fentetro.nevo.render;
using FENTETRO.Nevo;
using FENTETRO.Nevo.Controllers;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.SetupWizard;
using FENTETRO.Nevo.Flow.Implementation.DeviceFlow;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.NevoCommon.DataType;

namespace FENTETRO.Nevo.Abstract.View
{
    public abstract class SetupWizardViewBase : WizardViewOverlay, ISetupWizardView
    {
        protected CodeTestPanelController _codeTestPanel;
        protected DeviceCustomizationViewController _deviceCustomizationPanel;
        protected CodeSetDialogBox _dialogBox;
        protected int _panelsHeight;
        protected Label _labelDeviceTypeSelection;
        protected Label _labelTopBrandsSelection;
        protected Label _labelHint;
        private TopBrandList _deviceBrandPanel;
        private FullBrandList _deviceFullBrandPanel;
        private FullTypeList _deviceFullTypePanel;
        private TopTypeList _deviceTypePanel;
        /// <summary>
        /// Font size for every list row built by the Recreate methods; new hides the base member of
        /// the same name.
        /// </summary>
        private new const int DefaultItemFontSize = 18;

        /// <summary>
        /// List panels sit at y = FieldHeight + 10 with height Height - FieldHeight - 10; for a
        /// 700-pixel view that is y 60 and 640 pixels tall.
        /// </summary>
        private new const int FieldHeight = 50;

        private new const int FieldWidth = 550;

        /// <summary>
        /// Raised by GoBack with no null check, and by HandleKey on key code 0 only when it has a
        /// subscriber.
        /// </summary>
        public event EmptyDelegate BackClicked;

        public bool BackButtonVisible
        {
            get { return _btnBack.Visible; }
            set { _btnBack.Visible = value; }
        }

        public CodeTestPanelController CodeTestPanel
        {
            get { return _codeTestPanel; }
        }

        public DeviceCustomizationViewController DeviceCustomizationPanel
        {
            get { return _deviceCustomizationPanel; }
        }

        public FullBrandList DeviceFullBrandPanel
        {
            get { return _deviceFullBrandPanel; }
        }

        public FullTypeList DeviceFullTypePanel
        {
            get { return _deviceFullTypePanel; }
        }

        public TopBrandList DeviceTopBrandPanel
        {
            get { return _deviceBrandPanel; }
        }

        public TopTypeList DeviceTypePanel
        {
            get { return _deviceTypePanel; }
        }

        public CodeSetDialogBox DialogBox
        {
            get { return _dialogBox; }
        }

        public int PanelsHeight
        {
            get { return _panelsHeight; }
        }

        public Label TextDeviceTypesHint
        {
            get { return _labelDeviceTypeSelection; }
        }

        public Label TextSetupHint
        {
            get { return _labelHint; }
        }

        public Label TextTopBrandsHint
        {
            get { return _labelTopBrandsSelection; }
        }

        int IView.CenterX
        {
            get { return base.CenterX; }
        }

        int IView.CenterY
        {
            get { return base.CenterY; }
        }

        Panel IView.Parent
        {
            get { return base.Parent; }
        }

        object IView.Tag
        {
            get { return base.Tag; }
            set { base.Tag = value; }
        }

        bool IView.Contains(int x, int y)
        {
            return base.Contains(x, y);
        }

        /// <summary>
        /// panelsWeight is stored as _panelsHeight and exposed as PanelsHeight, while the list
        /// panels size themselves from Width and Height. The two controllers are stored before the
        /// abstract hooks run, so a subclass hook can read them.
        /// </summary>
        protected SetupWizardViewBase(ThemeManager themes, int width, int height, int panelsWeight, CodeTestPanelController codeTestPanel, DeviceCustomizationViewController deviceCustomizationViewController)
            : base(themes, width, height)
        {
            _codeTestPanel = codeTestPanel;
            _deviceCustomizationPanel = deviceCustomizationViewController;
            // AddBrandGrid, called below while the brand panel is still null, replaces this label
            // with one of height 40 and empty text.
            _labelTopBrandsSelection =
                new Label(new Text(themes.AppTheme.GetFontFor(NevoTheme.Elements.Hint),
                    NevoResourceManager.GetString("SearchingUpdates")), Width - 60, 60);

            _panelsHeight = panelsWeight;
            // Shared dialog reused by ShowPopup(callback): a 510 x 350 box with InsertNotListItem
            // set.
            _dialogBox = new CodeSetDialogBox(_themes.AppTheme, 510, 350) {InsertNotListItem = true};

            // Each Add method checks its own field for null, so a second call adds nothing.
            AddDeviceTypeGrid();
            AddDeviceFullTypePanel();
            AddBrandGrid();
            AddDeviceFullBrandPanel();
            AddCodeTestPanel();
            AddDeviceCustomizationControl(themes);

            BackButtonClicked += SetupWizardViewBase_BackButtonClicked;

            // HideAll dereferences all six panels, so both controllers passed in must be non-null
            // by now or this throws NullReferenceException.
            HideAll();
        }

        /// <summary>
        /// Called from the base constructor, so it runs before the subclass constructor body and
        /// cannot rely on fields that body sets.
        /// </summary>
        protected abstract void AddCodeTestPanel();

        /// <summary>
        /// Runs last of the construction hooks and has the same constructor-order limit as
        /// AddCodeTestPanel.
        /// </summary>
        protected abstract void AddDeviceCustomizationControl(ThemeManager themes);


        private void SetupWizardViewBase_BackButtonClicked(Button sender)
        {
            GoBack();
        }


        protected void AddBrandGrid()
        {
            if (_deviceBrandPanel == null)
            {
                _labelTopBrandsSelection =
                    new Label(new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.Hint), string.Empty),
                        Width, 40);

                _deviceBrandPanel = new TopBrandList(Width, Height - FieldHeight - 10, _themes);
                Add(0, FieldHeight + 10, _deviceBrandPanel);
            }
        }


        protected void AddDeviceFullBrandPanel()
        {
            if (_deviceFullBrandPanel == null)
            {
                _deviceFullBrandPanel = new FullBrandList(Width, Height - FieldHeight - 10, _themes);
                Add(0, FieldHeight + 10, _deviceFullBrandPanel);
            }
        }

        protected void AddDeviceFullTypePanel()
        {
            if (_deviceFullTypePanel == null)
            {
                _deviceFullTypePanel = new FullTypeList(Width, Height - FieldHeight - 10, _themes);
                Add(0, FieldHeight + 10, _deviceFullTypePanel);
            }
        }

        protected void AddDeviceTypeGrid()
        {
            if (_deviceTypePanel == null)
            {
                _deviceTypePanel = new TopTypeList(Width, Height - FieldHeight - 10, _themes);
                Add(0, FieldHeight + 10, _deviceTypePanel);
            }
        }

        public void Add(int x, int y, IView d)
        {
            Add(x, y, d as Drawable);
        }


        /// <summary>
        /// Invokes BackClicked directly, so a subscriber must be attached before the back button or
        /// GoBack is used.
        /// </summary>
        public override void GoBack()
        {
            BackClicked();
        }

        /// <summary>
        /// Key code 0 acts as back: BackClicked fires, then the key still goes to the base handler,
        /// whose result is returned.
        /// </summary>
        public override bool HandleKey(int unicode)
        {
            if (unicode == 0 && BackClicked != null)
            {
                BackClicked();
            }
            return base.HandleKey(unicode);
        }

        public void HideAll()
        {
            _deviceBrandPanel.Visible = false;
            _deviceTypePanel.Visible = false;
            _codeTestPanel.Visible = false;
            _deviceCustomizationPanel.Visible = false;
            _deviceFullTypePanel.Visible = false;
            _deviceFullBrandPanel.Visible = false;
        }

        public void RecreateFullBrandList(DeviceContext context, ButtonDelegate clicked)
        {
            // The localized title is a format string whose placeholder takes the context's
            // TypeName.
            _deviceFullBrandPanel.LabelHint = string.Format(NevoResourceManager.GetString("Dlg_Brands_Title"), context.TypeName);

            List<ListButtonItem> items = new List<ListButtonItem>();

            for (int i = 0; i < context.Brands.Count; i++)
            {
                // Each brand name serves as both the row's label and its value.
                items.Add(new ListButtonItem(_deviceFullBrandPanel.ItemSize.Width,
                    _deviceFullBrandPanel.ItemSize.Height,
                    _themes.AppTheme.GetFont(DefaultItemFontSize), context.Brands[i], context.Brands[i], clicked));
            }

            // This method calls CreateList, where the other Recreate methods call UpdateList.
            _deviceFullBrandPanel.CreateList(items);
        }

        public void RecreateFullTypeList(DeviceContext context, ButtonDelegate clicked, string labelHint)
        {
            _deviceFullTypePanel.LabelHint = labelHint;

            List<ListButtonItem> items = new List<ListButtonItem>();

            // The output is flat: for each group and category, one header row with no click
            // delegate, then that category's sub-devices sorted by name.
            foreach (PrimaryDeviceGroup @group in context.Subtypes)
            {
                foreach (SubDeviceCategory category in @group.Categories)
                {
                    ListButtonItem categoryItem = new ListButtonItem(_deviceFullTypePanel.ItemSize.Width,
                        _deviceFullTypePanel.ItemSize.Height,
                        _themes.AppTheme.GetFont(DefaultItemFontSize), category.Name);
                    items.Add(categoryItem);

                    // Example: a category with sub-devices TV and Monitor yields the header, then
                    // Monitor, then TV, and both rows carry the same category.DeviceType as their
                    // value.
                    List<string> filteredNamesList = category.SubDevices.Select(sd => sd.Name).ToList();

                    // List<string>.Sort uses the default, culture-sensitive string comparer.
                    filteredNamesList.Sort();

                    foreach (var subDeviceName in filteredNamesList)
                    {
                        ListButtonItem subTypeItem = new ListButtonItem(_deviceFullTypePanel.ItemSize.Width,
                        _deviceFullTypePanel.ItemSize.Height,
                        _themes.AppTheme.GetFont(DefaultItemFontSize), subDeviceName, category.DeviceType, clicked);
                        items.Add(subTypeItem);
                    }
                }
            }
            _deviceFullTypePanel.UpdateList(items);
        }

        public void RecreateTopBrandList(DeviceContext context, ButtonDelegate clicked)
        {
            _deviceBrandPanel.LabelHint = string.Format(NevoResourceManager.GetString("Dlg_Brands_Title"), context.TypeName);
            List<ListButtonItem> items = new List<ListButtonItem>();

            for (int i = 0; i < context.TopBrands.Count; i++)
            {
                items.Add(new ListButtonItem(_deviceBrandPanel.ItemSize.Width,
                    _deviceBrandPanel.ItemSize.Height,
                    _themes.AppTheme.GetFont(DefaultItemFontSize), context.TopBrands[i], context.TopBrands[i], clicked));
            }

            // Trailing Other Brands row with three-dots and right-arrow images. Its value is
            // string.Empty where brand rows carry the brand name, and it uses the same clicked
            // delegate.
            ListButtonItem otherDeviceButton = new ListButtonItem(_deviceBrandPanel.ItemSize.Width,
                _deviceBrandPanel.ItemSize.Height,
                _themes.AppTheme.GetFont(DefaultItemFontSize), NevoResourceManager.GetString("Bt_OtherBrands"),
                string.Empty,
                new Image(_theme[NevoTheme.Setup.threedots]),
                new Image(_theme[NevoTheme.ImageResource.rightarrow]),
                clicked);

            items.Add(otherDeviceButton);

            _deviceBrandPanel.UpdateList(items);
        }

        public void RecreateTopTypeList(DeviceContext context, ButtonDelegate clicked, string labelHint)
        {
            _deviceTypePanel.LabelHint = labelHint;

            List<ListButtonItem> items = new List<ListButtonItem>();

            for (int i = 0; i < context.Types.Count; i++)
            {
                // Each type row shows DeviceName, carries the type object as its value and takes
                // its icon from the theme by DeviceLetter.
                items.Add(new ListButtonItem(_deviceTypePanel.ItemSize.Width,
                    _deviceTypePanel.ItemSize.Height,
                    _themes.AppTheme.GetFont(DefaultItemFontSize), context.Types[i].DeviceName, context.Types[i],
                    _themes.AppTheme.GetDeviceIcon(context.Types[i].DeviceLetter), clicked));
            }

            // Trailing Other Devices row; unlike the type rows its value is null, and it shares
            // the clicked delegate.
            ListButtonItem otherDeviceButton = new ListButtonItem(_deviceTypePanel.ItemSize.Width,
                _deviceTypePanel.ItemSize.Height,
                _themes.AppTheme.GetFont(DefaultItemFontSize), NevoResourceManager.GetString("Bt_OtherDevices"), null,
                new Image(_theme[NevoTheme.Setup.threedots]),
                new Image(_theme[NevoTheme.ImageResource.rightarrow]),
                clicked);

            items.Add(otherDeviceButton);

            _deviceTypePanel.UpdateList(items);
        }

        public void ShowPopup(PopupDelegate callback)
        {
            // Centers the dialog in this view: a Width of 600 with a 510-wide dialog gives X 45.
            // The locals X and Y hide the view's own position properties, hence this.Y below.
            int X = (Width - DialogBox.Width) / 2;
            int Y = (Height - DialogBox.Height) / 2;
            // A dialog taller than the view is centered on NevoSmart.Instance instead. With a
            // CenterY of 400 and a dialog CenterY of 175, Y is 225; if this.Y is 250, that lies
            // above the view, and Y becomes 225 - 250 = -25.
            if (DialogBox.Height > Height)
            {
                Y = NevoSmart.Instance.CenterY - DialogBox.CenterY;
                if (Y < this.Y)
                {
                    Y -= this.Y;
                }
            }
            base.ShowPopup(DialogBox, callback, X, Y);
        }

        public void ShowQuestion(string title, string question, PopupDelegate callback)
        {
            // Builds a fresh 530 x 350 OK/Cancel dialog on each call rather than reusing
            // _dialogBox, then hands it to the inherited two-argument ShowPopup.
            DialogBox punchOutDialog = new DialogBox(_theme, string.Empty, string.Empty, _theme.CreateOkButton(),
                _theme.CreateCancelButton(), 530, 350);
            punchOutDialog.SetInformation(title, question, true);
            punchOutDialog.ShiftMessage(20);
            ShowPopup(punchOutDialog, callback);
        }
    }
}
