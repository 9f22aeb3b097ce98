/*
 * Checks how LegendaExample turns a value into a band colour and paint, and that it refuses a
 * range whose bounds are equal or reversed.
 */
using System;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Presentation.View.Components.Maquina.Legendas;
using static Tests.Fixtures;

namespace Tests
{
    public class LegendaExampleTests
    {
        [Fact]
        public void GradedBands_GiveColourAndPaintOfTheBandAValueFallsIn()
        {
            var legend = new LegendaExample(Blue, Red, 0, 100, 4, true);

            Assert.Equal(Blue, legend.GetColor(10));
            // 0..100 in 4 bands of 25 puts 60 in the third band (index 2). Colours step from blue
            // to red over three steps, so index 2 is 2/3 red and 1/3 blue.
            Assert.Equal(new Color(2 / 3f, 0, 1 / 3f), legend.GetColor(60), new ColorComparer());
            // Values outside the range land in the end bands: 1000 gives red and -5 gives blue.
            Assert.Equal(Red, legend.GetColor(1000));
            Assert.Equal(Blue, legend.GetColor(-5));
            var paint = legend.GetPaint(60);
            Assert.Equal((legend.GetColor(60), 1f, true), (paint.Color, paint.Width, paint.Fill));
        }

        [Fact]
        public void EqualOrReversedBounds_AreRejected()
        {
            Assert.Throws<ArgumentException>(() => new LegendaExample(Blue, Red, 50, 50, 4));
            Assert.Throws<ArgumentException>(() => new LegendaExample(Blue, Red, 100, 0, 4));
        }

        private class ColorComparer : System.Collections.Generic.IEqualityComparer<Color>
        {
            /// <summary>
            /// Sums the four component differences against 1e-5, because 2/3 and 1/3 are not exact
            /// in float.
            /// </summary>
            public bool Equals(Color a, Color b) => Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B) + Math.Abs(a.A - b.A) < 1e-5;
            /// <summary>
            /// The constant hash makes every pair fall through to Equals.
            /// </summary>
            public int GetHashCode(Color color) => 0;
        }
    }
}
