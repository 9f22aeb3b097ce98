/*
 * Maps a float value onto a colour band for drawing. The constructor stores the colour and value
 * range, band count and fill flag, then builds the band list. GetColor and GetPaint both walk that
 * list the same way to pick a band.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Presentation.View.Components.Relatorio.Strategies;
using Solribex.Validation;

namespace Solribex.Presentation.View.Components.Maquina.Legendas
{
    public partial class LegendaExample : LegendWithPaint, Legend
    {
        #region atributes

        private readonly Color endColor;

        private readonly float endData;

        private readonly Boolean fill;

        private Color color;

        private float data;

        private readonly Int32 levels;

        /// <summary>
        /// Band list that GetColor and GetPaint read. Each entry has an upper bound MaxValue and a
        /// Color. The lookups index up to levels - 2 and then take the last entry, and first-match
        /// picks the right band only when the bounds rise with the index.
        /// </summary>
        Collection<Solribex.Presentation.View.Components.Relatorio.Strategies.Legenda> legendas = new Collection<Solribex.Presentation.View.Components.Relatorio.Strategies.Legenda>();
        #endregion

        #region constructor

        public LegendaExample(
            Color initialColor,
            Color endColor,
            float initialValue,
            float endValue,
            Int32 levels,
            Boolean fill = false
            )
        {
            // Equal bounds are rejected too, so the range always has a positive width.
            Requires.Argument(initialValue < endValue, "Initial value less than end value");

            this.color = initialColor;
            this.endColor = endColor;
            this.data = initialValue;
            this.endData = endValue;
            this.levels = levels;
            this.fill = fill;

            // Called last, after every field has been assigned.
            CreateDataAscendingColorLegend();
        }

        #endregion

        #region Legend members

        /// <summary>
        /// Gets corresponding color for a specified data.
        /// </summary>
        /// <param name="value">The data.</param>
        /// <returns>The corresponding color.</returns>
        public Color GetColor(float value)
        {
            // Returns the first band whose MaxValue is strictly above value. With bounds 10 and 20
            // and levels 3, value 15 gives band 1, while value 20 fails both checks and falls
            // through to the last band.
            for (var i = 0; i < levels - 1; i++)
            {
                if (value < legendas[i].MaxValue)
                    return legendas[i].Color;
            }

            return legendas.Last().Color;
        }

        /// <summary>
        /// Gets corresponding paint for a specified data.
        /// </summary>
        /// <param name="value">The data.</param>
        /// <returns>The corresponding paint.</returns>
        public Paint GetPaint(float value)
        {
            // Picks the band exactly as GetColor does, then wraps its colour in a Paint carrying
            // the fill flag.
            for (var i = 0; i < levels - 1; i++)
            {
                if (value < legendas[i].MaxValue)
                    return new Paint(1, legendas[i].Color, this.fill);
            }

            return new Paint(1, legendas.Last().Color, this.fill);
        }

        #endregion
    }
}
