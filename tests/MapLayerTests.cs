/*
 * Drives MapaComponentMaquina through each kind of telemetry and alarm layer: creating, adding,
 * hiding, recolouring by legend, switching sensor and replacing whole layers. Each test checks the
 * colours and modes of the traced draws. Every reading carries dose and 100 minus dose as speed,
 * so BlueToRed paints dose 10 blue and 90 red, and switching to the speed sensor swaps the two.
 * Each shape sits at its own step, so no two overlap. Colour arrays follow draw order, which
 * follows the order the readings were given within each layer.
 */
using System.Collections.Generic;
using System.Linq;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitente;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitenteResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontual;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontualResumida;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinuaResumida.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitente.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitenteResumida.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontual.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontualResumida.Dados;
using Solribex.Mathematics.Model.Drawing;
using Solribex.OpenGL.OpenGLES;
using Solribex.Presentation.View.Components.Maquina.MapaShape;
using static Tests.Fixtures;

namespace Tests
{
    public class MapLayerTests
    {
        // Each telemetry's dose picks its colour from BlueToRed; its speed is the other end of the range.
        private static TelemetriaContinuaGeometria Continua(string device, double step, params float[] doses) => new TelemetriaContinuaGeometria
        {
            Identidade = Of(device),
            Secoes = doses.Select((dose, i) => new SecaoTelemetriaContinua { Geometria = Square(step + i), ColecaoValorSensor = Values(dose, 100 - dose), Status = true }).ToList(),
            MediaSensoresSecao = Values(doses[0], 100 - doses[0])
        };

        /// <summary>
        /// One polygon per reading with its averaged sensor values, coloured from
        /// MediaSensoresSecao.
        /// </summary>
        private static TelemetriaContinuaResumidaGeometria Resumida(string device, double step, float dose)
            => new TelemetriaContinuaResumidaGeometria { Identidade = Of(device), Geometria = Square(step), MediaSensoresSecao = Values(dose, 100 - dose) };

        /// <summary>
        /// A reading of two points, drawn as one POINTS call of 4 floats.
        /// </summary>
        private static TelemetriaPontualResumida Pontual(string device, double step, float dose)
            => new TelemetriaPontualResumida { Identidade = Of(device), Geometria = { At(step), At(step + 0.5) }, ColecaoValorSensor = Values(dose, 100 - dose) };

        /// <summary>
        /// One polyline of two points, drawn as LINES.
        /// </summary>
        private static TelemetriaIntermitenteResumida Intermitente(string device, double step, float dose)
            => new TelemetriaIntermitenteResumida { Identidade = Of(device), Geometria = { new[] { At(step), At(step + 0.5) } }, ColecaoValorSensor = Values(dose, 100 - dose) };

        /// <summary>
        /// An alarm record holds a single value and no sensor list, so the legend reads Valor
        /// directly.
        /// </summary>
        private static ApontamentoAlarmeResumido Alarme(string device, double step, double valor)
            => new ApontamentoAlarmeResumido { Identidade = Of(device), Geometria = At(step), Valor = valor };

        /// <summary>
        /// Keeps only colours, in draw order, so assertions compare sequences.
        /// </summary>
        private static Color[] Colours(IEnumerable<Draw> draws) => draws.Select(d => d.Color).ToArray();

        /// <summary>One layer of every kind for device "a", coloured by dose: 10 (blue) or 90 (red).</summary>
        private static MapaComponentMaquina MapWithEveryKind()
        {
            // Steps 0 to 5 give each layer its own place.
            var map = NewMap();
            map.CriarTelemetriaContinuaPorSecao(new ColecaoTelemetriaContinua { Identidade = Device("a"), IdentidadeSensor = Dose, Legenda = BlueToRed, Telemetrias = { Continua("a", 0, 10) } });
            map.CriarTelemetriaContinuaResumida(new ColecaoTelemetriaContinuaResumida { Identidade = Device("a"), IdentidadeSensor = Dose, Legenda = BlueToRed, Telemetrias = { Resumida("a", 1, 10) } });
            map.CriarTelemetriaPontualResumida(new ColecaoTelemetriaPontualResumida { Identidade = Device("a"), IdentidadeSensor = Dose, Legenda = BlueToRed, Telemetrias = { Pontual("a", 2, 10) } }, true);
            map.CriarTelemetriaIntermitenteResumida(new ColecaoTelemetriaIntermitenteResumida { Identidade = Device("a"), IdentidadeSensor = Dose, Legenda = BlueToRed, Telemetrias = { Intermitente("a", 3, 10) } }, true);
            map.CriarApontamentoAlarmeResumido(new ColecaoApontamentoAlarmeResumido { Identidade = Device("a"), Legenda = BlueToRed, Alarmes = { Alarme("a", 4, 10) } });
            // This layer is built without a legend; the next call gives it BlueToRed so that all
            // six layers start blue.
            map.AtualizarTelemetriasIntermitentes(new[] { Intermitente("a", 5, 10) });
            map.SetNewLegendaTelemetriaIntermitente(Device("a"), BlueToRed);
            return map;
        }

        [Fact]
        public void ContinuaPorSecao_CreateThenAdd_DrawsEverySectionInItsLegendColour()
        {
            var map = NewMap();
            // Each Continua call gives one square per dose at consecutive steps. That makes
            // sections at steps 0 and 1 with doses 10 and 90, then steps 2 and 3 with 90 and 10,
            // hence Blue, Red, Red, Blue.
            map.CriarTelemetriaContinuaPorSecao(new ColecaoTelemetriaContinua
            {
                Identidade = Device("a"), IdentidadeSensor = Dose, Legenda = BlueToRed,
                Telemetrias = { Continua("a", 0, 10, 90), Continua("a", 2, 90, 10) }
            });
            Assert.Equal(new[] { Blue, Red, Red, Blue }, Colours(Render(map)));
            // Every section is one filled triangle fan.
            Assert.All(Render(map), d => Assert.Equal(GL.TRIANGLE_FAN, d.Mode));

            // Adding appends after the existing sections and keeps the layer's legend, so the new
            // dose 90 section draws red last.
            map.AddToTelemetriaContinuaPorSecao(new[] { Continua("a", 4, 90) });
            Assert.Equal(new[] { Blue, Red, Red, Blue, Red }, Colours(Render(map)));

            // A first telemetry without sections adds nothing of its own and does not stop the rest.
            map.AddToTelemetriaContinuaPorSecao(new[] { new TelemetriaContinuaGeometria { Identidade = Of("a") }, Continua("a", 5, 10) });
            Assert.Equal(new[] { Blue, Red, Red, Blue, Red, Blue }, Colours(Render(map)));
        }

        [Fact]
        public void AddTo_MixedDevicesOrADeviceWithoutLayer_ChangesNothing()
        {
            var map = NewMap();
            map.CriarTelemetriaContinuaPorSecao(new ColecaoTelemetriaContinua { Identidade = Device("a"), IdentidadeSensor = Dose, Legenda = BlueToRed, Telemetrias = { Continua("a", 0, 10) } });
            map.CriarTelemetriaPontualResumida(new ColecaoTelemetriaPontualResumida { Identidade = Device("a"), IdentidadeSensor = Dose, Legenda = BlueToRed, Telemetrias = { Pontual("a", 1, 10) } }, true);

            // The test expects a batch that mixes devices a and b to be dropped whole, not just
            // b's part. A batch for b alone finds no layer for b.
            map.AddToTelemetriaContinuaPorSecao(new[] { Continua("a", 2, 90), Continua("b", 3, 90) });
            map.AddToTelemetriaContinuaPorSecao(new[] { Continua("b", 3, 90) });
            map.AddToTelemetriaPontualResumida(new[] { Pontual("a", 2, 90), Pontual("b", 3, 90) });
            map.AddToTelemetriaPontualResumida(new[] { Pontual("b", 3, 90) });

            // One blue draw from each layer's original reading; neither red addition appears.
            Assert.Equal(new[] { Blue, Blue }, Colours(Render(map)));
        }

        [Fact]
        public void ApontamentoAlarmeResumido_CreateThenAdd_DrawsEveryRecordAsAPoint()
        {
            var map = NewMap();
            // Alarm values 10 and 90 go straight through BlueToRed.
            map.CriarApontamentoAlarmeResumido(new ColecaoApontamentoAlarmeResumido { Identidade = Device("a"), Legenda = BlueToRed, Alarmes = { Alarme("a", 0, 10), Alarme("a", 1, 90) } });
            map.AddToApontamentoAlarmeResumido(new[] { Alarme("a", 2, 90) });

            var draws = Render(map);
            Assert.Equal(new[] { Blue, Red, Red }, Colours(draws));
            // Every alarm record, created or added, is a single POINTS draw.
            Assert.All(draws, d => Assert.Equal(GL.POINTS, d.Mode));
        }

        [Fact]
        public void PontualResumida_CreateThenAdd_DrawsEveryReadingsPoints()
        {
            var map = NewMap();
            map.CriarTelemetriaPontualResumida(new ColecaoTelemetriaPontualResumida { Identidade = Device("a"), IdentidadeSensor = Dose, Legenda = BlueToRed, Telemetrias = { Pontual("a", 0, 10), Pontual("a", 1, 90) } }, true);
            map.AddToTelemetriaPontualResumida(new[] { Pontual("a", 2, 10) });

            var draws = Render(map);
            Assert.Equal(new[] { Blue, Red, Blue }, Colours(draws));
            // Each reading is its own POINTS draw of its two positions, 4 floats.
            Assert.All(draws, d => Assert.Equal((GL.POINTS, 4), (d.Mode, d.Xy.Length)));
        }

        [Fact]
        public void IntermitenteResumida_CreateThenAdd_DrawsEverySegmentAsLines()
        {
            var map = NewMap();
            map.CriarTelemetriaIntermitenteResumida(new ColecaoTelemetriaIntermitenteResumida { Identidade = Device("a"), IdentidadeSensor = Dose, Legenda = BlueToRed, Telemetrias = { Intermitente("a", 0, 10), Intermitente("a", 1, 90) } }, true);
            map.AddTelemetriaIntermitenteResumida(new[] { Intermitente("a", 2, 90) });

            var draws = Render(map);
            Assert.Equal(new[] { Blue, Red, Red }, Colours(draws));
            // Each segment is one LINES draw, in the order created then added.
            Assert.All(draws, d => Assert.Equal(GL.LINES, d.Mode));
        }

        [Fact]
        public void ContinuaResumida_CreateThenAdd_DrawsEveryPolygon()
        {
            var map = NewMap();
            // The layer reads Speed, so dose 10 gives speed 90 (red) and dose 90 gives speed 10
            // (blue): Red, Blue, Blue.
            map.CriarTelemetriaContinuaResumida(new ColecaoTelemetriaContinuaResumida { Identidade = Device("a"), IdentidadeSensor = Speed, Legenda = BlueToRed, Telemetrias = { Resumida("a", 0, 10), Resumida("a", 1, 90) } });
            map.AddTelemetriaContinuaResumida(new[] { Resumida("a", 2, 90) });
            // An empty batch adds nothing and does not throw.
            map.AddTelemetriaContinuaResumida(new TelemetriaContinuaResumidaGeometria[0]);

            Assert.Equal(new[] { Red, Blue, Blue }, Colours(Render(map)));
        }

        [Fact]
        public void Visivel_False_DrawsNothing()
        {
            var map = NewMap();
            // The sectioned layer is hidden through the collection's Visivel flag. The point layer
            // two lines down is hidden through the false argument to its create call.
            map.CriarTelemetriaContinuaPorSecao(new ColecaoTelemetriaContinua { Identidade = Device("a"), IdentidadeSensor = Dose, Legenda = BlueToRed, Visivel = false, Telemetrias = { Continua("a", 0, 10) } });
            map.CriarTelemetriaPontualResumida(new ColecaoTelemetriaPontualResumida { Identidade = Device("a"), IdentidadeSensor = Dose, Legenda = BlueToRed, Telemetrias = { Pontual("a", 1, 10) } }, false);

            Assert.Empty(Render(map));
        }

        [Fact]
        public void SetNewLegenda_RecoloursEveryKindOfLayer()
        {
            var map = MapWithEveryKind();
            // Every dose and the alarm value are 10, so all six layers start blue.
            Assert.All(Render(map), d => Assert.Equal(Blue, d.Color));

            map.SetNewLegendaTelemetriaContinua(Device("a"), AllGreen);
            map.SetNewLegendaTelemetriaContinuaResumida(Device("a"), AllGreen);
            map.SetNewLegendaTelemetriaPontualOrApontamentoAlarmeResumido(Device("a"), AllGreen);
            map.SetNewLegendaTelemetriaIntermitenteResumida(Device("a"), AllGreen);
            // Both the summary calls and these calls are needed to recolour every layer. This one
            // reaches the full point/alarm layer, and the next reaches the one
            // AtualizarTelemetriasIntermitentes built.
            map.SetNewLegendaTelemetriaPontualOrApontamentoAlarme(Device("a"), AllGreen);
            map.SetNewLegendaTelemetriaIntermitente(Device("a"), AllGreen);

            Assert.All(Render(map), d => Assert.Equal(Green, d.Color));
        }

        [Fact]
        public void SetNewSensorIndex_ColoursByTheOtherSensor()
        {
            var map = MapWithEveryKind();

            // The collections carry only device a and a sample telemetry. The draw count stays at
            // six, so these calls switch the existing layers instead of adding shapes.
            map.SetNewSensorIndexTelemetriaContinua(new ColecaoTelemetriaContinua { Identidade = Device("a"), Telemetrias = { Continua("a", 0, 10) } }, Speed);
            map.SetNewSensorIndexTelemetriaContinuaResumida(new ColecaoTelemetriaContinuaResumida { Identidade = Device("a"), Telemetrias = { Resumida("a", 0, 10) } }, Speed);
            map.SetNewSensorIndexTelemetriaPontualResumida(new ColecaoTelemetriaPontualResumida { Identidade = Device("a"), Telemetrias = { Pontual("a", 0, 10) } }, Speed);
            map.SetNewSensorIndexTelemetriaIntermitenteResumida(new ColecaoTelemetriaIntermitenteResumida { Identidade = Device("a"), Telemetrias = { Intermitente("a", 0, 10) } }, Speed);
            map.SetNewSensorIndexTelemetriaIntermitente(new ColecaoTelemetriaIntermitente { Identidade = Device("a"), Telemetrias = { new TelemetriaIntermitente { ColecaoValorSensor = Values(10, 90) } } }, Speed);

            // Drawn polygons, lines, then points: every layer but the alarm records' now reads the speed, 100 - dose.
            Assert.Equal(new[] { Red, Red, Red, Red, Blue, Red }, Colours(Render(map)));

            // Alarm records hold one value; the sensor the call names is looked up, not the collection's.
            var alarmes = new ColecaoApontamentoAlarme { Identidade = Device("a"), IdentidadeSensor = Dose, Alarmes = { new ApontamentoAlarme { ColecaoValorSensor = Values(10, 90) } } };
            map.SetNewSensorIndexApontamentoAlarme(alarmes, Speed);
            // Index 1 because Speed is second in every Values list.
            Assert.Equal(1, map.LayerPrimitiveKdTree.LayerPontos[0].SensorIndex);
            // This call lands on the same LayerPontos[0] and sets Dose, so the index the alarm
            // call set to 1 goes back to 0.
            map.SetNewSensorIndexTelemetriaPontual(new ColecaoTelemetriaPontual { Identidade = Device("a"), Telemetrias = { new TelemetriaPontual { ColecaoValorSensor = Values(10, 90) } } }, Dose);
            Assert.Equal(0, map.LayerPrimitiveKdTree.LayerPontos[0].SensorIndex);
        }

        [Fact]
        public void AtualizarTelemetriasContinuas_SectionsOfEveryDevice_ReplaceTheMastersLayer()
        {
            var map = NewMap();
            // Device b's own sectioned layer at step 9 is the one expected to be hidden.
            map.CriarTelemetriaContinuaPorSecao(new ColecaoTelemetriaContinua { Identidade = Device("b"), IdentidadeSensor = Dose, Legenda = BlueToRed, Telemetrias = { Continua("b", 9, 10) } });

            map.AtualizarTelemetriasContinuas(new[] { Continua("a", 0, 10, 90), Continua("b", 2, 90) });
            // The identical second call still leaves three sections (two from a, one from b), so
            // an update replaces the shared layer rather than appending to it.
            map.AtualizarTelemetriasContinuas(new[] { Continua("a", 0, 10, 90), Continua("b", 2, 90) });

            // The new layer has no legend yet, and device b's own layer is hidden.
            var draws = Render(map);
            Assert.Equal(3, draws.Count);
            // No blue, although both b's own layer and a's first section carry dose 10.
            Assert.DoesNotContain(draws, d => d.Color.Equals(Blue));
        }

        [Fact]
        public void AtualizarTelemetriasIntermitentes_PolylinesOfEveryDevice_TakeTheLegendSetAfter()
        {
            var map = NewMap();
            // Polylines from devices a and b go into one layer.
            map.AtualizarTelemetriasIntermitentes(new[] { Intermitente("a", 0, 10), Intermitente("b", 1, 90) });
            // A legend set under device a colours both lines: a's dose 10 blue, b's 90 red.
            map.SetNewLegendaTelemetriaIntermitente(Device("a"), BlueToRed);

            var draws = Render(map);
            Assert.Equal(new[] { Blue, Red }, Colours(draws));
            Assert.All(draws, d => Assert.Equal(GL.LINES, d.Mode));
        }

        [Fact]
        public void AtualizarTelemetriasResumidas_OnePolygonADevice_KeepsTheLayersLegendAndSensor()
        {
            var map = NewMap();
            // One polygon per device, in input order.
            map.AtualizarTelemetriasResumidas(new[] { Resumida("a", 0, 10), Resumida("b", 1, 90) });
            map.SetNewLegendaTelemetriaContinuaResumida(Device("a"), BlueToRed);
            map.SetNewSensorIndexTelemetriaContinuaResumida(new ColecaoTelemetriaContinuaResumida { Identidade = Device("a"), Telemetrias = { Resumida("a", 0, 10) } }, Speed);

            // After replacing the polygons, the earlier legend and Speed still apply: a's dose 10
            // reads speed 90 (red), and b's 90 reads 10 (blue).
            map.AtualizarTelemetriasResumidas(new[] { Resumida("a", 0, 10), Resumida("b", 1, 90) });

            Assert.Equal(new[] { Red, Blue }, Colours(Render(map)));
        }

        [Fact]
        public void Bandeiras_AFlagAtEachRecord_InPlaceOfThoseBefore()
        {
            var map = NewMap();
            // Flags are drawn red for both values 10 and 90, with no legend set.
            map.CriarBandeiras(new ColecaoApontamentoAlarmeResumido { Identidade = Device("a"), Alarmes = { Alarme("a", 0, 10), Alarme("a", 1, 90) } });
            Assert.Equal(new[] { Red, Red }, Colours(Render(map)));

            // AddToBandeiras puts one more flag beside the existing two.
            map.AddToBandeiras(Alarme("a", 2, 10));
            Assert.Equal(3, Render(map).Count);

            // Creating again drops all three earlier flags and leaves only this record's flag, a
            // point.
            map.CriarBandeiras(new ColecaoApontamentoAlarmeResumido { Identidade = Device("a"), Alarmes = { Alarme("a", 3, 10) } });
            var flag = Assert.Single(Render(map));
            Assert.Equal(GL.POINTS, flag.Mode);
        }
    }
}
