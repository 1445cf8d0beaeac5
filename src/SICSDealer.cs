/*
 * Reads a whitespace-separated text grid of up to 148 columns by 98 rows, in which any line
 * containing "/" starts a new block, and turns it into GeoMap ASCII files plus a preview bitmap.
 * writeMask lays every block onto one grid and marks each cell that is nonzero in any of them.
 * writeFiles parses each "/" line as a date and saves each block as its own grid, scaled by 100,
 * under a per-year folder. Both reuse one row counter that each "/" line resets, and both return a
 * 148 by 98 image that is green where a cell is exactly 0 and red elsewhere.
 */
using System;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;

namespace JALTAVIK
{
    class SICSDealer
    {

        /// <summary>
        /// Writes a 0/1 mask grid to maskOut and returns its preview.
        /// </summary>
        public static System.Drawing.Image writeMask(String sicsFile, String maskOut)
        {
            // Both methods build their GeoMaps with this same fixed MapInfo.
            MapInfo mapinfo = new MapInfo(-156.0874965, 18.8708902, .008333);
            FileInfo file = new FileInfo(sicsFile);
            StreamReader r = file.OpenText();

            int i; int j;
            int field = 0;
            // Cells start at 0 and only ever change to 1, so a cell is set if any block has a
            // nonzero number there.
            float[,] values = new float[148, 98];
            for (j = 0; j < 98; j++)
            {
                for (i = 0; i < 148; i++)
                {
                    values[i, j] = 0;
                }
            }



            String tmp = "";
            String[] arr;
            String val;
            double tmpd;
            while (!r.EndOfStream)
            {
                tmp = r.ReadLine();
                if (tmp.Contains("/"))
                {
                    // A "/" line restarts the row count without clearing the grid, so later blocks
                    // are read over earlier ones.
                    j = 0;
                }
                else
                {
                    // Splitting on single spaces leaves empty strings between repeated spaces, and
                    // these are skipped so that i counts numbers only. A line with more than 148
                    // numbers or a block with more than 98 rows indexes past the array and throws,
                    // as does double.Parse on a token that is not a number.
                    arr = tmp.Split(' ');
                    i = 0;
                    for (field = 0; field < arr.Length; field++)
                    {
                        val = arr[field];
                        if (val.Equals("") || val.Equals(" "))
                        {
                            continue;
                        }
                        tmpd = double.Parse(val);
                        if (tmpd != 0)
                        {

                            values[i, j] = 1;
                        }
                        i++;
                    }
                    j++;
                }
            }
            r.Close();

            // tmp still holds the last line read, which is what the message box shows.
            System.Windows.Forms.MessageBox.Show(tmp);
            Bitmap toOut = new Bitmap(148, 98, PixelFormat.Format24bppRgb);
            int width = 148; int height = 98;
            int blue; int green; int red;
            for (j = 0; j < height; j++)
            {
                for (i = 0; i < width; i++)
                {
                    if (values[i, j] == 0)
                    {
                        blue = 0;
                        green = 255;
                        red = 0;
                    }
                    else
                    {
                        red = 255;
                        green = 0;
                        blue = 0;
                    }
                    toOut.SetPixel(i, j, System.Drawing.Color.FromArgb(red, green, blue));
                }
            }

            GeoMap tmpMap = new GeoMap(values, mapinfo,null);
            tmpMap.ToFileASCII(maskOut);
            return toOut;
        }

        /// <summary>
        /// Saves each dated block of fileName as a separate grid file and returns a preview of the
        /// last block.
        /// </summary>
        public static System.Drawing.Image writeFiles(String fileName)
        {
            MapInfo mapinfo = new MapInfo(-156.0874965, 18.8708902, .008333);
            FileInfo file = new FileInfo(fileName);
            String path = "d:\\GEER\\base\\SICS\\depth\\";
            StreamReader r = file.OpenText();

            int i; int j;
            int field = 0;
            // old holds the date of the block being read, and lastDate keeps the starting value,
            // so old.Equals(lastDate) is true only before the first "/" line.
            Date old = new Date(1, 1, 1);
            Date lastDate = new Date(1, 1, 1);
            GeoMap tmpMap;

            float[,] values = new float[148, 98];

            for (j = 0; j < 98; j++)
            {
                for (i = 0; i < 148; i++)
                {
                    values[i,j] = 0;
                }
            }
            String tmp = "";
            String[] arr;
            String val;
            double tmpd;
            while (!r.EndOfStream)
            {
                tmp = r.ReadLine();
                if (tmp.Contains("/"))
                {
                    // A date line ends the previous block, which is written out unless no date has
                    // been seen yet; rows read before the first date line are overwritten below
                    // without being saved.
                    if (!old.Equals(lastDate))
                    {
                        tmpMap = new GeoMap(values, mapinfo,null);
                        if (!Directory.Exists(path + old.Year))
                        {
                            Directory.CreateDirectory(path + old.Year);
                        }
                        tmpMap.ToFileASCII(path + old.Year + "\\" + old + ".dep");
                    }
                    for (j = 0; j < 98; j++)
                    {
                        for (i = 0; i < 148; i++)
                        {
                            // 9999 stays in every cell the next block does not reach, such as rows
                            // past the end of a short block or columns past the end of a short
                            // line.
                            values[i, j] = 9999;
                        }
                    }
                    j = 0;

                    arr = tmp.Split('/');
                    // The date line is split on "/" and its fields are passed to Date in the order
                    // 1, 0, 2.
                    old = new Date(int.Parse(arr[1]), int.Parse(arr[0]), int.Parse(arr[2]));
                }
                else
                {
                    arr = tmp.Split(' ');
                    i = 0;
                    for (field = 0; field < arr.Length; field++)
                    {
                        val = arr[field];
                        if (val.Equals("") || val.Equals(" "))
                        {
                            continue;
                        }
                        // Each number is stored times 100, so "1.25" becomes 125.
                        tmpd = (float)(float.Parse(val) * 100);
                        values[i, j] = (float)tmpd;
                        i++;
                    }
                    j++;
                }
            }
            r.Close();
            // The last block has no date line after it, so it is saved here once the loop ends;
            // with no date lines at all it is saved under Date(1, 1, 1).
            tmpMap = new GeoMap(values, mapinfo,null);
            if (!Directory.Exists(path + old.Year))
            {
                Directory.CreateDirectory(path + old.Year);
            }
            tmpMap.ToFileASCII(path + old.Year + "\\" + old.ToString() + ".dep");
            Bitmap toOut = new Bitmap(148, 98, PixelFormat.Format24bppRgb);
            int width = 148; int height = 98;
            int blue; int green; int red;
            for (j = 0; j < height; j++)
            {
                for (i = 0; i < width; i++)
                {
                    // Only an exact 0 is green, so the 9999 fill shows red.
                    if (values[i, j] == 0)
                    {
                        blue = 0;
                        green = 255;
                        red = 0;
                    }
                    else
                    {
                        red = 255;
                        green = 0;
                        blue = 0;
                    }
                    toOut.SetPixel(i, j, System.Drawing.Color.FromArgb(red, green, blue));
                }
            }
            return toOut;
        }
    }


}
