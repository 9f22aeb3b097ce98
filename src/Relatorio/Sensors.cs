using System.Collections.Generic;
using System.Linq;

namespace Solribex.Presentation.View.Components.Relatorio
{
    /// <summary>
    /// The sensor values of one drawn item, read by position: position i holds the value of the
    /// item's i-th sensor.
    /// </summary>
    public class Sensors
    {
        private readonly float[] values;

        public Sensors(IEnumerable<float> values)
        {
            this.values = values.ToArray();
        }

        public int Count => values.Length;

        public float this[int index] => values[index];
    }
}
