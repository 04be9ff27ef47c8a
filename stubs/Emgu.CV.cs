// Stand-in for Emgu.CV (OpenCV for .NET): an 8-bit Mat, its conversions, MinMaxIdx and the jet colour map, in plain managed code.
using System;
using System.Drawing;
using Emgu.CV.CvEnum;

namespace Emgu.CV.CvEnum
{
    public enum DepthType { Cv8U }

    public enum ColorMapType { Jet }
}

namespace Emgu.CV.Structure
{
    public struct Bgr
    {
    }
}

namespace Emgu.CV
{
    public class Mat
    {
        internal byte[] data;
        internal int channels;

        public int Rows { get; private set; }
        public int Cols { get; private set; }

        /// <summary>
        /// Depth is ignored in this stub, so every Mat holds bytes, unlike Emgu's Mat, which
        /// follows the DepthType.
        /// </summary>
        public Mat(int rows, int cols, DepthType type, int channels)
        {
            Create(rows, cols, channels);
        }

        internal void Create(int rows, int cols, int channels)
        {
            Rows = rows;
            Cols = cols;
            this.channels = channels;
            data = new byte[rows * cols * channels];
        }

        public void SetTo(byte[] values)
        {
            Array.Copy(values, data, data.Length);
        }

        /// <summary>
        /// dst = src * alpha + beta, rounded and saturated to 0-255
        /// </summary>
        public void ConvertTo(Mat dst, DepthType type, double alpha, double beta)
        {
            byte[] src = (byte[])data.Clone();
            // The depth argument is ignored here and output stays 8-bit; Emgu converts to it.
            dst.Create(Rows, Cols, channels);
            for (int i = 0; i < src.Length; i++)
            {
                double value = src[i] * alpha + beta;
                dst.data[i] = value > 255 ? (byte)255 : value > 0 ? (byte)Math.Round(value) : (byte)0;
            }
        }

        public Image<TColor, TDepth> ToImage<TColor, TDepth>()
        {
            return new Image<TColor, TDepth>(this);
        }
    }

    public class Image<TColor, TDepth>
    {
        Mat mat;

        internal Image(Mat mat)
        {
            this.mat = mat;
        }

        /// <summary>
        /// The single channel copied into B, G and R
        /// </summary>
        public Bitmap ToBitmap()
        {
            Bitmap bitmap = new Bitmap(mat.Cols, mat.Rows);
            for (int i = 0; i < mat.data.Length; i++)
            {
                byte grey = mat.data[i];
                bitmap.SetPixel(i % mat.Cols, i / mat.Cols, Color.FromArgb(grey, grey, grey));
            }
            return bitmap;
        }
    }

    public static class CvInvoke
    {
        public static void MinMaxIdx(Mat src, out double minVal, out double maxVal, int[] minIdx, int[] maxIdx)
        {
            minVal = 256;
            maxVal = -1;
            for (int i = 0; i < src.data.Length; i++)
            {
                //row and column of the first minimum and maximum
                if (src.data[i] < minVal)
                {
                    minVal = src.data[i];
                    minIdx[0] = i / src.Cols;
                    minIdx[1] = i % src.Cols;
                }
                if (src.data[i] > maxVal)
                {
                    maxVal = src.data[i];
                    maxIdx[0] = i / src.Cols;
                    maxIdx[1] = i % src.Cols;
                }
            }
        }

        /// <summary>
        /// Jet: dark blue, blue, cyan, yellow, red, dark red as the value rises; dst is BGR
        /// </summary>
        public static void ApplyColorMap(Mat src, Mat dst, ColorMapType colorMapType)
        {
            byte[] values = (byte[])src.data.Clone();
            dst.Create(src.Rows, src.Cols, 3);
            for (int i = 0; i < values.Length; i++)
            {
                double t = values[i] / 255.0;
                for (int c = 0; c < 3; c++)
                {
                    //B peaks at t = 1/4, G at 2/4, R at 3/4
                    double level = 1.5 - Math.Abs(4 * t - c - 1);
                    dst.data[i * 3 + c] = (byte)Math.Round(255 * Math.Max(0, Math.Min(1, level)));
                }
            }
        }
    }
}
