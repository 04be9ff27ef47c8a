/*
 * Wraps the compiled MATLAB function reSampleDetect for a host that reads this class's capability
 * and parameter properties. Process copies the input image to a temp file and calls the MATLAB
 * component with edge width and dilate size. It turns each two-dimensional double result into a
 * bitmap: colormapTrans stretches the values to 1–255, they are laid out as an 8-bit OpenCV matrix
 * with each row mirrored, and Rotate turns the result 90 degrees. A missing file or any exception
 * yields an empty list rather than an error.
 */
using reSampleDetect;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using TypeLibrary;
using Emgu.CV;
using MathWorks.MATLAB.NET.Arrays;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;
using System.Diagnostics;

namespace RSDAPI
{
     public class RSDClass
    {
        List<TypeDefine.retChart> retCharts;
        /// <summary>
        /// Chart count reported by GetChartNo; only the constructor assigns it, to 0.
        /// </summary>
        int retChartNo;
        #region resampleLocalize enhance interface variable
        /// <summary>
        /// Capability flags for a host: this wrapper reports tunable parameters but no progress bar
        /// and no chart.
        /// </summary>
        public bool isHaveProgressBar { get; set; }
        public bool isHaveParameter { get; set; }
        public bool isHaveChart { get; set; }
        public string[] parameterNamesList { get; set; }
        public int[] parameterMaxList { get; set; }
        public int[] parameterMinList { get; set; }
        public int[] defaultParameterList { get; set; }
        public delegate void fnProgress(int percent);
        #endregion
        //constructor
        public RSDClass()
        {
            //progressbar
            isHaveProgressBar = false;
            //parameter setting
            isHaveParameter = true;
            // These four arrays are parallel by index: 0 is edgeWidth (1–64, default 2) and 1 is
            // dilateSize (1–64, default 5). Process reads only defaultParameterList from them.
            parameterNamesList = new string[2] { "edgeWidth", "dilateSize" };
            parameterMaxList = new int[2] { 64, 64 };
            parameterMinList = new int[2] { 1, 1 };
            defaultParameterList = new int[2] { 2, 5 };
            //chart setting
            isHaveChart = false;
            retCharts = new List<TypeDefine.retChart>();
            retChartNo = 0;
        }

        /// <summary>
        /// Returns one bitmap per two-dimensional double result of the MATLAB call. Non-numeric,
        /// other-dimension and single-precision results add nothing, so the list can be empty even
        /// when the call succeeds.
        /// </summary>
        public List<Bitmap> Process(string image_in, int[] para = null, RSDClass.fnProgress fnPro = null)
        {
            try
            {
                var tempImagePath = "";
                if (File.Exists(image_in))
                {
                    var fi = new FileInfo(image_in);
                    // The copy always lands at "temp" plus the original extension in the system
                    // temp folder, so every call reuses and overwrites one file per extension.
                    tempImagePath = Path.Combine(Path.GetTempPath(), "temp" + fi.Extension);
                    File.Copy(image_in, tempImagePath, true);
                }
                else
                {
                    return new List<Bitmap>();
                }
                List<Bitmap> output = new List<Bitmap>();
                int edgeWidth = 1;
                int dilateSize = 1;
                // Both values come from para only when it holds exactly two entries; null or any
                // other length falls back to both defaults, e.g. para {3} gives edgeWidth 2 and
                // dilateSize 5.
                if (para == null || para.Length != 2)
                {
                    edgeWidth = defaultParameterList[0];
                    dilateSize = defaultParameterList[1];
                }
                else
                {
                    edgeWidth = para[0];
                    dilateSize = para[1];
                }

                reSampleDetect.RSDClass rsdClass = new reSampleDetect.RSDClass();
                // The leading 2 is the number of outputs requested from the compiled MATLAB
                // function; the two parameters are passed as doubles.
                MWArray[] result = rsdClass.reSampleDetect(2, tempImagePath, (double)edgeWidth, (double)dilateSize);

             
                for (int i = 0; i < result.Length; i++)
                {
                    if (result[i].IsNumericArray)
                    {
                        if(result[i].NumberofDimensions==2)//chartType
                        {
                            // MATLAB stores arrays column by column, so Dimensions[0], MATLAB's
                            // row count, becomes the matrix width here. ToVector's column-major
                            // data then fills the Mat one MATLAB column per row, which gives the
                            // transpose.
                            int cols = ((MWNumericArray)result[i]).Dimensions[0];
                            int rows = ((MWNumericArray)result[i]).Dimensions[1];
                            int size = cols * rows;
                            var temp = (MWNumericArray)result[i];
                            var tempType = temp.NumericType;
                            Array retData = temp.ToVector(MWArrayComponent.Real);
                            switch (tempType)
                            {
                                case MWNumericType.Double:
                                    double[] doubleArray = (double[])retData;
                                    // Rescales in place to 1–255 so every value fits a byte;
                                    // Convert.ToByte rounds to nearest even, e.g. 127.5 becomes
                                    // 128.
                                    colormapTrans(doubleArray);
                          
                                    byte[] tempByte = new byte[size];
                                    for (int j = 0; j < doubleArray.Length; j++)
                                    {
                                        tempByte[j] = System.Convert.ToByte(doubleArray[j]);
                                    }
                                    // Mirrors each row left to right. Together with the transpose,
                                    // this turns the MATLAB matrix 90 degrees clockwise, and
                                    // Rotate later turns it 90 degrees counterclockwise. For cols
                                    // 5, n runs 0 and 1, swapping with 4 and 3 and leaving the
                                    // middle entry.
                                    for (int m = 0; m < rows; m++)
                                    {
                                        for (int n = 0; n < cols / 2; n++)
                                        {
                                            byte swap = tempByte[m * cols + n];
                                            tempByte[m * cols + n] = tempByte[(m + 1) * cols - n - 1];
                                            tempByte[(m + 1) * cols - n - 1] = swap;
                                        }
                                    }
                                    var mapMatrix= new Mat(rows, cols, DepthType.Cv8U, 1);
                                    mapMatrix.SetTo(tempByte);
                                    var tempColorMap = myImagesc(mapMatrix);
                                    // The single-channel map becomes three identical BGR channels,
                                    // so the bitmap is grayscale.
                                    var result_img = mapMatrix.ToImage<Bgr, byte>().ToBitmap();
                                    output.Add(Rotate(result_img,90));
                                    break;
                                case MWNumericType.Single:
                                    float[] floatList = (float[])retData;
                                    break;
                                default:
                                    break;
                            }
                        }

                    }
                }
                return output;
            }
            catch (Exception err)
            {
                // Any failure in copying, the MATLAB call or conversion writes only the message to
                // error.txt in the current working directory, replacing earlier contents.
                File.WriteAllText("error.txt",err.Message);
                return new List<Bitmap>();
            }
        }

        public int GetChartNo()
        {
            return retChartNo;
        }

        /// <summary>
        /// 转换到0-255
        /// </summary>
        /// <param name="doubleArray"></param>
        private void colormapTrans(double[] doubleArray)
        {
            // Min and max come from a sorted copy so the caller's order is kept; an empty array
            // throws here, which Process catches.
            var sortedtemp = (double[])doubleArray.Clone();
            Array.Sort(sortedtemp);
            double min = sortedtemp[0];
            double max = sortedtemp[doubleArray.Length - 1];
            for (int i = 0; i < doubleArray.Length; i++)
            {
                // Linear stretch: for {2,4,6}, min 2 and max 6 give 0, 127.5 and 255; a constant
                // array maps every value to 0.
                doubleArray[i] = max == min ? 0 : (doubleArray[i] - min) * 255 / (max - min);
                // Zero is lifted to 1, so results lie in 1–255: {2,4,6} ends as 1, 127.5, 255 and
                // a constant array becomes all 1.
                if (doubleArray[i] == 0)
                {
                    doubleArray[i] = 1;//效果反而不好
                }
            }
        }

        /// <summary>
        /// 图像旋转
        /// </summary>
        /// <param name="b">Bitmap 图像</param>
        /// <param name="angle">旋转角度[0,360]</param>
        /// <returns></returns>
        private Bitmap Rotate(Bitmap b, int angle)
        {
            // C#'s % keeps the sign, so -90 stays -90 rather than becoming 270.
            angle = angle % 360;

            //弧度转换
            double radian = angle * Math.PI / 180.0;
            double cos = Math.Cos(radian);
            double sin = Math.Sin(radian);

            //原图的宽和高
            int w = b.Width;
            int h = b.Height;
            // Bounding box of the rotated image: at 90 degrees cos is about 0 and sin is 1, so W
            // becomes h and H becomes w, swapping the sides.
            int W = (int)(Math.Max(Math.Abs(w * cos - h * sin), Math.Abs(w * cos + h * sin)));
            int H = (int)(Math.Max(Math.Abs(w * sin - h * cos), Math.Abs(w * sin + h * cos)));

            //目标位图
            Bitmap dsImage = new Bitmap(W, H);
            System.Drawing.Graphics g =System.Drawing.Graphics.FromImage(dsImage);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bilinear;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            
            //计算偏移量
            System.Drawing.Point Offset = new System.Drawing.Point((W - w) / 2, (H - h) / 2);
            
            //构造图像显示区域：让图像的中心与窗口的中心点一致
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(Offset.X, Offset.Y, w, h);
            // The image is drawn centered in the canvas and rotated about its own center, so the
            // corners are not clipped.
            System.Drawing.PointF center = new System.Drawing.PointF(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
            
            g.TranslateTransform(center.X, center.Y);
            // GDI+ rotates clockwise for positive degrees, so 360 - angle turns the image angle
            // degrees counterclockwise; 90 gives 270 clockwise.
            g.RotateTransform(360 - angle);
            
            //恢复图像在水平和垂直方向的平移
            g.TranslateTransform(-center.X, -center.Y);
            g.DrawImage(b, rect);
            
            //重至绘图的所有变换
            g.ResetTransform();

            g.Save();
            g.Dispose();

            return dsImage;

        }

        private Mat myImagesc(Mat src)
        {
            double minVal = new double();
            double maxVal = new double();
            int[] minIdx = new int[2];
            int[] maxIdx = new int[2];
            // The minimum and maximum let ConvertTo stretch the range to 0–255: with min 1 and max
            // 255, scale is 255/254, pixel 1 maps to 0 and pixel 255 to 255.
            CvInvoke.MinMaxIdx(src, out minVal, out maxVal, minIdx, maxIdx);
            Mat normalized_img_src = new Mat(src.Cols, src.Rows, DepthType.Cv8U, 1);
            // scale = 255 / (max - min);
            // shift = -min * scale;
            float scale = 255f / (float)(maxVal - minVal);
            src.ConvertTo(normalized_img_src, DepthType.Cv8U, scale, -minVal * scale);

            Mat rescaledChart = new Mat(src.Cols, src.Rows, DepthType.Cv8U, 1);
            // Maps the stretched gray levels through OpenCV's Jet palette into a three-channel BGR
            // matrix.
            CvInvoke.ApplyColorMap(normalized_img_src, rescaledChart, ColorMapType.Jet);
            return rescaledChart;
        }
    }
}
