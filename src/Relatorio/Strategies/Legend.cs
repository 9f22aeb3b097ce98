using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Presentation.View.Components.Relatorio.Strategies
{
    /// <summary>Gives the colour of a value.</summary>
    public interface Legend
    {
        Color GetColor(float value);
    }
}
