/*
 * Turns four kinds of telemetry records into the parallel arrays that AtualizarItensDesenho draws
 * from: geometries, sensor values, status flags and breakpoints, all in the order of
 * telemetriasArray. Each method takes the first record's device identity as the master. It passes
 * a predicate that flags every other identity, comparing by ToString, so an identity with the same
 * text counts as the master. Only the continuous variant supplies status flags; the others pass an
 * empty array. An empty telemetriasArray fails at identidades[0] before anything is drawn.
 */
using System;
using System.Linq;
using Solribex.Maquina.Mensagens;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinuaResumida.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitente.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitenteResumida.Dados;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Presentation.View.Components.MapaShape;
using Solribex.Presentation.View.Components.Relatorio;

namespace Solribex.Presentation.View.Components.Maquina.MapaShape
{
    public partial class MapaComponentMaquina : MapaComponent
    {
        public void AtualizarTelemetriasContinuas(TelemetriaContinuaGeometria[] telemetriasArray, String caminhoTemplate = "")
        {
            // Gives one geometry per section for each record. The value and status arrays below
            // use the same record and section indexing, so a section's geometry, sensors and
            // status line up.
            var geobeans = telemetriasArray.Select(t => t.Secoes.Select(y => y.Geometria).ToArray()).ToArray();
            var valoresTelemetrias = telemetriasArray.Select(t => t.Secoes.Select(x => new Sensors(x.ColecaoValorSensor.Select(y => y.Valor))).ToArray()).ToArray();
            var status = telemetriasArray.Select(x => x.Secoes.Select(y => y.Status).ToArray()).ToArray();
            // Pairs each section's first sensor reading with its section index, using a default
            // ValorSensor when a section has none. For example, sections with readings [a, b] and
            // [] give (a, 0) and (new ValorSensor(), 1).
            var breakpoints = telemetriasArray.Select(x => x.Secoes.Select((a, i) => new Tuple<ValorSensor, int>((a.ColecaoValorSensor.Count > 0) ? a.ColecaoValorSensor.First() : new ValorSensor(), i)).ToArray()).ToArray();
            var identidades = telemetriasArray.Select(t => t.Identidade.IdentidadeDispositivoAplicando).ToArray();

            // The master is whichever record comes first in the array.
            var masterId = identidades[0];
            this.AtualizarItensDesenho(
                geobeans,
                valoresTelemetrias,
                status,
                breakpoints,
                masterId,
                id => id.ToString() != masterId.ToString()
                );
        }

        public void AtualizarTelemetriasIntermitentes(TelemetriaIntermitenteResumida[] telemetriasArray, String caminhoTemplate = "")
        {
            var geobeans = telemetriasArray.Select(t => t.Geometria.Select(p => p.ToPolyline()).ToArray()).ToArray();
            // Unlike the continuous case, the values here are one Sensors per record rather than
            // one per section.
            var valoresTelemetrias = telemetriasArray.Select(x => new Sensors(x.ColecaoValorSensor.Select(y => y.Valor))).ToArray();
            var status = new bool[0];
            // Every reading becomes a breakpoint paired with its position, not just the first
            // reading.
            var breakpoints = telemetriasArray.Select(x => x.ColecaoValorSensor.Select(
                (a, i) => new Tuple<ValorSensor, int>(a, i)
                ).ToArray()).ToArray();
            var identidades = telemetriasArray.Select(t => t.Identidade.IdentidadeDispositivoAplicando).ToArray();

            var masterId = identidades[0];
            this.AtualizarItensDesenho(
                geobeans,
                valoresTelemetrias,
                status,
                breakpoints,
                masterId,
                id => id.ToString() != masterId.ToString()
                );
        }

        public void AtualizarTelemetriasResumidas(TelemetriaContinuaResumidaGeometria[] telemetriasArray, String caminhoTemplate = "")
        {
            // Each record's summary geometry is passed as it is, and its averaged section sensors
            // serve as the values.
            var geobeans = telemetriasArray.Select(t => t.Geometria).ToArray();
            var valoresTelemetrias = telemetriasArray.Select(x => new Sensors(x.MediaSensoresSecao.Select(y => y.Valor))).ToArray();
            var status = new bool[0];
            var breakpoints = telemetriasArray.Select(x => x.MediaSensoresSecao.Select(
                (a, i) => new Tuple<ValorSensor, int>(a, i)
                ).ToArray()).ToArray();
            var identidades = telemetriasArray.Select(t => t.Identidade.IdentidadeDispositivoAplicando).ToArray();

            var masterId = identidades[0];
            this.AtualizarItensDesenho(
                geobeans,
                valoresTelemetrias,
                status,
                breakpoints,
                masterId,
                id => id.ToString() != masterId.ToString()
                );
        }

        public void AtualizarTelemetriasResumidasDuplo(TelemetriaContinuaResumidaGeometria[] telemetriasArray, String caminhoTemplate = "")
        {
            // This is the only difference from AtualizarTelemetriasResumidas: each record's
            // polyline is wrapped in a GeoPolygon2D before drawing.
            var geobeans = telemetriasArray.Select(t => {
                var polygon = t.Geometria;
                return new GeoPolygon2D(ref polygon.GeoPolyLine2D);
            }).ToArray();
            var valoresTelemetrias = telemetriasArray.Select(x => new Sensors(x.MediaSensoresSecao.Select(y => y.Valor))).ToArray();
            var status = new bool[0];
            var breakpoints = telemetriasArray.Select(x => x.MediaSensoresSecao.Select(
                (a, i) => new Tuple<ValorSensor, int>(a, i)
                ).ToArray()).ToArray();
            var identidades = telemetriasArray.Select(t => t.Identidade.IdentidadeDispositivoAplicando).ToArray();

            var masterId = identidades[0];
            this.AtualizarItensDesenho(
                geobeans,
                valoresTelemetrias,
                status,
                breakpoints,
                masterId,
                id => id.ToString() != masterId.ToString()
                );
        }
    }
}
