/*
 * A 17×17 crosshair control placed over a parent. setPosition moves it and then has makeNewCursor
 * rebuild both its clipping Region and its pixel Image through addCrosshairs. The placement offset
 * is a static field, so changeSize on any instance shifts every Cursor on its next setPosition.
 * The shapes are only drawn once the control has a parent.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace JALTAVIK
{
    class Cursor : PictureBox
    {
        public enum SIZE_CHANGE { increase, decrease };
        /// <summary>
        /// CENTER is the middle index of the 17-pixel square; size, the placement offset, is kept
        /// within MIN_SIZE..MAX_SIZE, that is 0..3.
        /// </summary>
        const int CENTER = 8, MAX_ANIM_INDEX = 6, MAX_FADE_INDEX = 10, MAX_SIZE = 3, MIN_SIZE = 0;
        /// <summary>
        /// Shared by all instances rather than kept per cursor, and added to both the left and top
        /// offsets in setPosition.
        /// </summary>
        static int size;

        KPoint p;
        
        public Cursor()
        {
            BackColor = Color.Black;
            // The crosshair's own size, since under Mono the region does not cut the control down.
            Size = new Size(17, 17);
            // The control has no Parent yet, so addCrosshairs returns early and the Region comes
            // from an empty path; the shapes appear on the first setPosition after the control is
            // parented.
            makeNewCursor();
        }

        private void makeNewCursor()
        {
            GraphicsPath gp = new GraphicsPath();
            addCrosshairs(gp);
            // The old region is disposed only after the new one is assigned, so the control never
            // holds a disposed Region.
            Region old = Region;
            Region = new Region(gp);
            gp.Dispose();
            if (old != null) old.Dispose();
        }

        public void changeSize(SIZE_CHANGE change)
        {
            if (change == SIZE_CHANGE.increase)
            {
                // Only changes the shared offset; nothing moves until the next setPosition.
                if (size < MAX_SIZE) size++;
            }
            else
            {
                if (size > MIN_SIZE) size--;
            }
        }

        private void addCrosshairs(GraphicsPath gp)
        {
            if (this.Parent == null)
                return;

            // Four arm rectangles, one per side, leave a 5×5 gap from 6 to 10 in the middle; the
            // eight 1-pixel squares below come in pairs, one on and one just outside each corner
            // of that gap.
            gp.AddRectangle(new Rectangle(6, 0, 5, 6));
            gp.AddRectangle(new Rectangle(0, 6, 6, 5));
            gp.AddRectangle(new Rectangle(6, 11, 5, 6));
            gp.AddRectangle(new Rectangle(11, 6, 6, 5));

            gp.AddRectangle(new Rectangle(5, 5, 1, 1));
            gp.AddRectangle(new Rectangle(6, 6, 1, 1));
            gp.AddRectangle(new Rectangle(5, 11, 1, 1));
            gp.AddRectangle(new Rectangle(6, 10, 1, 1));
            gp.AddRectangle(new Rectangle(11, 11, 1, 1));
            gp.AddRectangle(new Rectangle(10, 10, 1, 1));
            gp.AddRectangle(new Rectangle(11, 5, 1, 1));
            gp.AddRectangle(new Rectangle(10, 6, 1, 1));

            // Each arm's six pixels (0..5 or 11..16) get a grey line at index 8 with white lines
            // at 7 and 9; other entries keep RGBPixel's default.
            RGBPixel[,] array = new RGBPixel[17, 17];
            for (int i = 0; i < MAX_ANIM_INDEX; i++)
            {
                array[CENTER, i] = RGBPixel.grey;
                array[i, CENTER] = RGBPixel.grey;
                array[CENTER, 11 + i] = RGBPixel.grey;
                array[11 + i, CENTER] = RGBPixel.grey;

                array[CENTER - 1, i] = array[CENTER + 1, i] = RGBPixel.white;
                array[i, CENTER - 1] = array[i, CENTER + 1] = RGBPixel.white;
                array[CENTER - 1, i + 11] = array[CENTER + 1, i + 11] = RGBPixel.white;
                array[i + 11, CENTER - 1] = array[i + 11, CENTER + 1] = RGBPixel.white;
            }
            // Same swap-then-dispose order as the Region in makeNewCursor.
            Image old = Image;
            Image = ArrayToImage.convert(array);
            if (old != null) old.Dispose();
        }

        public void setPosition(KPoint p)
        {
            this.Visible = false;
            // With p = (100, 50) and size 2, Left = 94 and Top = 44.
            this.Left = p.X - CENTER + size;
            this.Top = p.Y - CENTER + size;
            makeNewCursor();
            this.p = p;
            this.Visible = true;
        }
    }
}
