// Stand-in for the device's OpenGL ES (the renderer is not rebuilt here): it draws nothing. While a
// TextWriter is set on Trace, it writes one line per call with the call's arguments.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;

namespace Solribex.OpenGL.OpenGLES
{
    public static class GL
    {
        public const int POINTS = 0x0, LINES = 0x1, LINE_LOOP = 0x2, TRIANGLES = 0x4, TRIANGLE_FAN = 0x6;
        public const int DEPTH_BUFFER_BIT = 0x100, COLOR_BUFFER_BIT = 0x4000;
        public const int SRC_ALPHA = 0x302, ONE_MINUS_SRC_ALPHA = 0x303, DEPTH_TEST = 0xB71, BLEND = 0xBE2;

        private static int lastHandle;

        public static TextWriter Trace { get; set; }

        public static void ClearColor(float r, float g, float b, float a) => Call(nameof(ClearColor), r, g, b, a);
        public static void Clear(int mask) => Call(nameof(Clear), mask);
        public static void Enable(int capability) => Call(nameof(Enable), capability);
        public static void BlendFunc(int source, int destination) => Call(nameof(BlendFunc), source, destination);
        public static void LineWidth(float width) => Call(nameof(LineWidth), width);
        public static void PointSize(float size) => Call(nameof(PointSize), size);
        public static void Color4f(float r, float g, float b, float a) => Call(nameof(Color4f), r, g, b, a);
        public static void LoadMatrix(Matrix4x4 matrix) => Call(nameof(LoadMatrix), matrix);
        public static void VertexPointer(int size, float[] vertices) => Call(nameof(VertexPointer), size, vertices);
        public static void DrawArrays(int mode, int first, int count) => Call(nameof(DrawArrays), mode, first, count);
        public static void DrawElements(int mode, int[] indices) => Call(nameof(DrawElements), mode, indices);
        /// <summary>
        /// Any two strings give a new program number here, because nothing is compiled or linked,
        /// whereas in OpenGL ES a shader source that does not compile leaves a program that fails
        /// to link.
        /// </summary>
        public static int CreateProgram(string vertexSource, string fragmentSource) => Handle(nameof(CreateProgram), vertexSource, fragmentSource);
        public static void UseProgram(int program) => Call(nameof(UseProgram), program);
        public static void Uniform(int program, string name, object value) => Call(nameof(Uniform), program, name, value);
        public static int BufferData(float[] data) => Handle(nameof(BufferData), data);
        public static void BindBuffer(int buffer) => Call(nameof(BindBuffer), buffer);
        public static int TexImage2D(int width, int height, Vector4[] pixels, bool linear) => Handle(nameof(TexImage2D), width, height, pixels, linear);
        public static void BindTexture(int unit, int texture) => Call(nameof(BindTexture), unit, texture);

        private static int Handle(string name, params object[] arguments)
        {
            Call(name, arguments);
            // Programs, buffers and textures all take their numbers from this one counter, which
            // starts at 1, so no two objects share a number whatever their kind; OpenGL ES keeps
            // separate name spaces for buffers, for textures and for programs, and uses 0 to mean
            // no object.
            return ++lastHandle;
        }

        private static void Call(string name, params object[] arguments)
            => Trace?.WriteLine($"GL.{name}({string.Join(", ", arguments.Select(Format))})");

        private static string Format(object argument)
        {
            switch (argument)
            {
                case float[] values when values.Length <= 32:
                    return "[" + string.Join(" ", values.Select(v => v.ToString("0.##", CultureInfo.InvariantCulture))) + "]";
                case Array values:
                    return $"{values.GetType().GetElementType().Name}[{values.Length}]";
                case string text when text.Length > 40:
                    return $"<source of {text.Length} chars>";
                case IFormattable value:
                    return value.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return argument.ToString();
            }
        }
    }
}
