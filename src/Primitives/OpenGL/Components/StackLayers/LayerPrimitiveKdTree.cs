using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Presentation.View.Components.MapaShape.Layers.KDTree;
using Solribex.Presentation.View.Components.Relatorio;
using Item = Solribex.Presentation.View.Components.MapaShape.Layers.KDTree.LayerKdTreeShapes.Item;
using ShapeKind = Solribex.Presentation.View.Components.MapaShape.Layers.KDTree.LayerKdTreeShapes.ShapeKind;

namespace Solribex.Presentation.View.Components.Primitives.OpenGL.Components.StackLayers
{
    /// <summary>
    /// The map's telemetry layers, one list for each kind. A Criar* call with index -1 adds a new
    /// layer, with an existing index it fills that layer again; each returns the layer's index.
    /// AddTo* appends items to the layer at the index.
    /// </summary>
    public class LayerPrimitiveKdTree
    {
        public List<LayerKdTreeShapes> LayerPolygono { get; } = new List<LayerKdTreeShapes>();
        public List<LayerKdTreeShapes> LayerPolygonResumido { get; } = new List<LayerKdTreeShapes>();
        public List<LayerKdTreeShapes> LayerPontos { get; } = new List<LayerKdTreeShapes>();
        public List<LayerKdTreeShapes> LayerPontosArray { get; } = new List<LayerKdTreeShapes>();
        public List<LayerKdTreeShapes> LayerPolyLine { get; } = new List<LayerKdTreeShapes>();
        public List<LayerKdTreeShapes> LayerPolylineArray { get; } = new List<LayerKdTreeShapes>();

        /// <summary>Flags mark alarm records in one fixed paint, not through a legend.</summary>
        public LayerKdTreeShapes LayerBandeiras { get; } = new LayerKdTreeShapes(ShapeKind.Point)
        {
            DefaultPaint = new Paint(1, new Color(1, 0, 0), true),
            PointRadius = 6
        };

        /// <summary>The last position of the newest items the layers were given.</summary>
        public Position2D? LastPosition { get; private set; }

        /// <summary>Every layer, in drawing order: polygons, then lines, then points, then flags.</summary>
        public IEnumerable<LayerKdTreeShapes> Layers
            => LayerPolygono.Concat(LayerPolygonResumido).Concat(LayerPolyLine).Concat(LayerPolylineArray)
                            .Concat(LayerPontos).Concat(LayerPontosArray).Concat(new[] { LayerBandeiras });

        public int CriarLayerTelemetriaPolygonosSecaoKdTree(Collection<GeoPolygon2D[]> polygons, Collection<Sensors[]> sensors, Collection<bool[]> status,
                                                            bool visivel, int sensorIndex, LegendWithPaint legenda, int index)
            => CriarLayer(LayerPolygono, ShapeKind.Polygon, Secoes(polygons, sensors, status), true, visivel, sensorIndex, legenda, index);

        public void AddToLayerKdTreePolygonosTelemetriaSecao(int index, Collection<GeoPolygon2D[]> polygons, Collection<Sensors[]> sensors, Collection<bool[]> status)
            => AddToLayer(LayerPolygono[index], Secoes(polygons, sensors, status));

        public int CriarLayerPontosKdTree(Collection<Position2D> positions, Collection<Sensors> sensors, bool substituir, int index,
                                          bool visivel, int sensorIndex, LegendWithPaint legenda)
            => CriarLayer(LayerPontos, ShapeKind.Point, Pontos(positions, sensors), substituir, visivel, sensorIndex, legenda, index);

        public void AddToLayerApontamentoAlarmeResumidoKdTreePontos(int index, Collection<Position2D> positions, Collection<Sensors> sensors)
            => AddToLayer(LayerPontos[index], Pontos(positions, sensors));

        public int CriarLayerKdTreePontosArray(Collection<Position2D[]> positions, Collection<Sensors> sensors, bool substituir,
                                               bool visivel, int sensorIndex, LegendWithPaint legenda, int index)
            => CriarLayer(LayerPontosArray, ShapeKind.Point, PontosArray(positions, sensors), substituir, visivel, sensorIndex, legenda, index);

        public void AddToLayerTelemetriaKdTreePontosArray(int index, Collection<Position2D[]> positions, Collection<Sensors> sensors)
            => AddToLayer(LayerPontosArray[index], PontosArray(positions, sensors));

        public int CriarLayerKdTreePolylineArray(Collection<GeoPolyLine2D[]> polylines, Collection<Sensors> sensors, bool substituir,
                                                 bool visivel, int sensorIndex, LegendWithPaint legenda, int index)
            => CriarLayer(LayerPolylineArray, ShapeKind.Polyline, Polylines(polylines, sensors, new bool[0]), substituir, visivel, sensorIndex, legenda, index);

        public void AddToLayerTelemetriaKdTreePolylineArray(int index, Collection<GeoPolyLine2D[]> polylines, Collection<Sensors> sensors)
            => AddToLayer(LayerPolylineArray[index], Polylines(polylines, sensors, new bool[0]));

        public int CriarLayerKdTreePolygonResumido(Collection<GeoPolygon2D> polygons, Collection<Sensors> sensors, bool substituir,
                                                   bool visivel, int sensorIndex, LegendWithPaint legenda, int index)
            => CriarLayer(LayerPolygonResumido, ShapeKind.Polygon, Polygons(polygons, sensors, new bool[0]), substituir, visivel, sensorIndex, legenda, index);

        public void AddToLayerTelemetriaKdTreePolygonResumido(int index, Collection<GeoPolygon2D> polygons, Collection<Sensors> sensors)
            => AddToLayer(LayerPolygonResumido[index], Polygons(polygons, sensors, new bool[0]));

        /// <summary>Puts a flag at each position, in place of the flags shown before.</summary>
        public void CriarLayerBandeiras(IList<Position2D> positions, bool visivel)
        {
            LayerBandeiras.Visible = visivel;
            LayerBandeiras.Items.Clear();
            AddToLayer(LayerBandeiras, Pontos(positions, null));
        }

        public void AddToLayerBandeiras(Position2D position) => AddToLayer(LayerBandeiras, Pontos(new[] { position }, null));

        /// <summary>
        /// Fills the layer at index, or a new layer of that kind when index is -1, and returns its
        /// index. With substituir the items replace those the layer held.
        /// </summary>
        public int CriarLayer(List<LayerKdTreeShapes> layers, ShapeKind kind, IEnumerable<Item> items, bool substituir,
                              bool visivel, int sensorIndex, LegendWithPaint legenda, int index)
        {
            if (index < 0)
            {
                layers.Add(new LayerKdTreeShapes(kind));
                index = layers.Count - 1;
            }

            var layer = layers[index];
            layer.Visible = visivel;
            layer.SensorIndex = sensorIndex;
            layer.LegendaStrategy = legenda;
            if (substituir)
                layer.Items.Clear();
            AddToLayer(layer, items);
            return index;
        }

        /// <summary>Sections: entry [i][j] of each array describes section j of telemetry i.</summary>
        public static IEnumerable<Item> Secoes(IList<GeoPolygon2D[]> polygons, IList<Sensors[]> sensors, IList<bool[]> status)
            => polygons.SelectMany((row, i) => row.Select((polygon, j) => new Item(sensors[i][j], status[i][j], polygon.GeoPolyLine2D.Points)));

        /// <summary>One item for each row of polylines; an empty status means every item is on.</summary>
        public static IEnumerable<Item> Polylines(IList<GeoPolyLine2D[]> polylines, IList<Sensors> sensors, IList<bool> status)
            => polylines.Select((row, i) => new Item(sensors[i], status.Count == 0 || status[i], row.Select(p => p.Points).ToArray()));

        /// <summary>One item for each polygon; an empty status means every item is on.</summary>
        public static IEnumerable<Item> Polygons(IList<GeoPolygon2D> polygons, IList<Sensors> sensors, IList<bool> status)
            => polygons.Select((polygon, i) => new Item(sensors[i], status.Count == 0 || status[i], polygon.GeoPolyLine2D.Points));

        private static IEnumerable<Item> Pontos(IList<Position2D> positions, IList<Sensors> sensors)
            => positions.Select((position, i) => new Item(sensors?[i], true, new[] { position }));

        private static IEnumerable<Item> PontosArray(IList<Position2D[]> positions, IList<Sensors> sensors)
            => positions.Select((points, i) => new Item(sensors[i], true, points));

        private void AddToLayer(LayerKdTreeShapes layer, IEnumerable<Item> items)
        {
            var added = items.ToArray();
            layer.Items.AddRange(added);
            var last = added.SelectMany(item => item.Parts).LastOrDefault(part => part.Length > 0);
            if (last != null)
                LastPosition = last[last.Length - 1];
        }
    }
}
