/*
 * Immutable integer point whose clamping methods return new points instead of changing this one.
 */
namespace JALTAVIK {
    /// <summary>
    /// KPoint is analogous to Point class, but the X and Y are immutable
    /// </summary>
    public class KPoint {
        private int x, y;

        public KPoint(int x, int y) {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Raises each coordinate independently to its minimum, e.g. (5, -3).limitLower(0, 0) gives
        /// (5, 0); chaining limitUpper clamps to a rectangle.
        /// </summary>
        public KPoint limitLower(int minX, int minY) {
            int newX, newY;
            if (x < minX) {
                newX = minX;
            } else {
                newX = x;
            }
            if (y < minY) {
                newY = minY;
            } else {
                newY = y;
            }
            return new KPoint(newX, newY);
        }

        /// <summary>
        /// Lowers each coordinate independently to its maximum, e.g. (120, 40).limitUpper(99, 99)
        /// gives (99, 40).
        /// </summary>
        public KPoint limitUpper(int maxX, int maxY) {
            int newX, newY;
            if (x > maxX) {
                newX = maxX;
            } else {
                newX = x;
            }
            if (y > maxY) {
                newY = maxY;
            } else {
                newY = y;
            }
            return new KPoint(newX, newY);

        }

        public int X {
            get { return x; }
        }

        public int Y {
            get { return y; }
        }
    }
}
