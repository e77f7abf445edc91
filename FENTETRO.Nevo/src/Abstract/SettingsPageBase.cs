/*
 * An abstract panel for one settings page, sized to its parent, with a 65-pixel header holding the
 * title and a back button, and body rows stacked below it. The constructor stores its arguments
 * and calls InitPage, which calls ArrangeControls and so the subclass's CreateBody. That call
 * happens inside the base constructor, so fields that a subclass assigns in its own constructor
 * body are not yet set when CreateBody runs. Leaving the page through the back button, GoBack or
 * Visible set to false calls SaveData. CommitChanges calls PushToConfig only while IsDirty is
 * true.
 */
namespace FENTETRO.Nevo.Abstract
{
  using com.fentetro.nevo.render;
  using System;
  using System.Collections.Generic;
  using FENTETRO.Nevo.Config;
  using FENTETRO.Nevo.Controls;
  using FENTETRO.Nevo.Utils;
  using FENTETRO.Nevo.Views.Buttons;
  using FENTETRO.NevoCommon.Diagnostic;

  public abstract class SettingsPageBase : Panel
  {
    /// <summary>
    /// Raised by OnBackButtonClicked after SaveData has run, with this page as the sender.
    /// </summary>
    public event BackButtonClickedHandler BackButtonClicked;

    protected const int BodyRowHeight = 45;

    protected const int CaptionToInputTextMargin = 5;

    protected const int DefaultLabelHorizontalSpace = 100;

    protected const int MaxDropdownItems = 8;

    protected const int VERTICAL_MARGIN = 50;

    protected WizardBackButtonView _backButton;

    protected Configuration _config;

    protected ConfigSettings _configSettings;

    protected SettingsPageIndex _index;

    /// <summary>
    /// Set through IsDirty, tested by CommitChanges, and cleared by Reset and Show.
    /// </summary>
    protected bool _isDirty;

    protected ThemeManager _themes;

    protected string _title;

    protected static readonly int VERTICAL_SPACE = 25;

    protected static readonly int HORISONRAL_MARGIN = 15;

    public enum SettingsPageIndex
    {
      Widgets,
      RegionLanguage,
      OrientationLock,
      Sound,
      Reset
    }

    public delegate void BackButtonClickedHandler(SettingsPageBase sender);

    /// <summary>
    /// If parent is not a Panel, the cast throws inside the try, which leaves _parent and _title
    /// unassigned; InitPage runs either way.
    /// </summary>
    protected SettingsPageBase(Drawable parent, Configuration config, ThemeManager themes, string title, SettingsPageIndex index)
      : base(parent.Width, parent.Height)
    {
      _index = index;
      try
      {
        _parent = (Panel)parent;
        _title = title;
      }
      catch (Exception) { }
      InitPage(config, themes);
    }

    protected abstract void CreateBody();

    protected abstract void PushToConfig();

    protected abstract void SaveData();

    public abstract void RestoreFromPage(SettingsPageBase page);

    protected virtual int LabelHorizontalSpace
    {
      get { return DefaultLabelHorizontalSpace; }
    }

    protected abstract int RowsVerticalMargin
    {
      get;
    }

    public SettingsPageIndex Index
    {
      get { return _index; }
    }

    public bool IsDirty
    {
      get { return _isDirty; }
      set { _isDirty = value; }
    }

    protected virtual int VerticalSpace
    {
      get
      {
        return VERTICAL_SPACE;
      }
    }

    public override bool Visible
    {
      get
      {
        return base.Visible;
      }
      // The setter acts only when the value changes and RootApp is a NevoSmart. If RootApp throws
      // InvalidOperationException, nevoSmart stays null and only the base visibility changes. The
      // comparison with Visible happens before base.Visible is assigned, so it sees the old value.
      set
      {
        NevoSmart nevoSmart = null;

        try
        {
          nevoSmart = RootApp as NevoSmart;
        }
        catch (InvalidOperationException) { }

        if (value != Visible && nevoSmart != null)
        {
          if (value)
          {
            nevoSmart.ActiveView.CurrentVisibleView = this;
          }
          else
          {
            // Data is saved before the view stack is popped, and only the top entry is removed,
            // whatever page it belongs to.
            SaveData();
            if (nevoSmart.ActiveView.VisibleViews.Count > 0)
            {
              Debug.DebugWriteLine("Popped via visible propety of SettingsPageBase: " + nevoSmart.ActiveView.VisibleViews.Peek().GetType());
              nevoSmart.ActiveView.VisibleViews.Pop();
            }
          }
        }
        base.Visible = value;
      }
    }

    public override int Width
    {
      get
      {
        // Inside a DialogBox, Width reports the dialog's ActualWidth, and every row builder and
        // the header sizing follow that value.
        DialogBox dialog = this.Parent as DialogBox;
        if (dialog != null)
        {
          return dialog.ActualWidth;
        }
        else
        {
          return base.Width;
        }
      }
      set
      {
        base.Width = value;
      }
    }

    protected virtual void ArrangeControls()
    {
      CreateBody();

      Label label = new Label(new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.PopupText), _title), Width - SettingsPageBase.DefaultLabelHorizontalSpace, 65);
      label.LabelAlignnment = Alignment.Center;

      // This offset centres the title label vertically within the 65-pixel header.
      int hederCenter = (65 - label.Height) / 2;

      // Rows stack below the 65-pixel header. With VerticalSpace 25, the first row sits at y 90,
      // and a 45-high row pushes the next one to 90 + 45 + 25 = 160. The title and back button are
      // added after this loop, so the loop does not reposition them.
      int firstRowPosition = 65 + VerticalSpace;
      for (int i = 0; i < _controls.Count; i++)
      {
        _controls[i].Y = firstRowPosition;
        firstRowPosition += _controls[i].Height + VerticalSpace;
      }

      Add<Label>((Width - label.Width) / 2, hederCenter, label);

      _backButton = new WizardBackButtonView(_themes.AppTheme, string.Empty);
      _backButton.Clicked += new ButtonDelegate(OnBackButtonClicked);

      Add<WizardBackButtonView>(0, (65 - _backButton.Height) / 2, _backButton);
    }

    /// <summary>
    /// The caption starts at LabelHorizontalSpace, and the switch starts HORISONRAL_MARGIN right of
    /// the row's centre. For a width of 400, the switch x is 200 + 15 = 215. The switch is
    /// reachable only through the returned panel.
    /// </summary>
    protected Panel CreateBodyCheckBoxRow(string caption, bool checkedValue)
    {
      Panel panel = new Panel(Width, SettingsPageBase.BodyRowHeight);
      Text text = CreateCaptionText(caption);
      panel.Add<Text>(LabelHorizontalSpace, panel.CenterY - text.CenterY, text);

      Switch switcher = _themes.AppTheme.CreateSwitchButton();
      panel.Add<Switch>(panel.CenterX + SettingsPageBase.HORISONRAL_MARGIN, (SettingsPageBase.BodyRowHeight - switcher.Height) / 2, switcher);
      switcher.IsOn = checkedValue;

      return panel;
    }

    /// <summary>
    /// This is the same as the four-argument overload with sorting enabled.
    /// </summary>
    protected Panel CreateBodyDropDownRow(string caption, IEnumerable<string> options, string selectedOption)
    {
      return UiHelper.CreateBodyDropDownRow(caption, options, selectedOption, true, Width, SettingsPageBase.BodyRowHeight,
        CaptionToInputTextMargin, SettingsPageBase.BodyRowHeight, _themes, this, SettingsPageBase.MaxDropdownItems, true);
    }

    protected Panel CreateBodyDropDownRow(string caption, IEnumerable<string> options, string selectedOption, bool isDropDownAllowSorting)
    {
      return UiHelper.CreateBodyDropDownRow(caption, options, selectedOption, isDropDownAllowSorting, Width, SettingsPageBase.BodyRowHeight, CaptionToInputTextMargin, SettingsPageBase.BodyRowHeight, _themes, this, SettingsPageBase.MaxDropdownItems, true);
    }

    protected Panel CreateBodyInputTextRow(string caption, string inputTextDefaultValue)
    {
      Text text = CreateCaptionText(caption);
      // The input is CenterX - 5 wide. The caption ends 5 pixels left of the centre, and the input
      // begins 5 pixels right of it.
      NevoInputText nevoInputText = new NevoInputText(_themes.AppTheme, CenterX - 5);
      nevoInputText.MaxLength = 56;
      Panel panel = new Panel(Width, nevoInputText.Height);
      panel.Add<Text>(panel.CenterX - text.Width - 5, (nevoInputText.Height - text.Height) / 2, text);
      panel.Add<NevoInputText>(panel.CenterX + 5, 0, nevoInputText);
      return panel;
    }

    /// <summary>
    /// This row has the same layout as the checkbox row, but it uses a toggle whose IsPressed holds
    /// the value.
    /// </summary>
    protected Panel CreateBodyRadioButtonRow(string caption, bool checkedValue)
    {
      Panel panel = new Panel(Width, SettingsPageBase.BodyRowHeight);
      Text text = CreateCaptionText(caption);
      panel.Add<Text>(LabelHorizontalSpace, (panel.CenterY - text.CenterY), text);
      Toggle toggle = _themes.AppTheme.CreateToggle(null);
      panel.Add<Toggle>(panel.CenterX + SettingsPageBase.HORISONRAL_MARGIN, panel.CenterY - toggle.CenterY, toggle);
      toggle.IsPressed = checkedValue;
      return panel;
    }

    protected Panel CreateBodyTextRow(string caption, string text)
    {
      Text text1 = CreateCaptionText(caption);
      // The body text wraps at Width - 10 and sits centred under the caption after a
      // VERTICAL_SPACE gap. The panel height is the sum of both text heights and that gap.
      Text text2 = new Text(_themes.AppTheme.GetFont(14), text, Width - 10);
      Panel panel = new Panel(Width, text1.Height + SettingsPageBase.VERTICAL_SPACE + text2.Height);
      panel.Add<Text>(panel.CenterX - text1.CenterX, 0, text1);
      panel.Add<Text>(panel.CenterX - text2.CenterX, text1.Bottom + SettingsPageBase.VERTICAL_SPACE, text2);
      return panel;
    }

    /// <summary>
    /// Empty or whitespace captions also throw ArgumentNullException, so every row builder needs a
    /// non-blank caption.
    /// </summary>
    protected Text CreateCaptionText(string text)
    {
      if (string.IsNullOrWhiteSpace(text))
      {
        throw new ArgumentNullException("text");
      }
      else
      {
        return new Text(_themes.AppTheme.GetFont(14), text);
      }
    }

    /// <summary>
    /// The checks run in order: config, then config.Settings, then themes. The first failure throws
    /// before any field is set. ArrangeControls runs last because it reads _themes.
    /// </summary>
    protected void InitPage(Configuration config, ThemeManager themes)
    {
      if (config == null)
      {
        throw new ArgumentNullException("config");
      }
      else if (config.Settings == null)
      {
        throw new ArgumentNullException("configSettings");
      }
      else if (themes == null)
      {
        throw new ArgumentNullException("themes");
      }
      else
      {
        _configSettings = config.Settings;
        _config = config;
        _themes = themes;
        ArrangeControls();
      }
    }

    /// <summary>
    /// SaveData runs before the event is raised, so handlers see the saved state.
    /// </summary>
    protected void OnBackButtonClicked(Drawable sender)
    {
      SaveData();
      if (BackButtonClicked != null)
      {
        BackButtonClicked(this);
      }
    }

    /// <summary>
    /// This method does not clear the dirty flag. Reset or Show does that.
    /// </summary>
    public void CommitChanges()
    {
      if (IsDirty)
      {
        PushToConfig();
      }
    }

    /// <summary>
    /// GoBack follows the same path as a click on the back button, including SaveData and the
    /// event.
    /// </summary>
    public void GoBack()
    {
      OnBackButtonClicked(_backButton);
    }

    /// <summary>
    /// Clear the dirty state of the page
    /// </summary>
    public void Reset()
    {
      _isDirty = false;
    }

    /// <summary>
    /// Make the page visible after clearing its dirty state
    /// </summary>
    public virtual void Show()
    {
      // Clearing the dirty flag first means the page starts clean. Setting Visible then makes it
      // the current visible view when the root app is a NevoSmart.
      Reset();
      Visible = true;
    }
  }
}
