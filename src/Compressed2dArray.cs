using System;

namespace JALTAVIK
{
    /// <summary>
    /// This class allows vertical NaN lines through a 2d array to be removed
    /// to conserve memory
    /// </summary>
    class Compressed2dArray
    {
        /// <summary>
        /// Dimensions of this array
        /// </summary>
        private int xSize;
        private int ySize;

        /// <summary>
        /// Tells how much each row is offset by
        /// </summary>
        private int[] offsets;

        /// <summary>
        /// Actual data
        /// </summary>
        private float[][] data;


        /// <summary>
        /// Constructor
        /// </summary>
        public Compressed2dArray(float[,] array2d)
        {
            xSize = array2d.GetLength(0);
            ySize = array2d.GetLength(1);
            data = new float[xSize][];
            // offsets[i] is the column where row i's stored span starts; rows that are all NaN
            // keep 0 and an empty array.
            offsets = new int[xSize];

            int firstIndex, lastIndex;

            // fix one line at a time
            for (int i = 0; i < xSize; i++)
            {
                firstIndex = -1;
                lastIndex = -1;
                for (int j = 0; j < ySize; j++)
                {
                    if (!float.IsNaN(array2d[i, j]))
                    {
                        if (firstIndex == -1)
                        {
                            firstIndex = j;
                        }
                        lastIndex = j;
                    }
                }

                // if this line is NaNs
                if (lastIndex == -1)
                {
                    data[i] = new float[0];
                    continue;
                }


                // save this line
                offsets[i] = firstIndex;
                data[i] = new float[lastIndex - firstIndex + 1];
                for (int j = 0; j < data[i].Length; j++)
                {
                    // For example, the row NaN, 3, NaN, 5, NaN is stored as 3, NaN, 5 with offset
                    // 1.
                    data[i][j] = array2d[i, j + firstIndex];
                }
            }
        }
        


        /// <summary>
        /// Get value at a given spot
        /// </summary>
        public float GetValue(int x, int y) 
        {
            // invalid indices
            if (x < 0 || y < 0 || x >= xSize || y >= ySize)
            {
                throw new ArgumentOutOfRangeException("array index invalid: " + x + ", " + y);
            }

            // if this line has no data...
            if (data[x].Length == 0)
            {
                return float.NaN;
            }

            // shift and check bounds again
            y -= offsets[x];
            if (y >= 0 && y < data[x].Length)
            {
                return data[x][y];
            }

            // otherwise, say it's NaN
            return float.NaN;
        }

        /// <summary>
        /// Get the length of this array in a given dimension
        /// </summary>
        public int GetLength(int dimension) 
        {
            if (dimension == 0)
            {
                return xSize;
            }

            if (dimension == 1)
            {
                return ySize;
            }

            throw new ArgumentOutOfRangeException(dimension + " is an invalid dimension number");
        }
        
        /// <summary>
        /// Gets an uncompressed 2d array
        /// </summary>
        /// <returns></returns>
        public float[,] GetArray()
        {
            float[,] newArray = new float[GetLength(0), GetLength(1)];

            for (int j = 0; j < GetLength(1); j++)
            {
                for (int i = 0; i < GetLength(0); i++)
                {
                    // Rebuilds the full array with NaN outside each row's span, so GetArray
                    // returns an array equal to the one passed in.
                    newArray[i, j] = GetValue(i, j);
                }
            }

            return newArray;
        }
    }
}
