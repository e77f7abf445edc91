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
        Custom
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
        Vertical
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
        Select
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
        None
    };

    /// <summary>
    /// Drawing methods. Primitives are a shape.
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// Shape is a rectangle
        /// </summary>
        RECTANGLE = 1
    };
}
