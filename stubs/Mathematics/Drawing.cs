// Stand-in for the Solribex.Mathematics drawing model: colours, paints and the legend contract.
namespace Solribex.Mathematics.Model.Drawing
{
    /// <summary>RGBA colour, each channel from 0 to 1.</summary>
    public struct Color
    {
        public Color(float r, float g, float b, float a = 1)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public float R { get; }
        public float G { get; }
        public float B { get; }
        public float A { get; }
    }

    public class Paint
    {
        public Paint(float width, Color color, bool fill)
        {
            Width = width;
            Color = color;
            Fill = fill;
        }

        public float Width { get; }
        public Color Color { get; }
        public bool Fill { get; }
    }

    public interface LegendWithPaint
    {
        Paint GetPaint(float value);
    }
}
