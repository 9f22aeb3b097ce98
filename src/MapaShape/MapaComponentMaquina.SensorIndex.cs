/*
 * Points each map layer at one sensor's values, for five kinds of telemetry collection: point
 * summaries, intermittent sets, intermittent summaries, continuous sets and continuous summaries.
 * Every method takes the same path. It maps the collection's Identidade to a layer index through
 * that kind's dictionary, finds where the requested sensor sits in the first telemetry's value
 * list, writes that position to the matching layer array of LayerPrimitiveKdTree, and then calls
 * InvalidateDraw. A collection with no registered layer is ignored, and nothing is redrawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitente;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitenteResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontualResumida;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Validation;

namespace Solribex.Presentation.View.Components.Maquina.MapaShape
{
    public partial class MapaComponentMaquina : Solribex.Presentation.View.Components.MapaShape.MapaComponent {
        /// <summary>
        /// The index is a position in the value list of Telemetrias[0] only, so later telemetries
        /// are not consulted.
        /// </summary>
        public void SetNewSensorIndexTelemetriaPontualResumida(ColecaoTelemetriaPontualResumida colecaoTelemetriasPontualResumida, IdentidadeSensor identidadeSensor) {
            Requires.NotNull(colecaoTelemetriasPontualResumida, "colecaoTelemetriasPontualResumida");
            // An unregistered collection returns before any layer is touched or redrawn, so
            // callers can pass collections that were never added to the map.
            if (!TelemetriaPontualResumidaLayerPontosArrayIndexDictionary.ContainsKey(colecaoTelemetriasPontualResumida.Identidade))
                return;
            int layerIndex = TelemetriaPontualResumidaLayerPontosArrayIndexDictionary[colecaoTelemetriasPontualResumida.Identidade];

            // Zero is the fallback when there are no telemetries or the sensor is not in the list.
            // For example, with values [A, B, C], asking for B gives 1, but asking for D gives 0,
            // which is the same index as A.
            int sensorIndex = 0;
            if (colecaoTelemetriasPontualResumida.Telemetrias.Any()) {
                // The indexed Select overload pairs each value with its position. The loop stops
                // at the first match, so a sensor identity listed twice resolves to its earlier
                // position.
                IEnumerable<Tuple<Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados.ValorSensor, int>> telemetriaSensors =
                    colecaoTelemetriasPontualResumida.Telemetrias[0].ColecaoValorSensor.Select((valor, i) => new Tuple<Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados.ValorSensor, int>(valor, i));
                foreach (Tuple<Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados.ValorSensor, int> telemetriaSensor in telemetriaSensors) {
                    if (telemetriaSensor.Item1.IdentidadeSensor != identidadeSensor) continue;
                    sensorIndex = telemetriaSensor.Item2;
                    break;
                }
            }

            // The index is written before InvalidateDraw so the next repaint uses the new sensor.
            LayerPrimitiveKdTree.LayerPontosArray[layerIndex].SensorIndex = sensorIndex;
            InvalidateDraw();
        }

        /// <summary>
        /// This does the same lookup as the point version, but the result goes to a polyline layer
        /// in LayerPolyLine, keyed through TelemetriaIntermitenteLayerPolylineIndexDictionary.
        /// </summary>
        public void SetNewSensorIndexTelemetriaIntermitente(ColecaoTelemetriaIntermitente colecaoTelemetriasIntermitente, IdentidadeSensor identidadeSensor) {
            Requires.NotNull(colecaoTelemetriasIntermitente, "colecaoTelemetriasIntermitente");
            if (!TelemetriaIntermitenteLayerPolylineIndexDictionary.ContainsKey(colecaoTelemetriasIntermitente.Identidade))
                return;
            int layerIndex = TelemetriaIntermitenteLayerPolylineIndexDictionary[colecaoTelemetriasIntermitente.Identidade];

            int sensorIndex = 0;
            // An empty Telemetrias skips the search, so the layer is reset to index 0 rather than
            // left unchanged.
            if (colecaoTelemetriasIntermitente.Telemetrias.Any()) {
                IEnumerable<Tuple<Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados.ValorSensor, int>> telemetriaSensors =
                    colecaoTelemetriasIntermitente.Telemetrias[0].ColecaoValorSensor.Select((valor, i) => new Tuple<Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados.ValorSensor, int>(valor, i));
                foreach (Tuple<Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados.ValorSensor, int> telemetriaSensor in telemetriaSensors) {
                    if (telemetriaSensor.Item1.IdentidadeSensor != identidadeSensor) continue;
                    sensorIndex = telemetriaSensor.Item2;
                    break;
                }
            }

            LayerPrimitiveKdTree.LayerPolyLine[layerIndex].SensorIndex = sensorIndex;
            InvalidateDraw();
        }

        /// <summary>
        /// Intermittent summaries are searched the same way, and the result goes to
        /// LayerPolylineArray.
        /// </summary>
        public void SetNewSensorIndexTelemetriaIntermitenteResumida(ColecaoTelemetriaIntermitenteResumida colecaoTelemetriasIntermitenteResumida, IdentidadeSensor identidadeSensor) {
            Requires.NotNull(colecaoTelemetriasIntermitenteResumida, "colecaoTelemetriasIntermitenteResumida");
            if (!TelemetriaIntermitenteResumidaLayerPolylineArrayIndexDictionary.ContainsKey(colecaoTelemetriasIntermitenteResumida.Identidade))
                return;
            int layerIndex = TelemetriaIntermitenteResumidaLayerPolylineArrayIndexDictionary[colecaoTelemetriasIntermitenteResumida.Identidade];

            int sensorIndex = 0;
            if (colecaoTelemetriasIntermitenteResumida.Telemetrias.Any()) {
                IEnumerable<Tuple<Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados.ValorSensor, int>> telemetriaSensors =
                    colecaoTelemetriasIntermitenteResumida.Telemetrias[0].ColecaoValorSensor.Select((valor, i) => new Tuple<Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados.ValorSensor, int>(valor, i));
                foreach (Tuple<Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados.ValorSensor, int> telemetriaSensor in telemetriaSensors) {
                    if (telemetriaSensor.Item1.IdentidadeSensor != identidadeSensor) continue;
                    sensorIndex = telemetriaSensor.Item2;
                    break;
                }
            }

            LayerPrimitiveKdTree.LayerPolylineArray[layerIndex].SensorIndex = sensorIndex;
            InvalidateDraw();
        }

        public void SetNewSensorIndexTelemetriaContinua(ColecaoTelemetriaContinua colecaoTelemetriasContinua, IdentidadeSensor identidadeSensor) {
            Requires.NotNull(colecaoTelemetriasContinua, "colecaoTelemetriasContinua");
            // Continuous sets are looked up in TelemetriaContinuaLayerPolygonIndexDictionary, and
            // that index is applied to LayerPolygono below.
            if (!TelemetriaContinuaLayerPolygonIndexDictionary.ContainsKey(colecaoTelemetriasContinua.Identidade))
                return;
            int layerIndex = TelemetriaContinuaLayerPolygonIndexDictionary[colecaoTelemetriasContinua.Identidade];

            int sensorIndex = 0;
            // The index found here means different things depending on LegendaSecao, so the
            // layer's SensorIndex must be read with the same flag in mind.
            if (colecaoTelemetriasContinua.Telemetrias.Any()) {
                IEnumerable<Tuple<ValorSensor, int>> telemetriaSensors;
                // When LegendaSecao is set, the index is a section position, matched on each
                // section's first sensor value. For example, if section 0 starts with A and
                // section 1 starts with B, asking for B gives 1. Each section must hold at least
                // one value, because First throws on an empty sequence.
                if (colecaoTelemetriasContinua.LegendaSecao)
                    telemetriaSensors =
                        colecaoTelemetriasContinua.Telemetrias[0].Secoes.Select((secao, i) => new Tuple<ValorSensor, int>(
                            secao.ColecaoValorSensor.First(), i));
                else
                    telemetriaSensors =
                        colecaoTelemetriasContinua.Telemetrias[0].MediaSensoresSecao.Select((valor, i) => new Tuple<ValorSensor, int>(valor, i));
                foreach (Tuple<ValorSensor, int> telemetriaSensor in telemetriaSensors) {
                    if (telemetriaSensor.Item1.IdentidadeSensor != identidadeSensor) continue;
                    sensorIndex = telemetriaSensor.Item2;
                    break;
                }
            }

            LayerPrimitiveKdTree.LayerPolygono[layerIndex].SensorIndex = sensorIndex;
            InvalidateDraw();
        }

        /// <summary>
        /// Continuous summaries always search MediaSensoresSecao, and they have no section mode.
        /// The result goes to LayerPolygonResumido.
        /// </summary>
        public void SetNewSensorIndexTelemetriaContinuaResumida(ColecaoTelemetriaContinuaResumida colecaoTelemetriasContinuaResumida, IdentidadeSensor identidadeSensor) {
            Requires.NotNull(colecaoTelemetriasContinuaResumida, "colecaoTelemetriasContinuaResumida");
            if (!TelemetriaContinuaResumidaLayerPolygonResumidoIndexDictionary.ContainsKey(colecaoTelemetriasContinuaResumida.Identidade))
                return;
            int layerIndex = TelemetriaContinuaResumidaLayerPolygonResumidoIndexDictionary[colecaoTelemetriasContinuaResumida.Identidade];

            int sensorIndex = 0;
            // As in the other methods, a summary with no telemetries resets the polygon layer to
            // index 0.
            if (colecaoTelemetriasContinuaResumida.Telemetrias.Any()) {
                IEnumerable<Tuple<Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados.ValorSensor, int>> telemetriaSensors =
                    colecaoTelemetriasContinuaResumida.Telemetrias[0].MediaSensoresSecao.Select((valor, i) => new Tuple<Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados.ValorSensor, int>(valor, i));
                foreach (Tuple<Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados.ValorSensor, int> telemetriaSensor in telemetriaSensors) {
                    if (telemetriaSensor.Item1.IdentidadeSensor != identidadeSensor) continue;
                    sensorIndex = telemetriaSensor.Item2;
                    break;
                }
            }

            LayerPrimitiveKdTree.LayerPolygonResumido[layerIndex].SensorIndex = sensorIndex;
            InvalidateDraw();
        }
    }
}
