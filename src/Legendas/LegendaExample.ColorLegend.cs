using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Presentation.View.Components.Maquina.Legendas
{
    public partial class LegendaExample
    {
        /// <summary>
        /// Fills legendas with levels bands of equal width over the range: band i ends at
        /// initialValue + (i + 1) * (endValue - initialValue) / levels, and its colour goes in equal
        /// steps from initialColor (first band) to endColor (last band).
        /// </summary>
        private void CreateDataAscendingColorLegend()
        {
            var initialColor = color;
            var initialData = data;
            for (var i = 0; i < levels; i++)
            {
                var step = levels > 1 ? (float)i / (levels - 1) : 0;
                color = new Color(Mix(initialColor.R, endColor.R, step), Mix(initialColor.G, endColor.G, step),
                                  Mix(initialColor.B, endColor.B, step), Mix(initialColor.A, endColor.A, step));
                data = initialData + (i + 1) * (endData - initialData) / levels;
                legendas.Add(new Relatorio.Strategies.Legenda(data, color));
            }
        }

        private static float Mix(float from, float to, float step) => from * (1 - step) + to * step;
    }
}
