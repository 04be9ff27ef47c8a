// Stand-in for MathWorks' MWArray (the MATLAB Runtime's .NET arrays): a real 2-D double array in MATLAB's order.
using System;

namespace MathWorks.MATLAB.NET.Arrays
{
    public enum MWArrayComponent { Real }

    public enum MWNumericType { Double, Single }

    public class MWArray
    {
        /// <summary>
        /// MATLAB's size: {rows, cols}
        /// </summary>
        protected int[] dimensions;

        public bool IsNumericArray { get { return this is MWNumericArray; } }

        public int NumberofDimensions { get { return dimensions.Length; } }
    }

    public class MWNumericArray : MWArray
    {
        double[,] values;

        public MWNumericArray(double[,] values)
        {
            this.values = values;
            dimensions = new int[2] { values.GetLength(0), values.GetLength(1) };
        }

        public int[] Dimensions { get { return (int[])dimensions.Clone(); } }

        public MWNumericType NumericType { get { return MWNumericType.Double; } }

        /// <summary>
        /// The values column by column, as MATLAB's A(:)
        /// </summary>
        public Array ToVector(MWArrayComponent component)
        {
            // The component argument is ignored; this stub holds only real values.
            int rows = dimensions[0];
            double[] vector = new double[values.Length];
            for (int i = 0; i < vector.Length; i++)
            {
                vector[i] = values[i % rows, i / rows];
            }
            return vector;
        }
    }
}
