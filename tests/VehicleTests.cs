/*
 * Places vehicles with implements on the map and checks their traced shapes: position and heading,
 * section colours, hiding, removal, floor lines, and following the newest data in navigation mode.
 * The alarm records draw as POINTS and VehicleDraws filters them out. That leaves, per vehicle, a
 * blue body followed by one draw per implement section, green while on and red when off.
 */
using System.Linq;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Mensagens;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.OpenGL.OpenGLES;
using Solribex.Presentation.View.Components.Maquina.MapaShape;
using static Tests.Fixtures;

namespace Tests
{
    public class VehicleTests
    {
        /// <summary>
        /// The colour the floor-line test expects for each line.
        /// </summary>
        private static readonly Color Yellow = new Color(1, 1, 0);

        /// <summary>
        /// Heading 90 is expected to face east, as the shape checks below use it.
        /// </summary>
        private static DispositivoTrabalhando Vehicle(string name, Position2D at)
            => new DispositivoTrabalhando { Identidade = new IdentidadeDispositivo(name), Status = { StatusSensorPosicao = { Posicao = at, Heading = 90 } } };

        /// <summary>An implement 3 m behind the vehicle with a section 1.5 m to each side, 3 m wide.</summary>
        private static Controlador Implement(string vehicle)
            => new Controlador
            {
                Identidade = new IdentidadeControlador { IdentidadeDispositivo = new IdentidadeDispositivo(vehicle) },
                ConfiguracaoControlador = { SessaoDeTrabalho = { Deslocamento = 3, Secoes =
                {
                    new SecaoDeTrabalho { Deslocamento = -1.5f, Largura = 3, Status = true },
                    new SecaoDeTrabalho { Deslocamento = 1.5f, Largura = 3, Status = true }
                } } }
            };

        /// <summary>
        /// An alarm with only a position; it serves as a marker or as the newest data point.
        /// </summary>
        private static ApontamentoAlarmeResumido Alarme(double step) => new ApontamentoAlarmeResumido { Identidade = Of("a"), Geometria = At(step) };

        /// <summary>Vehicles "v1" and, 20 m east of it, "v2" (selected), both heading east with an implement each.</summary>
        private static MapaComponentMaquina MapWithTwoVehicles()
        {
            var map = NewMap();
            // An alarm record without a legend (drawn grey) gives the map its reference position.
            map.CriarApontamentoAlarmeResumido(new ColecaoApontamentoAlarmeResumido { Identidade = Device("a"), Alarmes = { Alarme(0) } });
            map.AddVehicle(Vehicle("v1", At(0, 0)));
            // Adding v2 last makes it the selected vehicle, which the section-status and
            // floor-line tests act on.
            map.AddVehicle(Vehicle("v2", At(0, 2)));
            map.CreateVehicleImplement(Implement("v1"));
            map.CreateVehicleImplement(Implement("v2"));
            return map;
        }

        /// <summary>
        /// Keeps vehicle bodies, sections and floor lines; drops the alarm points.
        /// </summary>
        private static Draw[] VehicleDraws(MapaComponentMaquina map) => Render(map).Where(d => d.Mode != GL.POINTS).ToArray();

        /// <summary>
        /// Even entries of Xy are x and odd entries are y, so these average a shape's vertices into
        /// its centre.
        /// </summary>
        private static float CentreX(Draw draw) => draw.Xy.Where((_, i) => i % 2 == 0).Average();
        private static float CentreY(Draw draw) => draw.Xy.Where((_, i) => i % 2 == 1).Average();

        [Fact]
        public void Vehicles_AndTheirSections_StandWhereTheInputPutsThem()
        {
            var draws = VehicleDraws(MapWithTwoVehicles());

            Assert.Equal(new[] { Blue, Green, Green, Blue, Green, Green }, draws.Select(d => d.Color));
            var (v1, left, right, v2) = (draws[0], draws[1], draws[2], draws[3]);
            // At(0, 2) is two steps east of At(0, 0), about 20 metres, and the test allows 19 to
            // 23 between centres.
            Assert.InRange(CentreX(v2) - CentreX(v1), 19, 23);
            // Heading east: the tip points east, the implement trails west, its left section is north.
            Assert.True(v1.Xy[0] > v1.Xy[2] && v1.Xy[0] > v1.Xy[4]);
            // The implement trails 3 m behind, and the left section's centre falls 3 to 6 units
            // west of the body's centre.
            Assert.InRange(CentreX(v1) - CentreX(left), 3, 6);
            // Section offsets of -1.5 and 1.5 put their centres 3 apart, with the left one north
            // (higher y).
            Assert.InRange(CentreY(left) - CentreY(right), 2.9f, 3.1f);
        }

        [Fact]
        public void SectionTurnedOff_ChangesColour()
        {
            var map = MapWithTwoVehicles();
            // Implement 0, section 1 of the selected v2 is turned off, so only the last draw turns
            // red.
            map.SetStatusFromSectionFromSelectedVehicle(0, 1, false);

            Assert.Equal(new[] { Blue, Green, Green, Blue, Green, Red }, VehicleDraws(map).Select(d => d.Color));
            Assert.False(map.LayerVehicles.SelectedVehicle.Drawable.Implements[0].GetCurrentStatusFromSection(1));
        }

        [Fact]
        public void HiddenVehicle_IsGoneWithItsImplements_ThenBack()
        {
            var map = MapWithTwoVehicles();
            var before = VehicleDraws(map);

            map.ShowHideSpecificVehicle(new IdentidadeDispositivo("v1"), false);
            // Hiding v1 drops its body and both sections: 6 draws become 3.
            Assert.Equal(3, VehicleDraws(map).Length);

            map.ShowHideSpecificVehicle(new IdentidadeDispositivo("v1"), true);
            Assert.Equal(before.Length, VehicleDraws(map).Length);
        }

        [Fact]
        public void RemovedVehicle_IsGone_WhileTheOtherKeepsItsImplements()
        {
            var map = MapWithTwoVehicles();

            map.RemoveSpecificVehicle(new IdentidadeDispositivo("v1"));
            // A second implement for v2 adds two more sections rather than replacing the first,
            // giving four green draws after v2's body.
            map.CreateVehicleImplement(Implement("v2"));
            Assert.Equal(new[] { Blue, Green, Green, Green, Green }, VehicleDraws(map).Select(d => d.Color));

            map.RemoveSpecificVehicle(new IdentidadeDispositivo("v2"));
            // Removing the last vehicle leaves no selection and nothing drawn.
            Assert.Null(map.LayerVehicles.SelectedVehicle);
            Assert.Empty(VehicleDraws(map));
        }

        [Fact]
        public void CallsForAnUnknownDevice_ChangeNothing()
        {
            var map = MapWithTwoVehicles();
            var before = VehicleDraws(map);

            // Each call names a device with no vehicle; the draws must stay the same.
            map.CreateVehicleImplement(Implement("ghost"));
            map.ShowHideSpecificVehicle(new IdentidadeDispositivo("ghost"), false);
            map.RemoveSpecificVehicle(new IdentidadeDispositivo("ghost"));

            Assert.Equal(before.Select(d => d.Color), VehicleDraws(map).Select(d => d.Color));
        }

        [Fact]
        public void FloorLines_FollowTheSelectedVehiclesSections_AndClearAllImplementsRemovesThem()
        {
            var map = MapWithTwoVehicles();

            // The test expects two floor lines, one per section of the selected v2 only.
            map.UpdateSelectedVehicleFloorLines(true);
            var lines = VehicleDraws(map).Where(d => d.Mode == GL.LINES).ToArray();
            Assert.Equal(2, lines.Length);
            Assert.All(lines, l => Assert.Equal(Yellow, l.Color));
            // Both ends share a y, so each line runs along the east heading.
            Assert.All(lines, l => Assert.Equal(l.Xy[1], l.Xy[3], 0.01f));

            map.ClearAllImplements();
            // Clearing implements removes sections and floor lines alike, leaving the two bodies.
            Assert.Equal(new[] { Blue, Blue }, VehicleDraws(map).Select(d => d.Color));
        }

        [Fact]
        public void NavigationMode_MovesTheSelectedVehicleToTheNewestData()
        {
            var map = MapWithTwoVehicles();
            map.SetNavigationMode(true);

            // At(3) is the newest record, drawn as the last point.
            map.AddToApontamentoAlarmeResumido(new[] { Alarme(1), Alarme(3) });

            var draws = Render(map);
            var newest = draws.Where(d => d.Mode == GL.POINTS).Last();
            // The selected vehicle's body is the last blue draw.
            var selected = draws.Where(d => d.Color.Equals(Blue)).Last();
            // The body's centre lands within 0.05 of the newest point in both x and y.
            Assert.Equal(newest.Xy[0], CentreX(selected), 0.05f);
            Assert.Equal(newest.Xy[1], CentreY(selected), 0.05f);
        }
    }
}
