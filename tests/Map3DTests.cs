/*
 * Renders Map3D with the GL trace on and checks the order of colours and draws, how drag and zoom
 * change the projectionView uniform, and that Vehicle is backed by a bindable property.
 * ProjectionView compares the uniform's traced text before and after an input, so any change in
 * the camera shows up as a different string.
 */
using System.Linq;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.Presentation.View.Components.Maquina;
using static Tests.Fixtures;

namespace Tests
{
    public class Map3DTests
    {
        private static Map3D NewMap3D()
        {
            var map3D = new Map3D();
            map3D.OnInit();
            map3D.OnResize(800, 600);
            return map3D;
        }

        /// <summary>
        /// Single throws unless the frame sets projectionView exactly once.
        /// </summary>
        private static string ProjectionView(Map3D map3D)
            => Trace(() => map3D.OnRender(0.016f)).Single(l => l.Contains("projectionView"));

        [Fact]
        public void Render_DrawsTheModelInItsDiffuseColour_ThenTheGroundInWhite()
        {
            var frame = Trace(() => NewMap3D().OnRender(0.016f));

            // Keeps only the diffuse-colour lines and DrawArrays lines, cut to start at the
            // uniform name or "GL.", so the expected array reads as colour-then-draw pairs in
            // frame order.
            var colours = frame.Where(l => l.Contains("difuseColor") || l.StartsWith("GL.DrawArrays"))
                               .Select(l => l.Substring(l.IndexOf(l.Contains("difuseColor") ? "difuseColor" : "GL."))).ToArray();
            // Mode 4 is GL_TRIANGLES: 36 vertices for the grey model, then 600 for the white
            // ground.
            Assert.Equal(new[]
            {
                "difuseColor, <0.8, 0.8, 0.8, 1>)", "GL.DrawArrays(4, 0, 36)",
                "difuseColor, <1, 1, 1, 1>)", "GL.DrawArrays(4, 0, 600)"
            }, colours);
            Assert.Contains(frame, l => l.Contains("projectionView"));
        }

        [Fact]
        public void Drag_OrbitsTheCamera_AndThePitchStopsAtItsBound()
        {
            var map3D = NewMap3D();
            var start = ProjectionView(map3D);

            map3D.OnDrag(30, 0);
            Assert.NotEqual(start, ProjectionView(map3D));

            map3D.OnDrag(0, 1000);
            var top = ProjectionView(map3D);
            // A second large upward drag leaves the matrix text identical to the first, which is
            // how the test sees the pitch clamp.
            map3D.OnDrag(0, 1000);
            Assert.Equal(top, ProjectionView(map3D));
        }

        [Fact]
        public void Zoom_MovesTheCameraByItsFactor()
        {
            var map3D = NewMap3D();
            // The origin's depth from the camera is the projectionView's last entry: the camera's distance.
            float Distance() => float.Parse(ProjectionView(map3D).Split("M44:")[1].Split('}')[0], System.Globalization.CultureInfo.InvariantCulture);
            // The camera starts at a distance of 10, and OnZoom(0.5f) halves it to 5. The zoom
            // argument multiplies the distance; it does not add to it.
            Assert.Equal(10, Distance(), 4);

            map3D.OnZoom(0.5f);
            Assert.Equal(5, Distance(), 4);
        }

        [Fact]
        public void SettingVehicle_UpdatesTheBoundProperty()
        {
            var map3D = new Map3D();
            var vehicle = new DispositivoTrabalhando();

            map3D.Vehicle = vehicle;

            // The setter stores through VehicleProperty, so GetValue returns the very instance
            // assigned.
            Assert.Same(vehicle, map3D.GetValue(Map3D.VehicleProperty));
        }
    }
}
