/*
 * Builds the shared inputs for the map tests: sensor identities, colours, legends, sensor
 * readings, positions and squares near one corner, and a map sized for drawing. Render and Trace
 * route a frame's GL calls into a StringWriter and split the text into lines. ReadDraws walks
 * those lines in order. It keeps the last colour and vertex array it saw and attaches them to each
 * DrawArrays line, so every Draw reflects the state set just before it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Solribex.Maquina.Mensagens;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.OpenGL;
using Solribex.OpenGL.OpenGLES;
using Solribex.Presentation.View.Components.Maquina.Legendas;
using Solribex.Presentation.View.Components.Maquina.MapaShape;

// The GL trace is one static writer, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>One drawing call read back from the GL trace: its mode, colour and surface coordinates.</summary>
    public record Draw(int Mode, Color Color, float[] Xy);

    public static class Fixtures
    {
        public static readonly IdentidadeSensor Dose = new IdentidadeSensor("dose");
        public static readonly IdentidadeSensor Speed = new IdentidadeSensor("speed");
        public static readonly Color Blue = new Color(0, 0, 1), Red = new Color(1, 0, 0), Green = new Color(0, 1, 0);

        /// <summary>Blue below 25, red from 75, over 4 bands of 0..100.</summary>
        public static LegendaExample BlueToRed => new LegendaExample(Blue, Red, 0, 100, 4, true);
        /// <summary>
        /// Both ends are green, so every value maps to green whatever band it falls in, which is
        /// what the recolouring tests check for.
        /// </summary>
        public static LegendaExample AllGreen => new LegendaExample(Green, Green, 0, 100, 2, true);

        public static IdentidadeDispositivoAplicando Device(string name) => new IdentidadeDispositivoAplicando(name);
        /// <summary>
        /// The device name set here is the identity the MapLayerTests use to pick which device's
        /// layer a batch belongs to.
        /// </summary>
        public static IdentidadeTelemetria Of(string device) => new IdentidadeTelemetria { IdentidadeDispositivoAplicando = Device(device) };

        /// <summary>
        /// Dose is always first and speed second; the sensor-index checks in MapLayerTests expect 0
        /// for Dose and 1 for Speed because of this order.
        /// </summary>
        public static List<ValorSensor> Values(float dose, float speed)
            => new List<ValorSensor> { new ValorSensor { IdentidadeSensor = Dose, Valor = dose }, new ValorSensor { IdentidadeSensor = Speed, Valor = speed } };

        /// <summary>A position north and east of the field's corner, in steps of about 10 metres.</summary>
        public static Position2D At(double north, double east) => new Position2D(-22 + north * 0.0001, -47 + east * 0.0001);
        /// <summary>
        /// Puts the point on the diagonal, the same number of steps north and east.
        /// </summary>
        public static Position2D At(double step) => At(step, step);

        /// <summary>
        /// The square is half a step wide with its south-west corner at At(step). For example,
        /// Square(1) spans At(1, 1) to At(1.5, 1.5), so squares at consecutive whole steps never
        /// overlap.
        /// </summary>
        public static GeoPolygon2D Square(double step)
        {
            var outline = new GeoPolyLine2D(At(step, step), At(step, step + 0.5), At(step + 0.5, step + 0.5), At(step + 0.5, step));
            return new GeoPolygon2D(ref outline);
        }

        /// <summary>
        /// OnInit and a fixed 800 by 600 size come before any render, so every test reads its
        /// coordinates off the same surface.
        /// </summary>
        public static MapaComponentMaquina NewMap()
        {
            var map = new MapaComponentMaquina();
            map.OnInit();
            map.OnResize(800, 600);
            return map;
        }

        /// <summary>Renders one frame with the GL trace on and returns its draws.</summary>
        public static List<Draw> Render(GraphicsSurface surface) => ReadDraws(Trace(() => surface.OnRender(0.016f)));

        /// <summary>
        /// The finally clears GL.Trace even if the action throws, so later tests never write into a
        /// stale writer. Empty lines are dropped, but a trailing '\r' stays on each line for
        /// ReadDraws to trim.
        /// </summary>
        public static string[] Trace(Action action)
        {
            var trace = new StringWriter();
            GL.Trace = trace;
            try { action(); }
            finally { GL.Trace = null; }
            return trace.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }

        private static List<Draw> ReadDraws(string[] lines)
        {
            var draws = new List<Draw>();
            var color = default(Color);
            // xy stays null until the first VertexPointer line, so a draw traced before any vertex
            // pointer is recorded with a null Xy.
            float[] xy = null;
            foreach (var line in lines)
            {
                // Keeps the text after the first '(' with the closing ')' and any '\r' trimmed.
                // For example, "GL.DrawArrays(4, 0, 36)" gives "4, 0, 36".
                var arguments = line.Substring(line.IndexOf('(') + 1).TrimEnd(')', '\r');
                // Splits on commas, spaces and brackets and parses with the invariant culture, so
                // '.' is the decimal mark on every machine.
                float[] Numbers(string text) => text.Split(new[] { ',', ' ', '[', ']' }, StringSplitOptions.RemoveEmptyEntries)
                                                    .Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                // For a VertexPointer line, the first number is dropped and the rest are kept as
                // x,y pairs. A DrawArrays line takes its first number as the mode.
                if (line.StartsWith("GL.Color4f"))
                {
                    var c = Numbers(arguments);
                    color = new Color(c[0], c[1], c[2], c[3]);
                }
                else if (line.StartsWith("GL.VertexPointer"))
                    xy = Numbers(arguments).Skip(1).ToArray();
                else if (line.StartsWith("GL.DrawArrays"))
                    draws.Add(new Draw((int)Numbers(arguments)[0], color, xy));
            }
            return draws;
        }
    }
}
