// Stand-in for Solribex.OpenGL's renderer: camera and transform math for real (System.Numerics);
// meshes, shaders and textures hand their work to the GL stand-in.
using System.Numerics;
using Solribex.OpenGL.OpenGLES;

namespace Solribex.OpenGL.Renderer
{
    public class Transform
    {
        public Vector3 Position;
        public Quaternion Rotation = Quaternion.Identity;

        public Matrix4x4 Matrix => Matrix4x4.CreateFromQuaternion(Rotation) * Matrix4x4.CreateTranslation(Position);

        public Transform Clone() => (Transform)MemberwiseClone();

        /// <summary>This transform placed under a parent: rotated, then moved, by the parent.</summary>
        public Transform Apply(Transform parent)
            => new Transform
            {
                Position = Vector3.Transform(Position, parent.Rotation) + parent.Position,
                Rotation = Quaternion.Concatenate(Rotation, parent.Rotation)
            };

        /// <summary>Turns the transform so that its forward axis (-Z) points at the target.</summary>
        public void LookAt(Vector3 target, Vector3 up)
            => Rotation = Quaternion.CreateFromRotationMatrix(Matrix4x4.CreateWorld(Vector3.Zero, Vector3.Normalize(target - Position), up));
    }

    public abstract class Camera
    {
        public Transform Transform { get; set; } = new Transform();

        protected abstract Matrix4x4 Projection { get; }

        public Matrix4x4 GetProjectionViewMatrix()
        {
            Matrix4x4.Invert(Transform.Matrix, out var view);
            return view * Projection;
        }
    }

    public class PerspectiveCamera : Camera
    {
        public PerspectiveCamera(float fieldOfView, float aspectRatio, float near, float far)
        {
            Projection = Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, near, far);
        }

        protected override Matrix4x4 Projection { get; }
    }

    public class Mesh
    {
        /// <summary>Floats a vertex: position (3), normal (3), texture coordinate (2).</summary>
        public const int VertexSize = 8;

        private readonly int buffer;
        private readonly int vertexCount;
        private readonly int[] indices;

        public Mesh(float[] vertices, int[] indices)
        {
            buffer = GL.BufferData(vertices);
            vertexCount = vertices.Length / VertexSize;
            this.indices = indices;
        }

        public void Bind() => GL.BindBuffer(buffer);

        /// <summary>Draws the triangles by index, or the vertices as they come when there is no index.</summary>
        public void Draw()
        {
            if (indices.Length == 0)
                GL.DrawArrays(GL.TRIANGLES, 0, vertexCount);
            else
                GL.DrawElements(GL.TRIANGLES, indices);
        }
    }

    public class Shader
    {
        private readonly int program;

        public Shader(string vertexSource, string fragmentSource)
        {
            program = GL.CreateProgram(vertexSource, fragmentSource);
        }

        public void Bind() => GL.UseProgram(program);
        public void SetMatrix4f(string name, Matrix4x4 value) => GL.Uniform(program, name, value);
        public void SetVector3f(string name, Vector3 value) => GL.Uniform(program, name, value);
        public void SetVector4f(string name, Vector4 value) => GL.Uniform(program, name, value);
        public void SetInteger(string name, int value) => GL.Uniform(program, name, value);
    }

    public class TextureSampling
    {
        public bool Linear { get; private set; }

        public static TextureSampling Smooth() => new TextureSampling { Linear = true };
    }

    public class Texture
    {
        private int handle;

        public static Texture CreateTexture2D(Image image, TextureSampling sampling)
            => new Texture { handle = GL.TexImage2D(image.Width, image.Height, image.Pixels, sampling.Linear) };

        public void Bind(int unit) => GL.BindTexture(unit, handle);
    }
}
