using System;
using System.Collections;
using System.Collections.Generic;

namespace com.fentetro.nevo.render
{
    /// <summary>
    /// List of controls on a panel
    /// </summary>
    public interface IDrawableList : IEnumerable<Drawable>
    {
        /// <summary>
        /// All controls on a panel
        /// </summary>
        IEnumerable<Drawable> All { get; }
        
        /// <summary>
        /// The number of controls
        /// </summary>
        int Count { get; }
        
        /// <summary>
        /// Specific control on a panel
        /// </summary>
        /// <param name="index">Index of the control that needs to be gotten or set</param>
        Drawable this[int index] { get; set; }
        
        /// <summary>
        /// Adds a control to the list of controls
        /// </summary>
        /// <param name="drawable">The control</param>
        int Add(Drawable drawable);
        
        /// <summary>
        /// Clears the controls
        /// </summary>
        void Clear();
        
        /// <summary>
        /// Finds a control in the list of controls
        /// </summary>
        /// <param name="drawable">The control to find</param>
        int Find(Drawable drawable);

        /// <summary>
        /// Inserts a control before the specified control
        /// </summary>
        /// <param name="index">The index of the control</param>
        /// <param name="drawable">The control to insert</param>
        void Insert(int index, Drawable drawable);
        
        /// <summary>
        /// Removes the control at the specified index.
        /// </summary>
        /// <param name="index">The index of the control to remove</param>
        /// <returns>The control removed</returns>
        Drawable Remove(int index);

        /// <summary>
        /// Removes the specified control
        /// </summary>
        /// <param name="d">The control to remove</param>
        /// <returns>The control removed</returns>
        Drawable Remove(Drawable d);
    }

    /// <summary>
    /// Where to place controls
    /// </summary>
    public enum Alignment
    {
        /// <summary>
        /// Can be left and top
        /// </summary>
        Near,
        
        /// <summary>
        /// Is in the middle of a dimension
        /// </summary>
        Center,
        
        /// <summary>
        /// Can be right and bottom
        /// </summary>
        Far,
        
        /// <summary>
        /// Any other position the developer decides to place the control
        /// </summary>
        Custom,

        /// <summary>
        /// Takes the whole dimension
        /// </summary>
        Fill,

        // Other spellings the callers use for the same places.
        Left = Near, LEFT = Near, Top = Near, TOP = Near, Beginning = Near, Start = Near, Lo = Near, Low = Near,
        Side1 = Near, TOP_LEFT = Near, LeftCenter = Near,
        CENTER = Center, CenterX = Center, CenterY = Center, Middle = Center, MiddleCenter = Center,
        CenterVertical = Center, innerCenter = Center, Horizontal = Center,
        Right = Far, RIGHT = Far, Bottom = Far, BOTTOM = Far, End = Far, Hi = Far, FarRight = Far, TOP_RIGHT = Far,
        None = Custom, NONE = Custom,
        Stretch = Fill
    };
    
    /// <summary>
    /// Slider orientation
    /// </summary>
    public enum Orientation
    {
        /// <summary>
        /// Slide this way
        /// </summary>
        Horizontal,

        /// <summary>
        /// Slide this way
        /// </summary>
        Vertical,

        // Other spellings the callers use for the same two ways.
        Landscape = Horizontal, HORIZONTAL = Horizontal, horizontal = Horizontal, Right = Horizontal,
        Portrait = Vertical, VERTICAL = Vertical, UpDown = Vertical, List = Vertical
    };

    /// <summary>
    /// Directions on the button pad
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// No direction.
        /// </summary>
        None,
        Up,
        Down,
        Left,
        Right,
        /// <summary>
        /// The confirm action on the pad.
        /// </summary>
        Select,

        /// <summary>
        /// Both sides (a context menu placed left and right).
        /// </summary>
        LeftAndRight,

        /// <summary>
        /// Above and below (a context menu placed vertically).
        /// </summary>
        Vertical,

        // Other spellings the callers use for the same directions.
        NONE = None, Stop = None,
        UP = Up, Top = Up, North = Up, Inc = Up,
        DOWN = Down, Bottom = Down, South = Down, Dec = Down,
        Ok = Select, Enter = Select
    };

    /// <summary>
    /// Repeat bounds for a texture
    /// </summary>
    public enum RepeatDirection
    {
        /// <summary>
        /// Repeat horizontally.
        /// </summary>
        X,
        
        /// <summary>
        /// Repeat vertically.
        /// </summary>
        Y,
        
        /// <summary>
        /// Repeat in both directions.
        /// </summary>
        XandY,
        
        /// <summary>
        /// No repeat.
        /// </summary>
        None,

        Horizontal = X
    };

    /// <summary>
    /// Drawing methods. Primitives are a shape.
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// Shape is a rectangle
        /// </summary>
        RECTANGLE = 1,

        /// <summary>
        /// Rectangle with rounded corners
        /// </summary>
        RoundedRectangle,

        /// <summary>
        /// Rectangle shaded from top to bottom
        /// </summary>
        VerticalGradient,

        /// <summary>
        /// Slanted rectangle
        /// </summary>
        Rhombus,

        /// <summary>
        /// Rounded shape with shaded sides
        /// </summary>
        Round_Grad_Sides,

        // Other spellings the callers use for the same shapes.
        Rectangle = RECTANGLE, Rect = RECTANGLE, Box = RECTANGLE, Square = RECTANGLE, Solid = RECTANGLE,
        Fill = RECTANGLE, fill = RECTANGLE, FillRectangle = RECTANGLE, RectangleFilled = RECTANGLE,
        Round = RoundedRectangle
    };
}
