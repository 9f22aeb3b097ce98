/*
 * Builds and extends map layers for summarized machine telemetry: point geometries for the pontual
 * kind and polylines for the intermitente kind. Each Criar method turns a collection into
 * per-record geometry arrays plus matching sensor value sets. It then has LayerPrimitiveKdTree
 * create or rebuild a layer and stores the returned layer index in a dictionary keyed by the
 * collection's identity. The Add methods look up that index and append new records to the same
 * layer, so a collection must be created before records can be appended to it. After each change
 * the navigation vehicle point is refreshed when NavigationMode is on, and the map is redrawn.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Presentation.View.Components.MapaShape;
using Solribex.Presentation.View.Components.Relatorio;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontualResumida;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontualResumida.Dados;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitenteResumida;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitenteResumida.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;


namespace Solribex.Presentation.View.Components.Maquina.MapaShape
{
    public partial class MapaComponentMaquina : MapaComponent
    {
        /// <summary>
        /// Creates the point layer for a collection, or rebuilds it in place when its identity
        /// already has a layer.
        /// </summary>
        public void CriarTelemetriaPontualResumida(ColecaoTelemetriaPontualResumida colecaoTelemetriasPontualResumida, bool isVisible)
        {
            if (colecaoTelemetriasPontualResumida?.Telemetrias == null)
                return;

            // One Position2D array per telemetry record, in the same order as colecaoSensors, so
            // layer item i pairs record i's points with its sensor values.
            var colecaoPontos = new Collection<Position2D[]>(colecaoTelemetriasPontualResumida.Telemetrias
                .Select(t => t.Geometria.ToArray()).ToArray());

            var colecaoSensors = new Collection<Sensors>(colecaoTelemetriasPontualResumida.Telemetrias.Select(x =>
                new Sensors(x.ColecaoValorSensor.Select(y => y.Valor)))
                .ToArray());

            // An existing index is passed to the layer factory so the same slot is reused; -1
            // means no layer exists for this identity yet.
            var indexTelemetria = TelemetriaPontualResumidaLayerPontosArrayIndexDictionary
                .ContainsKey(colecaoTelemetriasPontualResumida.Identidade) ? TelemetriaPontualResumidaLayerPontosArrayIndexDictionary[colecaoTelemetriasPontualResumida.Identidade] : -1;

            if (colecaoPontos.Any())
            {
                // Indexes into the first record's geometry, so this relies on that record having
                // at least one point.
                UpdateReferencePositionIfNull(colecaoPontos[0][0]);
            }

            // Chooses the sensor column the layer uses: the position, in the first record, of the
            // value whose IdentidadeSensor matches the collection's. Example: first record holds
            // values for sensors A, B, C and the collection sensor is C, giving 2; with no match
            // it stays 0. The same index is applied to every record, so it only fits if all
            // records list sensors in the same order.
            var sensorIndex = 0;
            if (colecaoTelemetriasPontualResumida.Telemetrias.Any())
            {
                var sensors = colecaoTelemetriasPontualResumida.Telemetrias[0].ColecaoValorSensor
               .Select((a, i) => new Tuple<ValorSensor, int>(a, i));
                foreach (var sensor in sensors)
                {
                    if (sensor.Item1.IdentidadeSensor == colecaoTelemetriasPontualResumida.IdentidadeSensor)
                    {
                        sensorIndex = sensor.Item2;
                        break;
                    }
                }
            }
            // The returned index overwrites any previous entry, so later appends find the live
            // layer.
            TelemetriaPontualResumidaLayerPontosArrayIndexDictionary[colecaoTelemetriasPontualResumida.Identidade] = LayerPrimitiveKdTree.CriarLayerKdTreePontosArray(colecaoPontos, colecaoSensors, true, isVisible, sensorIndex, colecaoTelemetriasPontualResumida.Legenda, indexTelemetria);

            // Update navigation if enabled
            if (NavigationMode)
            {
                UpdateNavigationVehiclePoint();
            }

            // Recenters the view on the data before requesting a repaint.
            Centralize();
            InvalidateDraw();
        }

        /// <summary>
        /// Appends records to an existing point layer; the whole batch is dropped unless every
        /// record belongs to one device that already has a layer.
        /// </summary>
        public void AddToTelemetriaPontualResumida(IEnumerable<TelemetriaPontualResumida> telemetriasPontualResumida)
        {
            if (telemetriasPontualResumida == null || LayerPrimitiveKdTree.LayerPontosArray.Count == 0)
                return;

            // Materializes the sequence once so the Select calls below do not enumerate it again.
            var telemetrias = telemetriasPontualResumida as TelemetriaPontualResumida[] ?? telemetriasPontualResumida.ToArray();
            var identidades = telemetrias.Select(t => t.Identidade.IdentidadeDispositivoAplicando).ToArray();

            // Devices are compared by their ToString text, not by equality. Example: a batch whose
            // two records print different ids returns without adding anything. The first id is
            // also the dictionary key, so it must match the Identidade used when the layer was
            // created.
            if (identidades.Length == 0 || identidades.Any(id => id.ToString() != identidades[0].ToString()) || !TelemetriaPontualResumidaLayerPontosArrayIndexDictionary.ContainsKey(identidades[0]))
                return;

            var colecaoPontos = new Collection<Position2D[]>(telemetrias.Select(t => t.Geometria.ToArray()).ToArray());
            var colecaoSensors = new Collection<Sensors>(telemetrias.Select(x => new Sensors(x.ColecaoValorSensor.Select(y => y.Valor))).ToArray());
            // The length check guarantees a first record, but its geometry must still hold at
            // least one point.
            UpdateReferencePositionIfNull(colecaoPontos[0][0]);

            LayerPrimitiveKdTree.AddToLayerTelemetriaKdTreePontosArray(
                                TelemetriaPontualResumidaLayerPontosArrayIndexDictionary[identidades[0]], colecaoPontos, colecaoSensors);
            // Update navigation if enabled
            if (NavigationMode)
            {
                UpdateNavigationVehiclePoint();
            }

            // Unlike creation, the view is only redrawn here, not recentered.
            InvalidateDraw();

        }


        /// <summary>
        /// Same flow as the point version, except each record's Geometria elements become
        /// polylines, giving one GeoPolyLine2D array per record.
        /// </summary>
        public void CriarTelemetriaIntermitenteResumida(ColecaoTelemetriaIntermitenteResumida colecaoTelemetriasIntermitenteResumida, bool isVisible)
        {
            if (colecaoTelemetriasIntermitenteResumida?.Telemetrias == null)
                return;

            var colecaoPolyLine = new Collection<GeoPolyLine2D[]>
                ( colecaoTelemetriasIntermitenteResumida.Telemetrias
                   .Select(t => t.Geometria.Select(p => p.ToPolyline()).ToArray()).ToArray() );

            var colecaoSensors = new Collection<Sensors>(colecaoTelemetriasIntermitenteResumida.Telemetrias.Select(x =>
             new Sensors(x.ColecaoValorSensor.Select(y => y.Valor))).ToArray());

            var indexTelemetria = TelemetriaIntermitenteResumidaLayerPolylineArrayIndexDictionary
                .ContainsKey(colecaoTelemetriasIntermitenteResumida.Identidade) ? TelemetriaIntermitenteResumidaLayerPolylineArrayIndexDictionary[colecaoTelemetriasIntermitenteResumida.Identidade] : -1;

            if (colecaoPolyLine.Any())
            {
                UpdateReferencePositionIfNull(colecaoPolyLine[0][0].Points[0]);  //posição referência para inicializar o camenho
            }

            // Same first-record sensor lookup as the point version, defaulting to column 0 when no
            // value matches.
            var sensorIndex = 0;
            if (colecaoTelemetriasIntermitenteResumida.Telemetrias.Any())
            {
                var sensors = colecaoTelemetriasIntermitenteResumida.Telemetrias[0].ColecaoValorSensor
               .Select((a, i) => new Tuple<ValorSensor, int>(a, i));
                foreach (var sensor in sensors)
                {
                    if (sensor.Item1.IdentidadeSensor == colecaoTelemetriasIntermitenteResumida.IdentidadeSensor)
                    {
                        sensorIndex = sensor.Item2;
                        break;
                    }
                }
            }
            // The returned index overwrites any previous entry for this identity.
            TelemetriaIntermitenteResumidaLayerPolylineArrayIndexDictionary[colecaoTelemetriasIntermitenteResumida.Identidade] = LayerPrimitiveKdTree.CriarLayerKdTreePolylineArray(colecaoPolyLine, colecaoSensors, true, isVisible, sensorIndex, colecaoTelemetriasIntermitenteResumida.Legenda, indexTelemetria);

            // Update navigation if enabled
            if (NavigationMode)
            {
                UpdateNavigationVehiclePoint();
            }

            Centralize();
            InvalidateDraw();
        }

        /// <summary>
        /// Appends polylines to an existing layer under the same single-device and registered-layer
        /// guards as the point version.
        /// </summary>
        public void AddTelemetriaIntermitenteResumida(IEnumerable<TelemetriaIntermitenteResumida> telemetriaIntermitenteResumida)
        {
            if (telemetriaIntermitenteResumida == null || LayerPrimitiveKdTree.LayerPolylineArray.Count == 0)
                return;

            var telemetrias = telemetriaIntermitenteResumida as TelemetriaIntermitenteResumida[] ?? telemetriaIntermitenteResumida.ToArray();
            var identidades = telemetrias.Select(t => t.Identidade.IdentidadeDispositivoAplicando).ToArray();

            if (identidades.Length == 0 || identidades.Any(id => id.ToString() != identidades[0].ToString()) || !TelemetriaIntermitenteResumidaLayerPolylineArrayIndexDictionary.ContainsKey(identidades[0]))
                return;

            var colecaoPolyLine = new Collection<GeoPolyLine2D[]>(telemetrias.Select(t => t.Geometria.Select(p => p.ToPolyline()).ToArray()).ToArray());
            var colecaoSensors = new Collection<Sensors>(telemetrias.Select(x => new Sensors(x.ColecaoValorSensor.Select(y => y.Valor))).ToArray());
            
            // Takes the first vertex of the first polyline of the first record through the
            // polyline indexer, so that record needs a non-empty polyline.
            UpdateReferencePositionIfNull(colecaoPolyLine[0][0][0]);

            LayerPrimitiveKdTree.AddToLayerTelemetriaKdTreePolylineArray(
                                TelemetriaIntermitenteResumidaLayerPolylineArrayIndexDictionary[identidades[0]], colecaoPolyLine, colecaoSensors);
            // Update navigation if enabled
            if (NavigationMode)
            {
                UpdateNavigationVehiclePoint();
            }

            // Only redraws; the view is left where it is.
            InvalidateDraw();
        }
    }
}
