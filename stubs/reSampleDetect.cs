// Stand-in for reSampleDetect.RSDClass, the MATLAB Compiler component that needs the MATLAB Runtime:
// the p-map of Kirchner's fixed linear predictor residue (2008) and its dilation, computed in managed code.
using System;
using System.Drawing;
using System.Linq;
using MathWorks.MATLAB.NET.Arrays;

namespace reSampleDetect
{
    public class RSDClass
    {
        /// <summary>
        /// Returns the first numArgsOut of the p-map and the p-map dilated by a dilateSize square, each H x W
        /// </summary>
        public MWArray[] reSampleDetect(int numArgsOut, string imagePath, double edgeWidth, double dilateSize)
        {
            double[,] grey;
            using (Bitmap image = new Bitmap(imagePath))
            {
                grey = new double[image.Height, image.Width];
                for (int r = 0; r < image.Height; r++)
                {
                    for (int c = 0; c < image.Width; c++)
                    {
                        Color color = image.GetPixel(c, r);
                        grey[r, c] = 0.299 * color.R + 0.587 * color.G + 0.114 * color.B;
                    }
                }
            }
            int rows = grey.GetLength(0);
            int cols = grey.GetLength(1);
            double[] alpha = new double[9] { -0.25, 0.5, -0.25, 0.5, 0, 0.5, -0.25, 0.5, -0.25 };
            double[,] pMap = new double[rows, cols];
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    if (r < edgeWidth || c < edgeWidth || rows - 1 - r < edgeWidth || cols - 1 - c < edgeWidth)
                    {
                        continue;
                    }
                    double e = grey[r, c];
                    for (int k = 0; k < 9; k++)
                    {
                        e -= alpha[k] * grey[r + k / 3 - 1, c + k % 3 - 1];
                    }
                    pMap[r, c] = Math.Exp(-e * e);
                }
            }
            //a square is dilated as a row, then a column
            int size = (int)dilateSize;
            double[,] dilated = pMap;
            for (int pass = 0; pass < 2; pass++)
            {
                double[,] next = new double[rows, cols];
                for (int r = 0; r < rows; r++)
                {
                    for (int c = 0; c < cols; c++)
                    {
                        for (int k = -size / 2; k < size - size / 2; k++)
                        {
                            int rr = pass == 0 ? r : r + k;
                            int cc = pass == 0 ? c + k : c;
                            if (rr >= 0 && rr < rows && cc >= 0 && cc < cols)
                            {
                                next[r, c] = Math.Max(next[r, c], dilated[rr, cc]);
                            }
                        }
                    }
                }
                dilated = next;
            }
            return new MWArray[] { new MWNumericArray(pMap), new MWNumericArray(dilated) }.Take(numArgsOut).ToArray();
        }
    }
}
