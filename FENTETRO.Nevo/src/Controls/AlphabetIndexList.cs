/*
 * A vertical list used as an alphabet index with sorting turned off. Dragging reports the index
 * under the finger as it moves, and releasing either selects that index or clears the pressed
 * state.
 */
using System;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls
{
    public class AlphabetIndexList : ListPanel
    {
        public AlphabetIndexList(int width, int height)
            : base(width, height, Orientation.Vertical)
        {
            AllowSorting = false;
        }

        public override void HandleMove(int x, int y)
        {
            base.HandleMove(x, y);

            // The index under the pointer is recomputed and reported on every move, after the base
            // list has handled the move.
            _selectedIndex = GetIndexAt(x, y);
            FireIndexPressed(_selectedIndex);
        }

        public override bool HandleUp(int x, int y)
        {
            // Selection fires only after a drag with an index inside 0..Count-1. Otherwise
            // FireIndexPressed(-1) is sent, and that happens before the base list handles the
            // release.
            if (_isMoving && _selectedIndex >= 0 && _selectedIndex < _controls.Count)
            {
                FireIndexSelected();
            }
            else 
            {
                FireIndexPressed(-1);
            }


            return base.HandleUp(x, y);
        }
    }
}
