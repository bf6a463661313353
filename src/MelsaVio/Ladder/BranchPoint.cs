/*
 * Marks a branch point on a ladder rung as a small box to the left of its column, drawn red or
 * lime by selection state and hit-tested against the mouse.
 */
using System.Drawing;


namespace MelsaVio.Ladder
{
    public class BranchPoint
    {
        public Rectangle bound;
        public int position;
        public int level;
        public int rungNumber;
        public bool selected;

        public BranchPoint(int rungNumber, int position, int level, int drawPointY)
        {
            this.rungNumber = rungNumber;
            this.position = position;
            this.level = level;

            // Position is 1-based; the 30x20 box ends at the column X and is centered on
            // drawPointY, so column X 100 and Y 50 give a box from (70,40) to (100,60).
            this.bound = new Rectangle(LadderRung.LocXpos[position - 1] - 30, drawPointY - 10, 30, 20);
        }

        public void Draw(Graphics graphics)
        {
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
            // Both edges count as inside, so the point (100,60) is still over that box.
            if (mousePosition.X >= this.bound.X && mousePosition.X <= bound.X + bound.Width &&
                mousePosition.Y >= bound.Y && mousePosition.Y <= bound.Y + bound.Height)
            {
                return true;
            }
            return false;
        }

    }
}
