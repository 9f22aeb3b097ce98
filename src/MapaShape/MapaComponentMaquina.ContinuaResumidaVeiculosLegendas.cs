/*
 * Turns summarized continuous telemetry into summarized polygon layers and adds later batches to
 * them. It also manages vehicles, their implements and section states, the legend of each
 * telemetry layer, and which sensor value a point layer shows. Dictionaries keyed by
 * applying-device identity hold each data set's layer index, and a dictionary keyed by device
 * identity holds each vehicle's slot in the vehicle layer. Most methods look up that index, change
 * the layer, then call InvalidateDraw. AddTelemetriaContinuaResumida ignores a batch unless
 * CriarTelemetriaContinuaResumida has already created a layer for that device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitente;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitenteResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontual;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontualResumida;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinuaResumida.Dados;
using Solribex.Presentation.View.Components.MapaShape;
using Solribex.Validation;

namespace Solribex.Presentation.View.Components.Maquina.MapaShape
{
    public partial class MapaComponentMaquina : MapaComponent
    {
        /// <summary>
        /// Builds or rebuilds the summarized polygon layer for one collection. The stored index, or
        /// -1 when the identity has no layer yet, goes to CriarLayerKdTreePolygonResumido, and the
        /// index it returns is stored back under the identity. The view is then recentred and
        /// redrawn.
        /// </summary>
        public void CriarTelemetriaContinuaResumida(ColecaoTelemetriaContinuaResumida colecaoTelemetriasContinuaResumida)
        {
            // A null collection or a null list leaves the map unchanged; an empty list still
            // creates or rebuilds the layer, with no polygons.
            if (colecaoTelemetriasContinuaResumida?.Telemetrias == null)
                return;

            // Polygons and sensor sets are built from the same list in the same order, so polygon
            // i is paired with sensor set i.
            var polygons = new Collection<Mathematics.Model.Geographic.GeoPolygon2D>(colecaoTelemetriasContinuaResumida.Telemetrias.Select(t => t.Geometria).ToArray());
            // Each Sensors keeps only the values of MediaSensoresSecao, in their order;
            // sensorIndex below selects one position in that sequence.
            var sensors = new Collection<Relatorio.Sensors>(colecaoTelemetriasContinuaResumida.Telemetrias.Select(x => new Relatorio.Sensors(x.MediaSensoresSecao.Select(y => y.Valor))).ToArray());
            var index = TelemetriaContinuaResumidaLayerPolygonResumidoIndexDictionary.ContainsKey(colecaoTelemetriasContinuaResumida.Identidade) ? TelemetriaContinuaResumidaLayerPolygonResumidoIndexDictionary[colecaoTelemetriasContinuaResumida.Identidade] : -1;

            // The first vertex of the first polygon is offered as reference position, only when
            // the batch has a polygon.
            if (polygons.Any())
                UpdateReferencePositionIfNull(polygons[0].GeoPolyLine2D.Points[0]);

            // The position defaults to 0, so the first sensor value is shown when the list is
            // empty or the sensor is not found. Example: the first telemetry lists sensors A, B, C
            // and IdentidadeSensor is C, giving sensorIndex 2. Only the first telemetry is
            // searched, and that position is used for every polygon.
            var sensorIndex = 0;
            if (colecaoTelemetriasContinuaResumida.Telemetrias.Any())
            {
                var sensorData = colecaoTelemetriasContinuaResumida.Telemetrias[0].MediaSensoresSecao.Select((a, i) => new Tuple<ValorSensor, int>(a, i));
                foreach (var (valorSensor, position) in sensorData)
                {
                    if (valorSensor.IdentidadeSensor != colecaoTelemetriasContinuaResumida.IdentidadeSensor)
                        continue;

                    sensorIndex = position;
                    break;
                }
            }

            TelemetriaContinuaResumidaLayerPolygonResumidoIndexDictionary[colecaoTelemetriasContinuaResumida.Identidade] = LayerPrimitiveKdTree.CriarLayerKdTreePolygonResumido(polygons, sensors, true, colecaoTelemetriasContinuaResumida.Visivel, sensorIndex, colecaoTelemetriasContinuaResumida.Legenda, index);

            // In navigation mode the vehicle point is recomputed after the layer changes.
            if (NavigationMode)
                UpdateNavigationVehiclePoint();

            Centralize();
            InvalidateDraw();
        }

        /// <summary>
        /// Appends a batch of polygons to the existing layer of one applying device, without
        /// recentring the view.
        /// </summary>
        public void AddTelemetriaContinuaResumida(IEnumerable<TelemetriaContinuaResumidaGeometria> telemetriaContinuaResumida)
        {
            // With no summarized polygon layer at all there is nothing to append to.
            if (telemetriaContinuaResumida == null || LayerPrimitiveKdTree.LayerPolygonResumido.Count == 0)
                return;

            // Reuses the input when it is already an array so the sequence is enumerated only
            // once.
            var telemetrias = telemetriaContinuaResumida as TelemetriaContinuaResumidaGeometria[] ?? telemetriaContinuaResumida.ToArray();
            var identidades = telemetrias.Select(t => t.Identidade.IdentidadeDispositivoAplicando).ToArray();
            // Every item must belong to the same applying device, compared by its string form, and
            // that device must already have a layer. Otherwise, or for an empty batch, the whole batch is ignored.
            if (identidades.Length == 0 || identidades.Any(id => id.ToString() != identidades[0].ToString()) 
                || !TelemetriaContinuaResumidaLayerPolygonResumidoIndexDictionary.ContainsKey(identidades[0]))
                return;

            // The geometry is read into a local so its polyline can be passed by ref to the
            // polygon constructor.
            var polygons = new Collection<Mathematics.Model.Geographic.GeoPolygon2D>(telemetrias.Select(t =>
            {
                var geometria = t.Geometria;
                return new Mathematics.Model.Geographic.GeoPolygon2D(ref geometria.GeoPolyLine2D);
            }).ToArray());
            var sensors = new Collection<Relatorio.Sensors>(telemetrias.Select(t => new Relatorio.Sensors(t.MediaSensoresSecao.Select(y => y.Valor))).ToArray());

            // The identity was checked above, so this lookup cannot miss.
            var index = TelemetriaContinuaResumidaLayerPolygonResumidoIndexDictionary[identidades[0]];

            // polygons has at least one item here, because an empty batch returned earlier.
            UpdateReferencePositionIfNull(polygons[0].GeoPolyLine2D.Points[0]);

            LayerPrimitiveKdTree.AddToLayerTelemetriaKdTreePolygonResumido(index, polygons, sensors);

            if (NavigationMode)
                UpdateNavigationVehiclePoint();

            InvalidateDraw();
        }
        
        /// <summary>
        /// Changes one section's state on the selected vehicle. It does nothing without a selection
        /// and skips the update and redraw when the section already has that state.
        /// </summary>
        public void SetStatusFromSectionFromSelectedVehicle(int implementIndex, int sectionIndex, bool status)
        {
            if (LayerVehicles.SelectedVehicle == null) 
                return;

            if (LayerVehicles.SelectedVehicle.Drawable.Implements[implementIndex].GetCurrentStatusFromSection(sectionIndex) == status) 
                return;

            LayerVehicles.SetStatusFromSectionFromSelectedVehicle(implementIndex, sectionIndex, status);

            InvalidateDraw();
        }

        /// <summary>
        /// Adds a vehicle at its reported position and heading and stores its returned slot under
        /// its identity. Adding an identity again replaces the stored slot with the new one.
        /// </summary>
        public void AddVehicle(Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando.DispositivoTrabalhando vehicle)
        {
            if (vehicle == null)
                return;

            VehiclesIndexDictionary[vehicle.Identidade] = LayerVehicles.AddVehicle(vehicle.Status.StatusSensorPosicao.Posicao, vehicle.Status.StatusSensorPosicao.Heading);

            // Once a reference position exists, the zoom matrix is rebuilt at the current zoom
            // value, scaled about the vehicle's UTM point, which is computed by treating the
            // reference position as a UtmZone.
            if (CurrentReferencePosition != null)
            {
                var currentScale = new Mathematics.Model.Algebra.DoublePrecision.ScaleFactor2D(GetCurrentZoomValue());
                var posicao = vehicle.Status.StatusSensorPosicao.Posicao;
                var utmPointVehicle = ((Mathematics.Model.Geographic.UtmZone)CurrentReferencePosition).ConvertGeoToUtm(ref posicao).ToMetrePoint();
                TransformationMatrixZoom = Mathematics.Model.Algebra.DoublePrecision.Matrix2D.CreateScaling(ref currentScale, ref utmPointVehicle);
            }

            InvalidateDraw();
        }

        /// <summary>
        /// Attaches a working implement to the vehicle whose device identity it carries. It is
        /// ignored when that vehicle has not been added.
        /// </summary>
        public void CreateVehicleImplement(Controlador implement, float heightSecoes = 1.0f)
        {
            if (implement == null)
                return;
            
            if (!VehiclesIndexDictionary.ContainsKey(implement.Identidade.IdentidadeDispositivo))
                return;

            // The offset, width and status arrays come from the same Secoes list in order, so
            // index i describes one section; widths are narrowed to float.
            LayerVehicles.CreateVehicleImplement(
                VehiclesIndexDictionary[implement.Identidade.IdentidadeDispositivo],
                implement.ConfiguracaoControlador.SessaoDeTrabalho.Deslocamento,
                implement.ConfiguracaoControlador.SessaoDeTrabalho.Secoes.Select(s => s.Deslocamento).ToArray(),
                implement.ConfiguracaoControlador.SessaoDeTrabalho.Secoes.Select(s => (float)s.Largura.Value).ToArray(),
                implement.ConfiguracaoControlador.SessaoDeTrabalho.Secoes.Select(s => s.Status).ToArray(),
                heightSecoes);

            if (NavigationMode)
                UpdateNavigationVehiclePoint();

            InvalidateDraw();
        }

        /// <summary>
        /// Only implements are removed; VehiclesIndexDictionary is untouched, so vehicles can still
        /// be addressed.
        /// </summary>
        public void ClearAllImplements()
        {
            LayerVehicles.RemoveAllImplements();

            InvalidateDraw();
        }

        /// <summary>
        /// Shows or hides one vehicle, then leaves navigation and perspective modes and recentres.
        /// The vehicle stays in the dictionary.
        /// </summary>
        public void ShowHideSpecificVehicle(IdentidadeDispositivo identidadeDispositivo, bool show)
        {
            if (identidadeDispositivo == null || !VehiclesIndexDictionary.ContainsKey(identidadeDispositivo))
                return;

            LayerVehicles.ShowHideSpecificVehicle(VehiclesIndexDictionary[identidadeDispositivo], show);

            SetNavigationMode(false);
            Centralize();
            SetPerspectiveMode(false);
        }
       
        /// <summary>
        /// Passes the flag on to the vehicle layer without requesting a redraw.
        /// </summary>
        public void UpdateSelectedVehicleFloorLines(bool update)
        {
            LayerVehicles.UpdateSelectedVehicleFloorLines(update);
        }

        /// <summary>
        /// Removes the vehicle from the layer, resets the view as in ShowHideSpecificVehicle, and
        /// only then drops its dictionary entry.
        /// </summary>
        public void RemoveSpecificVehicle(IdentidadeDispositivo identidadeDispositivo)
        {
            if (identidadeDispositivo == null || !VehiclesIndexDictionary.ContainsKey(identidadeDispositivo))
                return;

            LayerVehicles.RemoveSpecificVehicle(VehiclesIndexDictionary[identidadeDispositivo]);

            SetNavigationMode(false);
            Centralize();
            SetPerspectiveMode(false);
            VehiclesIndexDictionary.Remove(identidadeDispositivo);
        }

        /// <summary>
        /// Replaces the legend of a point layer shared by point telemetry and alarm records. Each
        /// of the six SetNewLegenda methods uses its own dictionary and layer collection, and an
        /// unknown identity changes nothing.
        /// </summary>
        public void SetNewLegendaTelemetriaPontualOrApontamentoAlarme(IdentidadeDispositivoAplicando identidadeDispositivoAplicando, Solribex.Mathematics.Model.Drawing.LegendWithPaint newLegenda)
        {
            if (!TelemetriaPontualLayerPontosIndexDictionary.ContainsKey(identidadeDispositivoAplicando))
                return;

            LayerPrimitiveKdTree.LayerPontos[TelemetriaPontualLayerPontosIndexDictionary[identidadeDispositivoAplicando]].LegendaStrategy = newLegenda;

            InvalidateDraw();
        }

        /// <summary>
        /// Summarized point data uses the separate LayerPontosArray collection and its own index
        /// dictionary.
        /// </summary>
        public void SetNewLegendaTelemetriaPontualOrApontamentoAlarmeResumido(IdentidadeDispositivoAplicando identidadeDispositivoAplicando, Solribex.Mathematics.Model.Drawing.LegendWithPaint newLegenda)
        {
            if (!TelemetriaPontualResumidaLayerPontosArrayIndexDictionary.ContainsKey(identidadeDispositivoAplicando))
                return;

            LayerPrimitiveKdTree.LayerPontosArray[TelemetriaPontualResumidaLayerPontosArrayIndexDictionary[identidadeDispositivoAplicando]].LegendaStrategy = newLegenda;

            InvalidateDraw();
        }

        /// <summary>
        /// Intermittent telemetry is drawn as polylines, so its legend lives on a LayerPolyLine
        /// entry.
        /// </summary>
        public void SetNewLegendaTelemetriaIntermitente(IdentidadeDispositivoAplicando identidadeDispositivoAplicando, Solribex.Mathematics.Model.Drawing.LegendWithPaint newLegenda)
        {
            if (!TelemetriaIntermitenteLayerPolylineIndexDictionary.ContainsKey(identidadeDispositivoAplicando))
                return;

            LayerPrimitiveKdTree.LayerPolyLine[TelemetriaIntermitenteLayerPolylineIndexDictionary[identidadeDispositivoAplicando]].LegendaStrategy = newLegenda;
            
            InvalidateDraw();
        }

        /// <summary>
        /// Summarized intermittent data uses LayerPolylineArray and its own index dictionary.
        /// </summary>
        public void SetNewLegendaTelemetriaIntermitenteResumida(IdentidadeDispositivoAplicando identidadeDispositivoAplicando, Solribex.Mathematics.Model.Drawing.LegendWithPaint newLegenda)
        {
            if (!TelemetriaIntermitenteResumidaLayerPolylineArrayIndexDictionary.ContainsKey(identidadeDispositivoAplicando))
                return;

            LayerPrimitiveKdTree.LayerPolylineArray[TelemetriaIntermitenteResumidaLayerPolylineArrayIndexDictionary[identidadeDispositivoAplicando]].LegendaStrategy = newLegenda;

            InvalidateDraw();
        }

        /// <summary>
        /// Full continuous telemetry uses LayerPolygono, separate from the summarized polygons.
        /// </summary>
        public void SetNewLegendaTelemetriaContinua(IdentidadeDispositivoAplicando identidadeDispositivoAplicando, Solribex.Mathematics.Model.Drawing.LegendWithPaint newLegenda)
        {
            if (!TelemetriaContinuaLayerPolygonIndexDictionary.ContainsKey(identidadeDispositivoAplicando))
                return;
            
            LayerPrimitiveKdTree.LayerPolygono[TelemetriaContinuaLayerPolygonIndexDictionary[identidadeDispositivoAplicando]].LegendaStrategy = newLegenda;

            InvalidateDraw();
        }

        /// <summary>
        /// Same layer and dictionary that CriarTelemetriaContinuaResumida fills.
        /// </summary>
        public void SetNewLegendaTelemetriaContinuaResumida(IdentidadeDispositivoAplicando identidadeDispositivoAplicando, Solribex.Mathematics.Model.Drawing.LegendWithPaint newLegenda)
        {
            if (!TelemetriaContinuaResumidaLayerPolygonResumidoIndexDictionary.ContainsKey(identidadeDispositivoAplicando))
                return;

            LayerPrimitiveKdTree.LayerPolygonResumido[TelemetriaContinuaResumidaLayerPolygonResumidoIndexDictionary[identidadeDispositivoAplicando]].LegendaStrategy = newLegenda;

            InvalidateDraw();
        }

        /// <summary>
        /// Chooses which sensor value an alarm point layer shows. The position of identidadeSensor
        /// in the first alarm's ColecaoValorSensor is used, or 0 when it is absent or there are no
        /// alarms.
        /// </summary>
        public void SetNewSensorIndexApontamentoAlarme(ColecaoApontamentoAlarme apontamentoAlarme, IdentidadeSensor identidadeSensor)
        {
            Requires.NotNull(apontamentoAlarme, nameof(apontamentoAlarme));

            // Alarm points share TelemetriaPontualLayerPontosIndexDictionary and LayerPontos with
            // point telemetry.
            if (!TelemetriaPontualLayerPontosIndexDictionary.ContainsKey(apontamentoAlarme.Identidade))
                return;

            var layerIndex = TelemetriaPontualLayerPontosIndexDictionary[apontamentoAlarme.Identidade];

            var sensorIndex = 0;
            if (apontamentoAlarme.Alarmes.Any())
            {
                var sensorData = apontamentoAlarme.Alarmes[0].ColecaoValorSensor.Select((a, i) => new Tuple<ValorSensor, int>(a, i));

                foreach (var (valorSensor, position) in sensorData)
                {
                    if (valorSensor.IdentidadeSensor != identidadeSensor)
                        continue;

                    sensorIndex = position;
                    break;
                }
            }

            LayerPrimitiveKdTree.LayerPontos[layerIndex].SensorIndex = sensorIndex;

            InvalidateDraw();
        }

        /// <summary>
        /// Same sensor search as for alarms, applied to the first point telemetry's
        /// ColecaoValorSensor.
        /// </summary>
        public void SetNewSensorIndexTelemetriaPontual(ColecaoTelemetriaPontual colecaoTelemetriasPontual, IdentidadeSensor identidadeSensor)
        {
            Requires.NotNull(colecaoTelemetriasPontual, nameof(colecaoTelemetriasPontual));

            if (!TelemetriaPontualLayerPontosIndexDictionary.ContainsKey(colecaoTelemetriasPontual.Identidade))
                return;

            var layerIndex = TelemetriaPontualLayerPontosIndexDictionary[colecaoTelemetriasPontual.Identidade];

            var sensorIndex = 0;
            if (colecaoTelemetriasPontual.Telemetrias.Any())
            {
                var sensorData = colecaoTelemetriasPontual.Telemetrias[0].ColecaoValorSensor.Select((a, i) => new Tuple<ValorSensor, int>(a, i));
                foreach (var (valorSensor, position) in sensorData)
                {
                    if (valorSensor.IdentidadeSensor != identidadeSensor)
                        continue;

                    sensorIndex = position;
                    break;
                }
            }

            // SensorIndex is set even when it equals the current value, and a redraw is always
            // requested.
            LayerPrimitiveKdTree.LayerPontos[layerIndex].SensorIndex = sensorIndex;

            InvalidateDraw();
        }
    }
}
