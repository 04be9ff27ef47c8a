/*
 * Runs the RSDAPI resampling detector from the command line. It prints the detector's capability
 * flags and each parameter's range and default, passes the optional edgeWidth and dilateSize to
 * Process, and saves every returned map as a PNG in OUTDIR.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace RSDExample
{
    /// <summary>
    /// The host's part: mono RSDExample.exe IMAGE OUTDIR [edgeWidth dilateSize]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            var rsd = new RSDAPI.RSDClass();
            Console.WriteLine("progress bar: " + rsd.isHaveProgressBar + ", parameters: " + rsd.isHaveParameter + ", chart: " + rsd.isHaveChart);
            for (int i = 0; i < rsd.parameterNamesList.Length; i++)
            {
                Console.WriteLine(rsd.parameterNamesList[i] + ": " + rsd.parameterMinList[i] + "-" + rsd.parameterMaxList[i] + ", default " + rsd.defaultParameterList[i]);
            }
            // Only exactly four arguments give parameters; with any other count, null is passed to
            // Process.
            int[] para = args.Length == 4 ? new int[2] { int.Parse(args[2]), int.Parse(args[3]) } : null;
            List<Bitmap> maps = rsd.Process(args[0], para);
            Directory.CreateDirectory(args[1]);
            for (int i = 0; i < maps.Count; i++)
            {
                // Maps are named by their list position: map0.png, map1.png and so on.
                string file = Path.Combine(args[1], "map" + i + ".png");
                maps[i].Save(file);
                Console.WriteLine(file + ": " + maps[i].Width + " x " + maps[i].Height);
            }
            Console.WriteLine("maps: " + maps.Count + ", charts: " + rsd.GetChartNo());
        }
    }
}
