namespace com.fentetro.nevo.render
{   
    /// <summary>
    /// Function with drawable parameter
    /// </summary>
    /// <param name="d">The drawable</param>
    public delegate void DrawableDelegate(Drawable d);

    /// <summary>
    /// Function with an empty parameter
    /// </summary>
    public delegate void EmptyDelegate();

    /// <summary>
    /// Function with string parameter
    /// </summary>
    /// <param name="s">The string</param>
    public delegate void StringDelegate(string s);

    /// <summary>
    /// Function with Boolean parameter
    /// </summary>
    /// <param name="b">The boolean variable</param>
    public delegate void BoolDelegate(bool b);

    /// <summary>
    /// Function with drawable button parameter
    /// </summary>
    /// <param name="sender">The button</param>
    public delegate void ButtonDelegate(Button sender);

    /// <summary>
    /// Function with texture parameter
    /// </summary>
    /// <param name="name">The name of the texture</param>
    /// <param name="t">The texture</param>
    public delegate void TextureLoaded(string name, Texture t);

    /// <summary>
    /// Function with popup parameter
    /// </summary>
    /// <param name="p">The popup</param>
    public delegate void PopupDelegate(Popup p);

    /// <summary>
    /// Function with popup result parameter
    /// </summary>
    /// <param name="result">The result</param>
    public delegate void PopupResultDelegate(PopupResult result);

    /// <summary>
    /// Function with direction parameter
    /// </summary>
    /// <param name="sender">The drawable</param>
    /// <param name="dir">The direction</param>
    public delegate void DirectionDelegate(Drawable sender, Direction dir);

    /// <summary>
    /// Function with drawable and Boolean parameters
    /// </summary>
    /// <param name="d">The drawable</param>
    /// <param name="b">The Boolean variable</param>
    public delegate void DrawableBooleanDelegate(Drawable d, bool b);

    /// <summary>
    /// Function with integer parameter
    /// </summary>
    /// <param name="i">The integer variable</param>
    public delegate void IntDelegate(int i);
}
