// Stand-in for Solribex.OpenGL's utilities: the image, plane and material types, and the loader that
// reads shaders and Wavefront OBJ/MTL models from embedded resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using Solribex.OpenGL.Infraestrutura.CjClutter;
using Solribex.OpenGL.Infraestrutura.CjClutter.Formats;
using Solribex.OpenGL.Renderer;

namespace Solribex
{
    /// <summary>RGBA pixels, row by row.</summary>
    public class Image
    {
        public Image(int width, int height, Vector4 fill)
        {
            Width = width;
            Height = height;
            Pixels = Enumerable.Repeat(fill, width * height).ToArray();
        }

        public int Width { get; }
        public int Height { get; }
        public Vector4[] Pixels { get; }
    }
}

namespace Solribex.OpenGL.Infraestrutura.CjClutter
{
    public class PhongMaterial
    {
        public Vector3 Diffuse { get; set; }
    }
}

namespace Solribex.OpenGL.Infraestrutura.CjClutter.Formats
{
    /// <summary>Reads v, vn, vt, f and usemtl of an OBJ file, and newmtl and Kd of its MTL file.</summary>
    public static class ObjWavefront
    {
        public static List<Tuple<Mesh, PhongMaterial>> Read(string obj, string mtl)
        {
            var materials = new Dictionary<string, PhongMaterial>();
            PhongMaterial material = null;
            foreach (var line in Lines(mtl))
            {
                if (line[0] == "newmtl")
                    materials[line[1]] = material = new PhongMaterial();
                else if (line[0] == "Kd")
                    material.Diffuse = new Vector3(Number(line[1]), Number(line[2]), Number(line[3]));
            }

            var positions = new List<float[]>();
            var normals = new List<float[]>();
            var textureCoordinates = new List<float[]>();
            var vertices = new Dictionary<string, List<float>>();
            List<float> current = null;
            foreach (var line in Lines(obj))
            {
                switch (line[0])
                {
                    case "v": positions.Add(line.Skip(1).Take(3).Select(Number).ToArray()); break;
                    case "vn": normals.Add(line.Skip(1).Take(3).Select(Number).ToArray()); break;
                    case "vt": textureCoordinates.Add(line.Skip(1).Take(2).Select(Number).ToArray()); break;
                    case "usemtl":
                        if (!vertices.TryGetValue(line[1], out current))
                            vertices[line[1]] = current = new List<float>();
                        break;
                    case "f":
                        // A face of n corners is cut into n - 2 triangles around its first corner.
                        for (var corner = 2; corner + 1 < line.Length; corner++)
                            foreach (var reference in new[] { line[1], line[corner], line[corner + 1] })
                            {
                                var index = reference.Split('/');
                                current.AddRange(positions[int.Parse(index[0]) - 1]);
                                current.AddRange(Lookup(normals, index, 2, 3));
                                current.AddRange(Lookup(textureCoordinates, index, 1, 2));
                            }
                        break;
                }
            }

            return vertices.Select(v => Tuple.Create(new Mesh(v.Value.ToArray(), new int[0]), materials[v.Key])).ToList();
        }

        private static float[] Lookup(List<float[]> values, string[] index, int slot, int size)
            => index.Length > slot && index[slot] != "" ? values[int.Parse(index[slot]) - 1] : new float[size];

        private static float Number(string text) => float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);

        private static IEnumerable<string[]> Lines(string text)
            => text.Split('\n')
                   .Select(l => l.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries))
                   .Where(l => l.Length > 0 && !l[0].StartsWith("#"));
    }
}

namespace Solribex.OpenGL.Util
{
    public class ResourceLoader
    {
        public Shader LoadShader(Assembly assembly, string vertexShaderName, string fragmentShaderName)
            => new Shader(Read(assembly, vertexShaderName), Read(assembly, fragmentShaderName));

        /// <summary>One mesh for each material the model uses, with that material.</summary>
        public List<Tuple<Mesh, PhongMaterial>> LoadObjWavefront(Assembly assembly, string prefix, string objName, string mtlName)
            => ObjWavefront.Read(Read(assembly, prefix + "." + objName), Read(assembly, prefix + "." + mtlName));

        private static string Read(Assembly assembly, string name)
        {
            using (var stream = assembly.GetManifestResourceStream(name) ?? throw new FileNotFoundException("No embedded resource " + name))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }

    public static class Primitive
    {
        /// <summary>A flat ground on XZ, centred on the origin, as triangles of Mesh vertices facing up.</summary>
        public static float[] Plane(float width, float depth, int divisions)
        {
            var vertices = new List<float>();
            for (var i = 0; i < divisions; i++)
                for (var j = 0; j < divisions; j++)
                    foreach (var (u, v) in new[] { (i, j), (i + 1, j), (i + 1, j + 1), (i, j), (i + 1, j + 1), (i, j + 1) })
                    {
                        float s = (float)u / divisions, t = (float)v / divisions;
                        vertices.AddRange(new[] { (s - 0.5f) * width, 0, (t - 0.5f) * depth, 0, 1, 0, s, t });
                    }
            return vertices.ToArray();
        }
    }
}
