/*
 * An axis-aligned rectangle of doubles. Its constructor orders each pair so that x0 ≤ x1 and y0 ≤
 * y1. limit clips it in place to another rectangle, and ensureMinSize grows it about its centre.
 */
namespace JALTAVIK
{
    public class DBounds
    {
        private double x0, y0, x1, y1;

        /// <summary>
        /// Arguments come as x0, x1, y0, y1, not as two corner points; for example (5, 1, 0, 2) is
        /// stored as x 1..5 and y 0..2.
        /// </summary>
        public DBounds(double x0, double x1, double y0, double y1)
        {
            if (x0 <= x1)
            {
                this.x0 = x0;
                this.x1 = x1;
            }
            else
            {
                this.x0 = x1;
                this.x1 = x0;
            }

            if (y0 <= y1)
            {
                this.y0 = y0;
                this.y1 = y1;
            }
            else
            {
                this.y0 = y1;
                this.y1 = y0;
            }
        }

        public DBounds(DBounds bounds)
            : this(bounds.x0, bounds.x1, bounds.y0, bounds.y1) { }

        /// <summary>
        /// Edges only move inward: with x 0..10 and a limit of 2..8, x becomes 2..8.
        /// </summary>
        public void limit(DBounds limit)
        {
            if (x0 < limit.X0) x0 = limit.X0;
            if (y0 < limit.Y0) y0 = limit.Y0;
            if (x1 > limit.X1) x1 = limit.X1;
            if (y1 > limit.Y1) y1 = limit.Y1;
        }

        public double X0 { get { return x0; } }
        public double X1 { get { return x1; } }
        public double Y0 { get { return y0; } }
        public double Y1 { get { return y1; } }
        /// <summary>
        /// A new DPoint holding Width and Height, built on each call.
        /// </summary>
        public DPoint Size { get { return new DPoint(Width, Height); } }

        public double Width { get { return x1 - x0; } }
        public double Height { get { return y1 - y0; } }

        /// <summary>
        /// Widens symmetrically: x 2..4 with minWidth 6 becomes 0..6; a dimension already at least
        /// the minimum is left unchanged.
        /// </summary>
        public void ensureMinSize(double minWidth, double minHeight)
        {
            double width = x1 - x0;
            double height = y1 - y0;
            if(width < minWidth)
            {
                x0 -= (minWidth - width) / 2;
                x1 += (minWidth - width) / 2;
            }
            if (height < minHeight)
            {
                y0 -= (minHeight - height) / 2;
                y1 += (minHeight - height) / 2;
            }
        }


    }
}
