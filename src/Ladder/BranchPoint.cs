#region File Description
//==============================================================================
// BranchPoint.cs
//
// This file contains the BranchPoint class, which represents a branch point on a
// ladder diagram, defined by its rectangle, position, level, and selection state.
//==============================================================================
#endregion

namespace Ladder
{
    using System.Drawing;
    /// <summary>
    /// A selectable marker drawn just left of a column on a rung.
    /// </summary>
    public class BranchPoint
    {
        // The bounding Rectangle for this branch point
        public Rectangle bound;

        /// <summary>
        /// The position of this branch on the rung
        /// </summary>
        public int position;

        /// <summary>
        /// The depth of the branch
        /// </summary>
        public int level;

        public int rungNumber;

        public bool selected;

        /// <summary>
        /// Constructor, initializes the instance of this class.
        /// </summary>
        public BranchPoint(int rungNumber, int position, int level, int drawPointY)
        {
            this.rungNumber = rungNumber;
            this.position = position;
            this.level = level;
            // The 30x20 box ends at the X of column position-1 and is vertically centered on
            // drawPointY. position must be at least 1 and within LocXpos. For example,
            // LocXpos[0]=100 and drawPointY=50 give (70,40,30,20).
            bound = new Rectangle(LadderRung.LocXpos[position - 1] - 30, drawPointY - 10, 30, 20);
        }

        /// <summary>
        /// Draw the element to screen.
        /// </summary>
        public void Draw(Graphics graphics)
        {
            // Red when unselected, lime when selected.
            if (!selected)
            {
                graphics.DrawRectangle(Pens.Red, this.bound);
            }
            else
            {
                graphics.DrawRectangle(Pens.Lime, this.bound);
            }
        }

        public bool MouseOver(Point mousePosition)
        {
            // Both edges are inclusive, so the hit area matches the drawn outline, which also
            // spans Width+1 by Height+1 pixels.
            if (mousePosition.X >= this.bound.X && mousePosition.X <= this.bound.X + this.bound.Width &&
                mousePosition.Y >= this.bound.Y && mousePosition.Y <= this.bound.Y + this.bound.Height)
            {
                return true;
            }

            return false;
        }
    }
}
