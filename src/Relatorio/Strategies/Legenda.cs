using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Presentation.View.Components.Relatorio.Strategies
{
    /// <summary>One band of a legend: the values below MaxValue take Color.</summary>
    public class Legenda
    {
        public Legenda(float maxValue, Color color)
        {
            MaxValue = maxValue;
            Color = color;
        }

        public float MaxValue { get; }

        public Color Color { get; }
    }
}
