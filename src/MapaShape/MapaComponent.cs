/*
 * Keeps the map's telemetry layers and vehicles and draws them into a GL surface.
 * AtualizarItensDesenho turns device data into items through LayerPrimitiveKdTree's builders,
 * stores them in the master device's layer, records that layer's index in the dictionary for its
 * kind, hides the other devices' layers, then refits the view. Positions stay in degrees until
 * drawing, when each goes to UTM metres, then through the zoom matrix, then the pan. OnResize
 * should run before the first fit, since Centralize scales to the stored surface size. Nothing but
 * the clear is drawn until a reference position exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Mathematics.Model.Algebra.DoublePrecision;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.OpenGL;
using Solribex.OpenGL.OpenGLES;
using Solribex.Presentation.View.Components.MapaShape.Layers.KDTree;
using Solribex.Presentation.View.Components.Primitives.OpenGL.Components.StackLayers;
using Solribex.Presentation.View.Components.Relatorio;

namespace Solribex.Presentation.View.Components.MapaShape
{
    /// <summary>
    /// The base map: holds the telemetry layers and the vehicles, registered by device, and draws
    /// them through GL. Positions go from degrees to metres in the UTM zone of
    /// CurrentReferencePosition, then through TransformationMatrixZoom and the pan Centralize set.
    /// </summary>
    public class MapaComponent : GraphicsSurface
    {
        /// <summary>
        /// Zero until OnResize stores them; Centralize and the projections in OnRender read them.
        /// </summary>
        private float surfaceWidth;
        private float surfaceHeight;
        /// <summary>
        /// Offset in surface units added after the zoom transform; only Centralize sets it.
        /// </summary>
        private Point2D pan;
        /// <summary>
        /// Read only in OnRender, where it picks the projection matrix.
        /// </summary>
        private bool perspectiveMode;

        public LayerPrimitiveKdTree LayerPrimitiveKdTree { get; } = new LayerPrimitiveKdTree();

        public LayerVehicles LayerVehicles { get; } = new LayerVehicles();

        /// <summary>
        /// Each maps a device to an index in the matching LayerPrimitiveKdTree list; CriarLayer
        /// returns that index, appending a new layer when given -1.
        /// </summary>
        public Dictionary<IdentidadeDispositivoAplicando, int> TelemetriaContinuaLayerPolygonIndexDictionary { get; } = new Dictionary<IdentidadeDispositivoAplicando, int>();
        public Dictionary<IdentidadeDispositivoAplicando, int> TelemetriaContinuaResumidaLayerPolygonResumidoIndexDictionary { get; } = new Dictionary<IdentidadeDispositivoAplicando, int>();
        public Dictionary<IdentidadeDispositivoAplicando, int> TelemetriaPontualLayerPontosIndexDictionary { get; } = new Dictionary<IdentidadeDispositivoAplicando, int>();
        public Dictionary<IdentidadeDispositivoAplicando, int> TelemetriaPontualResumidaLayerPontosArrayIndexDictionary { get; } = new Dictionary<IdentidadeDispositivoAplicando, int>();
        public Dictionary<IdentidadeDispositivoAplicando, int> TelemetriaIntermitenteLayerPolylineIndexDictionary { get; } = new Dictionary<IdentidadeDispositivoAplicando, int>();
        public Dictionary<IdentidadeDispositivoAplicando, int> TelemetriaIntermitenteResumidaLayerPolylineArrayIndexDictionary { get; } = new Dictionary<IdentidadeDispositivoAplicando, int>();
        /// <summary>
        /// Indexes into LayerVehicles, which nulls a removed vehicle's slot instead of shifting the
        /// list, so stored indexes stay valid.
        /// </summary>
        public Dictionary<IdentidadeDispositivo, int> VehiclesIndexDictionary { get; } = new Dictionary<IdentidadeDispositivo, int>();

        /// <summary>While on, the selected vehicle follows the newest data.</summary>
        public bool NavigationMode { get; private set; }

        /// <summary>
        /// Fixes the UTM zone every conversion uses. It is assigned only by
        /// UpdateReferencePositionIfNull, so the first position given stays for good.
        /// </summary>
        public Position2D? CurrentReferencePosition { get; private set; }

        /// <summary>
        /// Centralize replaces it with a scaling about the fitted centre.
        /// </summary>
        public Matrix2D TransformationMatrixZoom { get; set; } = Matrix2D.Identity;

        public void SetNavigationMode(bool navigationMode) => NavigationMode = navigationMode;

        /// <summary>Chooses a tilted perspective, or the flat view from above.</summary>
        public void SetPerspectiveMode(bool perspective)
        {
            perspectiveMode = perspective;
            // The projection is read only in OnRender, so a frame is requested for the change to
            // show.
            InvalidateDraw();
        }

        public void InvalidateDraw() => RequestRender();

        public void UpdateReferencePositionIfNull(Position2D position)
        {
            if (CurrentReferencePosition == null)
                CurrentReferencePosition = position;
        }

        /// <summary>
        /// For the pure scaling Centralize builds, M11 is the scale factor itself: a fit at 8 gives
        /// 8.
        /// </summary>
        public double GetCurrentZoomValue() => TransformationMatrixZoom.M11;

        public void UpdateNavigationVehiclePoint()
        {
            // LastPosition is null until some items with points have been added; then there is
            // nothing to move to.
            if (LayerPrimitiveKdTree.LastPosition is Position2D last)
                LayerVehicles.MoveSelectedVehicle(last);
        }

        /// <summary>
        /// Fits the bounds of every visible item and vehicle into the surface, their centre drawn
        /// mid-surface. With nothing visible the view stays as it is.
        /// </summary>
        public void Centralize()
        {
            if (CurrentReferencePosition == null)
                return;

            // Every point is converted in this one zone, even points that lie in another zone.
            var zone = (UtmZone)CurrentReferencePosition;
            // Takes every vertex of visible layers, including items whose status is false, which
            // OnRender skips, plus the position of each visible vehicle.
            var points = LayerPrimitiveKdTree.Layers.Where(l => l.Visible).SelectMany(l => l.Items).SelectMany(i => i.Parts).SelectMany(p => p)
                                             .Concat(LayerVehicles.Vehicles.Where(v => v.Visible).Select(v => v.Drawable.Position))
                                             .Select(p => ToMetres(zone, p)).ToArray();
            if (points.Length == 0)
                return;

            double minX = points.Min(p => p.X), maxX = points.Max(p => p.X), minY = points.Min(p => p.Y), maxY = points.Max(p => p.Y);
            // A single point has no extent to fit, so it keeps the current scale.
            var scale = Math.Min(surfaceWidth / (maxX - minX), surfaceHeight / (maxY - minY));
            // Math.Min picks the finite ratio when one extent is zero: points spread 100 m
            // east-west at one northing on an 800 x 600 surface give min(8, infinity) = 8. Only
            // when both extents are zero is the scale infinite, and the current zoom is kept.
            var factor = new ScaleFactor2D(double.IsInfinity(scale) ? GetCurrentZoomValue() : scale);
            var centre = new Point2D((minX + maxX) / 2, (minY + maxY) / 2);
            // Scaling about the centre leaves the centre's metre coordinates where they are.
            TransformationMatrixZoom = Matrix2D.CreateScaling(ref factor, ref centre);
            // Puts that fixed centre at mid-surface: a centre at x = 500000 on an 800-wide surface
            // gives pan.X = 400 - 500000.
            pan = new Point2D(surfaceWidth / 2 - centre.X, surfaceHeight / 2 - centre.Y);
        }

        /// <summary>Sections of several devices: they become the master's section layer.</summary>
        public void AtualizarItensDesenho(GeoPolygon2D[][] geobeans, Sensors[][] valores, bool[][] status, Tuple<ValorSensor, int>[][] breakpoints,
                                          IdentidadeDispositivoAplicando masterId, Func<IdentidadeDispositivoAplicando, bool> isOtherDevice)
            => AtualizarItensDesenho(LayerPrimitiveKdTree.LayerPolygono, TelemetriaContinuaLayerPolygonIndexDictionary, LayerKdTreeShapes.ShapeKind.Polygon,
                                     LayerPrimitiveKdTree.Secoes(geobeans, valores, status), breakpoints, masterId, isOtherDevice);

        /// <summary>Polylines of several devices, a row each: they become the master's polyline layer.</summary>
        public void AtualizarItensDesenho(GeoPolyLine2D[][] geobeans, Sensors[] valores, bool[] status, Tuple<ValorSensor, int>[][] breakpoints,
                                          IdentidadeDispositivoAplicando masterId, Func<IdentidadeDispositivoAplicando, bool> isOtherDevice)
            => AtualizarItensDesenho(LayerPrimitiveKdTree.LayerPolyLine, TelemetriaIntermitenteLayerPolylineIndexDictionary, LayerKdTreeShapes.ShapeKind.Polyline,
                                     LayerPrimitiveKdTree.Polylines(geobeans, valores, status), breakpoints, masterId, isOtherDevice);

        /// <summary>One polygon for each device: they become the master's summarised polygon layer.</summary>
        public void AtualizarItensDesenho(GeoPolygon2D[] geobeans, Sensors[] valores, bool[] status, Tuple<ValorSensor, int>[][] breakpoints,
                                          IdentidadeDispositivoAplicando masterId, Func<IdentidadeDispositivoAplicando, bool> isOtherDevice)
            => AtualizarItensDesenho(LayerPrimitiveKdTree.LayerPolygonResumido, TelemetriaContinuaResumidaLayerPolygonResumidoIndexDictionary, LayerKdTreeShapes.ShapeKind.Polygon,
                                     LayerPrimitiveKdTree.Polygons(geobeans, valores, status), breakpoints, masterId, isOtherDevice);

        /// <summary>
        /// The items replace those of the master's layer, or fill a new one registered under it. The
        /// layer keeps its sensor where row 0 of the breakpoints has that column, else takes 0; the
        /// other devices' layers of this kind are hidden, their data now standing in the master's.
        /// </summary>
        private void AtualizarItensDesenho(List<LayerKdTreeShapes> layers, Dictionary<IdentidadeDispositivoAplicando, int> indexes, LayerKdTreeShapes.ShapeKind kind,
                                           IEnumerable<LayerKdTreeShapes.Item> items, Tuple<ValorSensor, int>[][] breakpoints,
                                           IdentidadeDispositivoAplicando masterId, Func<IdentidadeDispositivoAplicando, bool> isOtherDevice)
        {
            // Materialised once, so the Item objects stored in the layer are the ones inspected
            // below.
            var itens = items.ToArray();
            // -1 makes CriarLayer append a new layer instead of refilling one.
            var index = indexes.TryGetValue(masterId, out var found) ? found : -1;
            var layer = index < 0 ? null : layers[index];
            // A layer showing sensor 2, with row 0 of the breakpoints listing only columns 0 and
            // 1, falls back to 0; a new layer also gets 0.
            var sensorIndex = layer != null && breakpoints[0].Any(b => b.Item2 == layer.SensorIndex) ? layer.SensorIndex : 0;
            // Items are replaced, not appended. Visibility and legend carry over from the existing
            // layer; a new layer is visible with no legend, so its items take DefaultPaint.
            indexes[masterId] = LayerPrimitiveKdTree.CriarLayer(layers, kind, itens, true, layer?.Visible ?? true, sensorIndex, layer?.LegendaStrategy, index);

            // Only entries in this kind's dictionary are hidden; layers of the other kinds keep
            // their visibility.
            foreach (var other in indexes.Where(entry => isOtherDevice(entry.Key)))
                layers[other.Value].Visible = false;

            // Only the first vertex of the first item can set the reference, and only while none
            // is set.
            UpdateReferencePositionIfNull(itens[0].Parts[0][0]);
            Centralize();
            InvalidateDraw();
        }

        public override void OnResize(float width, float height)
        {
            // Only stored: the current fit is not redone, so a new size takes effect at the next
            // Centralize.
            surfaceWidth = width;
            surfaceHeight = height;
        }

        /// <summary>Clears, then draws every visible layer's items that are on, then the vehicles.</summary>
        public override void OnRender(float deltaTime)
        {
            // Cleared even without a reference position, so the surface shows blank white.
            GL.ClearColor(1, 1, 1, 1);
            GL.Clear(GL.COLOR_BUFFER_BIT | GL.DEPTH_BUFFER_BIT);
            if (CurrentReferencePosition == null)
                return;

            // Perspective puts the eye half a surface height below the bottom edge, one surface
            // height up, looking at mid-surface with a 60 degree field and far plane at ten
            // heights. The orthographic box maps 0..width and 0..height, so one surface unit is
            // one unit given to OnResize.
            GL.LoadMatrix(perspectiveMode
                              ? Matrix4x4.CreateLookAt(new Vector3(surfaceWidth / 2, -surfaceHeight / 2, surfaceHeight),
                                                       new Vector3(surfaceWidth / 2, surfaceHeight / 2, 0), Vector3.UnitZ)
                                * Matrix4x4.CreatePerspectiveFieldOfView((float)Math.PI / 3, surfaceWidth / surfaceHeight, 1, 10 * surfaceHeight)
                              : Matrix4x4.CreateOrthographicOffCenter(0, surfaceWidth, 0, surfaceHeight, -1, 1));

            var zone = (UtmZone)CurrentReferencePosition;
            foreach (var layer in LayerPrimitiveKdTree.Layers.Where(l => l.Visible))
                foreach (var item in layer.Items.Where(i => i.Status))
                {
                    var paint = layer.GetPaint(item);
                    // Parts go from degrees to metres again on every frame.
                    var parts = item.Parts.Select(part => part.Select(p => ToMetres(zone, p)).ToArray()).ToArray();
                    // All parts of a polygon join into one fan or loop. A polyline's consecutive
                    // points pair up for GL.LINES, so part [a, b, c] yields a-b, b-c, and separate
                    // parts are never joined. Points use the layer's radius.
                    if (layer.Kind == LayerKdTreeShapes.ShapeKind.Polygon)
                        Draw(paint.Fill ? GL.TRIANGLE_FAN : GL.LINE_LOOP, parts.SelectMany(p => p).ToArray(), paint, 0);
                    else if (layer.Kind == LayerKdTreeShapes.ShapeKind.Polyline)
                        Draw(GL.LINES, parts.SelectMany(p => p.Zip(p.Skip(1), (a, b) => new[] { a, b }).SelectMany(s => s)).ToArray(), paint, 0);
                    else
                        Draw(GL.POINTS, parts.SelectMany(p => p).ToArray(), paint, layer.PointRadius);
                }

            // Drawn after the layers so vehicles sit on top, through the same zone, zoom and pan
            // as the telemetry.
            LayerVehicles.Draw(p => ToMetres(zone, p), (mode, points, paint) => Draw(mode, points, paint, 0));
        }

        /// <summary>
        /// UTM conversion in the given zone, turned into a metre point for the zoom matrix.
        /// </summary>
        private static Point2D ToMetres(UtmZone zone, Position2D position) => zone.ConvertGeoToUtm(ref position).ToMetrePoint();

        private void Draw(int mode, Point2D[] metres, Paint paint, float pointRadius)
        {
            // Colour is GL state, so it is set before every draw.
            GL.Color4f(paint.Color.R, paint.Color.G, paint.Color.B, paint.Color.A);
            // GL point size is a diameter, hence twice the radius.
            if (mode == GL.POINTS)
                GL.PointSize(2 * pointRadius);
            else
                GL.LineWidth(paint.Width);

            // The pan is added in double before the cast, so UTM values near a million metres
            // shrink to surface-sized numbers before float precision drops sub-metre detail; each
            // vertex becomes an x, y pair.
            GL.VertexPointer(2, metres.Select(TransformationMatrixZoom.Transform)
                                      .SelectMany(p => new[] { (float)(p.X + pan.X), (float)(p.Y + pan.Y) }).ToArray());
            // One vertex for each metre point, two floats each.
            GL.DrawArrays(mode, 0, metres.Length);
        }
    }
}
