/*
 * Builds and extends map layers for per-section continuous telemetry, summarized alarm points and
 * alarm flags. Each method reshapes message collections into parallel arrays (polygons, sensor
 * values and statuses, or positions and values) and hands them to LayerPrimitiveKdTree. The two
 * creating methods for telemetry and alarm points store the returned layer index in a dictionary
 * keyed by identity. The matching AddTo methods look that index up, so a creating call for the
 * same identity must come first or the additions are dropped. Every method seeds the shared
 * reference position from its first point when none is set, and every method asks for a redraw.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using System.Numerics;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Mathematics.Model.Geographic;
using Solribex.OpenGL;
using Solribex.OpenGL.Infraestrutura.CjClutter.Formats;
using Solribex.Presentation.View.Components.Primitives.OpenGL.Components.StackLayers;
using Solribex.Presentation.View.Components.Relatorio;

namespace Solribex.Presentation.View.Components.Maquina.MapaShape
{
    public partial class MapaComponentMaquina : Solribex.Presentation.View.Components.MapaShape.MapaComponent
    {
        /// <summary>
        /// Builds three collections indexed in parallel, with one entry per telemetry holding one
        /// item per section. For example, two telemetries with three sections each give polygons,
        /// valueSensors and status two arrays of three items, and position [i][j] refers to the
        /// same section in all three.
        /// </summary>
        public void CriarTelemetriaContinuaPorSecao(ColecaoTelemetriaContinua colecaoTelemetriaContinuaPorSecao)
        {
            // A null collection or a null Telemetrias list leaves the map untouched.
            if (colecaoTelemetriaContinuaPorSecao?.Telemetrias == null)
                return;

            Collection<GeoPolygon2D[]> polygons = new Collection<GeoPolygon2D[]>(
                colecaoTelemetriaContinuaPorSecao.Telemetrias.Select(t => t.Secoes.Select(y => y.Geometria).ToArray())
                                                             .ToArray());
            Collection<Sensors[]> valueSensors = new Collection<Sensors[]>(
                colecaoTelemetriaContinuaPorSecao.Telemetrias.Select(x =>
                                                                         x.Secoes.Select(y =>
                                                                                             new Sensors(
                                                                                                 y.ColecaoValorSensor
                                                                                                  .Select(z => z.Valor)))
                                                                          .ToArray())
                                                 .ToArray());
            Collection<bool[]> status = new Collection<bool[]>(
                colecaoTelemetriaContinuaPorSecao.Telemetrias
                                                 .Select(x => x.Secoes.Select(y => y.Status).ToArray()).ToArray());

            // An identity already on the map passes its stored layer index to the layer builder,
            // and a new identity passes -1.
            int idLayer = TelemetriaContinuaLayerPolygonIndexDictionary.ContainsKey(
                          colecaoTelemetriaContinuaPorSecao.Identidade)
                              ? TelemetriaContinuaLayerPolygonIndexDictionary[
                                  colecaoTelemetriaContinuaPorSecao.Identidade]
                              : -1;

            // These two guards skip seeding for an empty telemetry list or a first telemetry
            // without sections. The section polyline itself is still expected to hold at least one
            // point.
            if (polygons.Any())
            {
                if (polygons[0].Length > 0)
                {
                    UpdateReferencePositionIfNull(polygons[0][0].GeoPolyLine2D.Points[0]);
                }
            }

            // Finds the position of the section in the first telemetry whose first sensor value
            // matches IdentidadeSensor. With first sensors A, B and C and IdentidadeSensor B,
            // sensorIndex becomes 1. A section without values is compared through a default
            // ValorSensor, and the index stays 0 when nothing matches.
            int sensorIndex = 0;
            if (colecaoTelemetriaContinuaPorSecao.Telemetrias.Any())
            {
                var firstValues = colecaoTelemetriaContinuaPorSecao.Telemetrias[0].Secoes
                                                         .Select((a, i) => new Tuple<ValorSensor, int>(
                                                                     a.ColecaoValorSensor.Count > 0
                                                                         ? a.ColecaoValorSensor.First()
                                                                         : new ValorSensor(), i));
                foreach (var firstValue in firstValues)
                {
                    if (firstValue.Item1.IdentidadeSensor != colecaoTelemetriaContinuaPorSecao.IdentidadeSensor)
                        continue;

                    sensorIndex = firstValue.Item2;

                    break;
                }
            }

            // Overwriting the dictionary entry with the returned index is what lets later
            // AddToTelemetriaContinuaPorSecao calls find this layer.
            TelemetriaContinuaLayerPolygonIndexDictionary[colecaoTelemetriaContinuaPorSecao.Identidade] = LayerPrimitiveKdTree.CriarLayerTelemetriaPolygonosSecaoKdTree(polygons,
                                                                          valueSensors,
                                                                          status,
                                                                          colecaoTelemetriaContinuaPorSecao.Visivel,
                                                                          sensorIndex,
                                                                          colecaoTelemetriaContinuaPorSecao.Legenda,
                                                                          idLayer);

            if (NavigationMode)
            {
                UpdateNavigationVehiclePoint();
            }

            // Only the creating methods recentre the view, whereas the additive methods just
            // redraw.
            Centralize();
            InvalidateDraw();
        }

        /// <summary>
        /// Appends sections to the layer already created for one applying device. The call does
        /// nothing when no polygon layer exists at all, when the batch is empty or mixed, or when
        /// the device has no recorded layer.
        /// </summary>
        public void AddToTelemetriaContinuaPorSecao(
            IEnumerable<TelemetriaContinuaGeometria> telemetriasContinuas)
        {
            if (telemetriasContinuas == null || LayerPrimitiveKdTree.LayerPolygono.Count == 0)
                return;

            // Materializes the input once, reusing it when it is already an array, so the sequence
            // is not enumerated repeatedly below.
            var telemetriaContinuaGeometrias
                = telemetriasContinuas as TelemetriaContinuaGeometria[] ?? telemetriasContinuas.ToArray();
            var identidades = telemetriaContinuaGeometrias.Select(t => t.Identidade.IdentidadeDispositivoAplicando)
                                                          .ToArray();

            // This flag is true when at least one geometry belongs to a
            // different applying device than the first one. A mixed batch is rejected as a whole
            // rather than split across layers.
            bool hasOtherIdentity = identidades.Any(id => id != identidades[0]);


            // The length check comes after hasOtherIdentity, but that is harmless: Any on an empty
            // array never runs the lambda, so identidades[0] is never read out of range. The key
            // compared is IdentidadeDispositivoAplicando, which must equal the Identidade used
            // when the layer was created.
            if (identidades.Length == 0 || hasOtherIdentity || !TelemetriaContinuaLayerPolygonIndexDictionary.ContainsKey(identidades[0]))
                return;

            Collection<GeoPolygon2D[]> polygons = new Collection<GeoPolygon2D[]>(
                telemetriaContinuaGeometrias.Select(x => x.Secoes.Select(y => y.Geometria).ToArray()).ToArray());
            Collection<Sensors[]> valueSensors = new Collection<Sensors[]>(
                telemetriaContinuaGeometrias.Select(x => x.Secoes
                                                          .Select(y => new Sensors(y.ColecaoValorSensor.Select(z =>
                                                                                       z.Valor)))
                                                          .ToArray()).ToArray());
            Collection<bool[]> status = new Collection<bool[]>(telemetriaContinuaGeometrias
                                                              .Select(x => x.Secoes.Select(y => y.Status).ToArray())
                                                              .ToArray());

            // Reaching this point means the batch is non-empty and belongs to one device. The
            // first point of the first section seeds the reference position if none is set; a
            // first telemetry without sections skips this, as in CriarTelemetriaContinuaPorSecao.
            if (polygons[0].Length > 0)
            {
                UpdateReferencePositionIfNull(polygons[0][0].GeoPolyLine2D.Points[0]);
            }

            // Only geometry, values and statuses are sent, and the layer index comes from the
            // dictionary filled by CriarTelemetriaContinuaPorSecao.
            LayerPrimitiveKdTree.AddToLayerKdTreePolygonosTelemetriaSecao(
                TelemetriaContinuaLayerPolygonIndexDictionary[identidades[0]],
                polygons, valueSensors, status);

            if (NavigationMode)
            {
                UpdateNavigationVehiclePoint();
            }

            // Unlike creation, the view is not recentred here.
            InvalidateDraw();
        }

        /// <summary>
        /// Creates or rebuilds a point layer where each alarm becomes one position with a
        /// one-element Sensors holding its Valor cast to float. For example, Valor 12.5 becomes
        /// Sensors { 12.5f }.
        /// </summary>
        public void CriarApontamentoAlarmeResumido(ColecaoApontamentoAlarmeResumido colecaoApontamentoAlarmeResumido)
        {
            // A null collection or a null Alarmes list leaves the map untouched.
            if (colecaoApontamentoAlarmeResumido?.Alarmes == null) return;

            Collection<Position2D> positions = new Collection<Position2D>(colecaoApontamentoAlarmeResumido.Alarmes
                                                            .Select(t => t.Geometria).ToArray());
            Collection<Sensors> valores = new Collection<Sensors>(colecaoApontamentoAlarmeResumido.Alarmes
                .Select(x => new Sensors(new[] { (float)x.Valor })).ToArray());

            // Point layers use their own dictionary, separate from the telemetry polygon
            // dictionary, although both follow the same reuse-or--1 rule.
            int idLayer =
                TelemetriaPontualLayerPontosIndexDictionary.ContainsKey(colecaoApontamentoAlarmeResumido.Identidade)
                    ? TelemetriaPontualLayerPontosIndexDictionary[colecaoApontamentoAlarmeResumido.Identidade]
                    : -1;

            // Only a non-empty alarm list can seed the reference position.
            if (positions.Any())
                UpdateReferencePositionIfNull(positions[0]);

            // Storing the returned index is what lets AddToApontamentoAlarmeResumido target this
            // layer later.
            TelemetriaPontualLayerPontosIndexDictionary[colecaoApontamentoAlarmeResumido.Identidade] = LayerPrimitiveKdTree.CriarLayerPontosKdTree(positions, valores, true,
                idLayer, colecaoApontamentoAlarmeResumido.Visivel,
                0, colecaoApontamentoAlarmeResumido.Legenda);


            if (NavigationMode)
            {
                UpdateNavigationVehiclePoint();
            }

            Centralize();
            InvalidateDraw();
        }

        /// <summary>
        /// Flags are not tracked in any identity dictionary and do not refresh the navigation
        /// vehicle point, which differs from the point layer built from the same alarms.
        /// </summary>
        public void CriarBandeiras(ColecaoApontamentoAlarmeResumido colecaoApontamentoAlarmeResumido)
        {
            if (colecaoApontamentoAlarmeResumido?.Alarmes == null) return;

            // Each alarm record becomes a flag at its position, in place of the flags shown before.
            Collection<Position2D> positions = new Collection<Position2D>(colecaoApontamentoAlarmeResumido.Alarmes
                                                            .Select(t => t.Geometria).ToArray());

            if (positions.Any())
                UpdateReferencePositionIfNull(positions[0]);

            // Only positions and visibility are passed, so alarm values play no part in flags.
            LayerPrimitiveKdTree.CriarLayerBandeiras(positions, colecaoApontamentoAlarmeResumido.Visivel);

            Centralize();
            InvalidateDraw();
        }

        public void AddToApontamentoAlarmeResumido(
            IEnumerable<ApontamentoAlarmeResumido> apontamentoAlarmesResumido)
        {
            // Nothing is added unless at least one point layer already exists.
            if (apontamentoAlarmesResumido == null || LayerPrimitiveKdTree.LayerPontos.Count == 0)
                return;

            // Materializes the input once, as in AddToTelemetriaContinuaPorSecao.
            var apontamentoAlarmeResumidos
                = apontamentoAlarmesResumido as ApontamentoAlarmeResumido[] ?? apontamentoAlarmesResumido.ToArray();
            var identidades = apontamentoAlarmeResumidos.Select(t => t.Identidade.IdentidadeDispositivoAplicando)
                                                        .ToArray();

            // Any mixed batch is rejected whole by the following check, as it is for telemetry.
            bool hasOtherIdentity = identidades.Any(id => id != identidades[0]);


            // On an empty batch, Any returns false without running the lambda, and this length
            // check then rejects the batch.
            if (identidades.Length == 0 || hasOtherIdentity || !TelemetriaPontualLayerPontosIndexDictionary.ContainsKey(identidades[0]))
                return;

            Collection<Position2D> positions =
                new Collection<Position2D>(
                    apontamentoAlarmeResumidos.Select(t => t.Geometria).ToArray());
            // Values are wrapped exactly as in CriarApontamentoAlarmeResumido, so appended points
            // match the layer's existing one-value format.
            Collection<Sensors> valores = new Collection<Sensors>(apontamentoAlarmeResumidos
                                                                 .Select(x => new Sensors(new[] { (float)x.Valor }))
                                                                 .ToArray());

            // The length check above guarantees at least one position here, so no extra guard is
            // needed.
            UpdateReferencePositionIfNull(positions[0]);

            // The index looked up here must come from an earlier CriarApontamentoAlarmeResumido
            // call for this applying device.
            LayerPrimitiveKdTree.AddToLayerApontamentoAlarmeResumidoKdTreePontos(TelemetriaPontualLayerPontosIndexDictionary[identidades[0]],
                positions, valores);

            if (NavigationMode)
            {
                UpdateNavigationVehiclePoint();
            }

            InvalidateDraw();
        }

        /// <summary>
        /// Adds one flag. It does not check whether a flag layer was created beforehand, and it
        /// neither refreshes the navigation point nor recentres the view.
        /// </summary>
        public void AddToBandeiras(ApontamentoAlarmeResumido apontamentoAlarmeResumido)
        {
            if (apontamentoAlarmeResumido == null) return;

            // A single record can still set the reference position when it is the first data to
            // reach the map.
            UpdateReferencePositionIfNull(apontamentoAlarmeResumido.Geometria);

            LayerPrimitiveKdTree.AddToLayerBandeiras(apontamentoAlarmeResumido.Geometria);

            InvalidateDraw();
        }
    }
}
