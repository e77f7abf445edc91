/*
 * Builds settings-screen rows out of render controls: a caption with a combo drop-down, a
 * standalone drop-down, and a caption with a numeric input and a go button. The short
 * CreateBodyDropDownRow overload forwards to the long one, which calls CreateCaptionText and
 * CreateComboBox. Children are placed on a Panel with Add(x, y, child). Vertical centering
 * subtracts the child's CenterY from the panel's CenterY. The selected option is passed as a
 * string and turned into a list index, which is -1 when nothing matches.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;
using Panel = com.fentetro.nevo.render.Panel;

#endregion

namespace FENTETRO.Nevo.Utils
{
  public static class UiHelper
  {
    #region Constants

    #region Public

    /// <summary>
    /// Per-item height that the short CreateBodyDropDownRow overload passes to the combo drop-down.
    /// </summary>
    public const Int32 DefaultItemHeight = 45;

    #endregion

    #endregion

    #region Public methods

    /// <summary>
    /// Forwards to the full overload with sorting enabled, DefaultItemHeight as the item height,
    /// and the caption shown.
    /// </summary>
    public static Panel CreateBodyDropDownRow(String caption, IEnumerable<String> options, String selectedOption,
                                              ThemeManager themes, Int32 maxDropdownItems, Int32 width,
                                              Int32 bodyRowHeight,
                                              Int32 captionToInputTextMargin, Drawable parent)
    {
      return CreateBodyDropDownRow(caption, options, selectedOption, true, width, bodyRowHeight,
                                   captionToInputTextMargin, DefaultItemHeight, themes, parent, maxDropdownItems);
    }

    public static Panel CreateBodyDropDownRow(String caption, IEnumerable<String> options, String selectedOption,
                                              Boolean isDropDownAllowSorting, Int32 width, Int32 bodyRowHeight,
                                              Int32 captionToInputTextMargin, Int32 itemHeight, ThemeManager themes,
                                              Drawable parent,
                                              Int32 maxDropdownItems, Boolean showCaption = true)
    {
      // Both a null and an empty options sequence throw ArgumentNullException.
      if (options == null || options.Count() == 0)
        throw new ArgumentNullException("options");

      var panel = new Panel(width, bodyRowHeight);
      var widthForDropDown = width;

      // With a caption, the caption sits at x = 100 and the drop-down gets a third of the width by
      // integer division: 900 gives 300, and 1000 gives 333. Without a caption the drop-down takes
      // the full width.
      if (showCaption)
      {
        var text = CreateCaptionText(caption, themes, parent);
        panel.Add(100, panel.CenterY - text.CenterY, text);
        widthForDropDown = width/3;
      }

      var controlDropDown = CreateComboBox(themes, isDropDownAllowSorting, maxDropdownItems, options, parent,
                                           selectedOption,
                                           widthForDropDown, itemHeight);
      // The drop-down starts at the panel's horizontal CenterX and is centered vertically.
      panel.Add(panel.CenterX, panel.CenterY - controlDropDown.CenterY, controlDropDown);

      return panel;
    }

    /// <summary>
    /// A null, empty or whitespace caption throws. Otherwise the font comes from the app theme for
    /// the given parent.
    /// </summary>
    public static Text CreateCaptionText(String text, ThemeManager themes, Drawable parent)
    {
      if (String.IsNullOrWhiteSpace(text))
        throw new ArgumentNullException("text");

      return new Text(themes.AppTheme.GetFontFor(parent), text);
    }

    /// <summary>
    /// Turns each option into a Button over a transparent filled rectangle of the given width and
    /// height, labelled with a size-16 theme font. It then selects the first button whose Label
    /// equals selectedOption.
    /// </summary>
    public static ComboDropDown CreateComboBox(ThemeManager themes, Boolean isDropDownAllowSorting, Int32 maxDropdownItems,
                                      IEnumerable<String> options, Drawable parent,
                                      String selectedOption, Int32 width, Int32 height)
    {
      var control = new ComboDropDown(themes.AppTheme, width);
      control.DropDownButton.AllowSorting = isDropDownAllowSorting;
      control.DropDownButton.VisibleItems = maxDropdownItems;
      control.DropDownButton.DefaultItemHeight = height;

      // One Shape instance is passed as the background to every button.
      var bg = new Shape(width, height, ShapeType.RectangleFilled, Color.Transparent);
      var inputTexts =
        options.Select(f => new Button(bg, null, null,
                                       new Text(themes.AppTheme.GetFont(16), f),
                                       Alignment.CENTER, Alignment.LEFT)).ToList();

      //find selected index
      var index = -1;
      try
      {
        // With duplicate options the first match wins. With no match, or if the lookup throws and
        // is logged, index stays -1.
        var selected = inputTexts.Where(f => f.Label.Equals(selectedOption)).FirstOrDefault();
        if (selected != null)
          index = inputTexts.IndexOf(selected);
      }
      catch (Exception ex)
      {
        Debug.WriteLine(ex.ToString());
      }

      // SelectedIndex is set only after SetList has loaded the items, and it is -1 when nothing
      // matched.
      control.SetList(inputTexts.Cast<Drawable>().ToList());
      control.SelectedIndex = index;
      return control;
    }

    /// <summary>
    /// Like CreateComboBox, but the items are plain Text in the parent's theme font and no width or
    /// item height is set. Selection compares each Text's Value with selectedOption.
    /// </summary>
    public static DropDownButton CreateDropDown(ThemeManager themes, Boolean isDropDownAllowSorting,
                                                Int32 maxDropdownItems,
                                                IEnumerable<String> options, Drawable parent, String selectedOption)
    {
      var dropDown = new DropDownButton(themes.AppTheme);

      dropDown.AllowSorting = isDropDownAllowSorting;
      dropDown.VisibleItems = maxDropdownItems;
      var inputTexts =
        options.Select(f => new Text(themes.AppTheme.GetFontFor(parent), f)).ToList();

      //find selected index
      var index = -1;
      try
      {
        var selected = inputTexts.Where(f => f.Value.Equals(selectedOption)).FirstOrDefault();
        if (selected != null)
          index = inputTexts.IndexOf(selected);
      }
      catch (Exception ex)
      {
        Debug.WriteLine(ex.ToString());
      }

      dropDown.SetList(inputTexts.Cast<Drawable>().ToList());
      dropDown.SelectedIndex = index;
      return dropDown;
    }

    /// <summary>
    /// Lays out the caption so it ends captionToInputTextMargin left of the centre, a 150-wide
    /// phone-type input limited to 15 characters just right of the centre, and goButton 5 past the
    /// input's Right.
    /// </summary>
    public static Panel CreateZipcodeInputTextRow(String caption, String inputTextDefaultValue, ThemeManager themes,
                                                  Drawable parent,
                                                  Button goButton, Int32 width, Int32 captionToInputTextMargin)
    {
      var text = CreateCaptionText(caption, themes, parent);

      var inputText = new NevoInputText(themes.AppTheme, 150);
      inputText.InputType = App.InputType.PHONE;
      inputText.MaxLength = 15;

      var panel = new Panel(width, inputText.Height);
      // The panel is as tall as the input, so the caption is centered by half the height
      // difference: an input of 40 and text of 20 give y = 10.
      panel.Add(panel.CenterX - (text.Width) - captionToInputTextMargin, (inputText.Height - text.Height)/2, text);
      panel.Add(panel.CenterX + captionToInputTextMargin, 0, inputText);
      panel.Add(inputText.Right + 5, 0, goButton);

      return panel;
    }

    #endregion
  }
}
