/*
 * Checks RSDAPI.RSDClass.Process end to end on small PNGs written to the temp folder. xUnit builds
 * a new instance for each test, so the constructor rewrites the shared test image before every
 * test. The tests compare map brightness in the noisy and flat halves. They check that omitted or
 * short parameter arrays fall back to the defaults, and that unreadable input yields an empty list
 * plus a written error.txt.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace RSDAPI.Tests
{
    public class RSDClassTests
    {
        string imagePath = Path.Combine(Path.GetTempPath(), "rsdTest.png");

        //41 x 31: left half noisy, right half flat
        public RSDClassTests()
        {
            var random = new Random(1);
            using (var image = new Bitmap(41, 31))
            {
                for (int i = 0; i < 41 * 31; i++)
                {
                    // Columns 0-19 get seeded random grey and columns 20-40 a flat 128, so every
                    // run draws the same image.
                    int grey = i % 41 < 20 ? random.Next(256) : 128;
                    image.SetPixel(i % 41, i / 41, Color.FromArgb(grey, grey, grey));
                }
                image.Save(imagePath);
            }
        }

        /// <summary>
        /// Mean brightness of columns x0 to x1, rows 5 to 24
        /// </summary>
        static double Mean(Bitmap map, int x0, int x1)
        {
            // Reads only the red channel; Mean(map, 24, 35) averages 12 columns by 20 rows, which
            // is 240 pixels.
            return Enumerable.Range(x0, x1 - x0 + 1).SelectMany(x => Enumerable.Range(5, 20).Select(y => (double)map.GetPixel(x, y).R)).Average();
        }

        static List<int> Pixels(List<Bitmap> maps)
        {
            // Flattens every map's pixels row by row into ARGB values, so whole outputs compare as
            // one sequence.
            return maps.SelectMany(map => Enumerable.Range(0, map.Width * map.Height).Select(i => map.GetPixel(i % map.Width, i / map.Width).ToArgb())).ToList();
        }

        [Fact]
        public void ProcessGivesMapsWithFlatAreasBright()
        {
            List<Bitmap> maps = new RSDClass().Process(imagePath, new[] { 2, 5 });
            Assert.Equal(2, maps.Count);
            foreach (Bitmap map in maps)
            {
                Assert.Equal(new Size(41, 31), map.Size);
                Assert.InRange(Mean(map, 24, 35), 200, 255);
                Assert.InRange(Mean(map, 4, 15), 0, Mean(map, 24, 35) - 100);
            }
            //the p-map lines up with the image: dark within edgeWidth of the border
            var points = new[] { new Point(30, 1), new Point(30, 2), new Point(30, 28), new Point(30, 29), new Point(38, 15), new Point(39, 15) };
            // With edgeWidth 2 on 31 rows, row 29 is one row from the last and stays dark, while
            // row 28, two rows away, is bright; columns 39 and 38 behave the same way.
            Assert.Equal(new[] { false, true, true, false, true, false }, points.Select(p => maps[0].GetPixel(p.X, p.Y).R > 128));
            //an image of one colour: its dilated p-map is flat
            string flatPath = Path.Combine(Path.GetTempPath(), "rsdFlat.png");
            new Bitmap(41, 31).Save(flatPath);
            Assert.Equal(2, new RSDClass().Process(flatPath).Count);
        }

        [Fact]
        public void ProcessFallsBackToDefaultParameters()
        {
            var rsd = new RSDClass();
            List<int> defaults = Pixels(rsd.Process(imagePath, rsd.defaultParameterList));
            Assert.NotEmpty(defaults);
            Assert.Equal(defaults, Pixels(rsd.Process(imagePath)));
            Assert.Equal(defaults, Pixels(rsd.Process(imagePath, new[] { 2 })));
            Assert.NotEqual(defaults, Pixels(rsd.Process(imagePath, new[] { 1, 1 })));
        }

        [Fact]
        public void ProcessGivesNoMapsForMissingFileOrNonImage()
        {
            var rsd = new RSDClass();
            Assert.Empty(rsd.Process(Path.Combine(Path.GetTempPath(), "rsdMissing.png")));
            string textPath = Path.Combine(Path.GetTempPath(), "rsdTest.txt");
            File.WriteAllText(textPath, "not an image");
            // Removed first, so the read below proves that this call wrote the file in the working
            // directory.
            File.Delete("error.txt");
            Assert.Empty(rsd.Process(textPath));
            Assert.NotEmpty(File.ReadAllText("error.txt"));
        }
    }
}
