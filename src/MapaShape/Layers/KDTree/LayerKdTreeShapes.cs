using System.Collections.Generic;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Presentation.View.Components.Relatorio;

namespace Solribex.Presentation.View.Components.MapaShape.Layers.KDTree
{
    /// <summary>
    /// One layer of the map: its items, each drawn in the paint its legend gives for the item's
    /// value at SensorIndex.
    /// </summary>
    public class LayerKdTreeShapes
    {
        public enum ShapeKind
        {
            /// <summary>Each part is the outline of a polygon.</summary>
            Polygon,

            /// <summary>Each part is a run of connected positions.</summary>
            Polyline,

            /// <summary>Each position is a point.</summary>
            Point
        }

        /// <summary>One drawn item: its shape in parts, its sensor values and its on/off status.</summary>
        public class Item
        {
            public Item(Sensors sensors, bool status, params Position2D[][] parts)
            {
                Sensors = sensors;
                Status = status;
                Parts = parts;
            }

            public Position2D[][] Parts { get; }

            public Sensors Sensors { get; }

            /// <summary>An item whose status is false is not drawn.</summary>
            public bool Status { get; }
        }

        public LayerKdTreeShapes(ShapeKind kind)
        {
            Kind = kind;
        }

        public ShapeKind Kind { get; }

        public List<Item> Items { get; } = new List<Item>();

        public bool Visible { get; set; } = true;

        public int SensorIndex { get; set; }

        public LegendWithPaint LegendaStrategy { get; set; }

        public float PointRadius { get; set; } = 3;

        /// <summary>The paint of an item with no value at SensorIndex, or of a layer without a legend.</summary>
        public Paint DefaultPaint { get; set; } = new Paint(1, new Color(0.5f, 0.5f, 0.5f), true);

        public Paint GetPaint(Item item)
            => LegendaStrategy != null && SensorIndex < item.Sensors.Count
                   ? LegendaStrategy.GetPaint(item.Sensors[SensorIndex])
                   : DefaultPaint;
    }
}
