/*
 * Renders a 3D scene of a tractor model with its parts, loaded from embedded OBJ and MTL
 * resources, standing on a ground plane, seen through a perspective camera that orbits the origin.
 * OnInit sets GL state, loads the shader, meshes and texture, and calls OnResize to build the
 * camera, so it must run before OnRender, which uses all of them. Drag gestures update the yaw and
 * pitch kept in ax and ay and rebuild the cameraPivot rotation. OnRender applies that rotation to
 * the camera only for the current frame. Zoom gestures scale the camera's distance along Z.
 * Changes to the bindable Vehicle property only write a debug message.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando;
using Solribex.OpenGL;
using Solribex.OpenGL.Infraestrutura.CjClutter;
using Solribex.OpenGL.OpenGLES;
using Solribex.OpenGL.Renderer;
using Solribex.OpenGL.Util;
using Xamarin.Forms;

namespace Solribex.Presentation.View.Components.Maquina
{
    public class Map3D : GraphicsSurface
    {
        public static readonly BindableProperty VehicleProperty =
             BindableProperty.Create("Vehicle", typeof(DispositivoTrabalhando), typeof(Map3D), default(DispositivoTrabalhando), BindingMode.TwoWay, null,
                                     VehiclePropertyChanged);

        private readonly ResourceLoader loader;
        private float ax;
        /// <summary>
        /// Pitch in radians, starting at 0.4; OnDrag keeps it between 0.05 and π/2.
        /// </summary>
        private float ay = 0.4f;
        private Camera camera;
        private Transform cameraPivot = new Transform();
        private Mesh groundMesh;
        private Shader shaderPhog;

        private List<Tuple<Mesh, PhongMaterial>> tractor;
        private Texture whiteTexture;
        /// <summary>
        /// Camera distance from the origin along Z, changed by multiplying with each zoom factor.
        /// </summary>
        private float zoom = 10;

        public Map3D()
        {
            loader = new ResourceLoader();
        }

        /// <summary>
        /// Only checks the type of the bindable and logs; the scene is not changed when Vehicle
        /// changes.
        /// </summary>
        private static void VehiclePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var map3D = bindable as Map3D;
            if (map3D == null)
                return;

            System.Diagnostics.Debug.WriteLine("Propriedade atualizada");
        }

        public DispositivoTrabalhando Vehicle
        {
            get { return (DispositivoTrabalhando) GetValue(VehicleProperty); }
            set { SetValue(VehicleProperty, value); }
        }

        public override void OnRender(float deltaTime)
        {
            GL.ClearColor(0.3f,0.3f,0.3f,1f);
            GL.Clear(GL.COLOR_BUFFER_BIT | GL.DEPTH_BUFFER_BIT);

            // The transform is saved because the pivot is composed onto it for this frame only;
            // without the restore at the end of the method the rotation would build up on every
            // frame.
            var oldTransform = camera.Transform.Clone();
            camera.Transform = camera.Transform.Apply(cameraPivot);

            shaderPhog.Bind();
            var projView = camera.GetProjectionViewMatrix();
            shaderPhog.SetMatrix4f("projectionView", projView);
            shaderPhog.SetVector3f("lightPos", new Vector3(5.2f, 1, 2));

            // Zero yaw, pitch and roll give the identity matrix, so the tractor is drawn at the
            // origin without rotation.
            var model = Matrix4x4.CreateFromYawPitchRoll(0f, 0f, 0f);
            shaderPhog.SetMatrix4f("model", model);
            // The difuseMap sampler reads texture unit 0, which gets the plain white 32x32 texture
            // bound just below.
            shaderPhog.SetInteger("difuseMap", 0);
            whiteTexture.Bind(0);

            // Each tractor part is a mesh paired with its material; only the material's diffuse
            // color is sent, with alpha forced to 1.
            for(int i = 0; i < tractor.Count; i++)
            {
                shaderPhog.SetVector4f("difuseColor", new Vector4(tractor[i].Item2.Diffuse, 1));
                tractor[i].Item1.Bind();
                tractor[i].Item1.Draw();
            }

            // The model matrix is reset to identity after the tractor parts, and the ground is
            // drawn in plain white.
            shaderPhog.SetMatrix4f("model", Matrix4x4.CreateTranslation(new Vector3(0f, 0f, 0f)));
            shaderPhog.SetVector4f("difuseColor", new Vector4(1, 1, 1, 1));
            groundMesh.Bind();
            groundMesh.Draw();


            camera.Transform = oldTransform;
        }

        public override void OnInit()
        {
            GL.Enable(GL.DEPTH_TEST);

            GL.Enable(GL.BLEND);

            GL.BlendFunc(GL.SRC_ALPHA, GL.ONE_MINUS_SRC_ALPHA);


            GL.LineWidth(10);

            shaderPhog = loader.LoadShader(typeof(Map3D).Assembly,
                                           "Solribex.Presentation.View.Components.Maquina.Resources.phog.vs",
                                           "Solribex.Presentation.View.Components.Maquina.Resources.phog.fs");

            tractor = loader.LoadObjWavefront(typeof(Map3D).Assembly, "Solribex.Presentation.View.Components.Maquina.Resources",
                                              "Trator.obj", "Trator.mtl");

            groundMesh = new Mesh(Primitive.Plane(200, 200, 10), new int[0]);
            whiteTexture = Texture.CreateTexture2D(new Image(32, 32, new Vector4(1, 1, 1, 1)), TextureSampling.Smooth());
            
            // Creates the first camera with a 1:1 aspect ratio; without this call OnRender would
            // find camera null until the first real resize.
            OnResize(1, 1);
        }

        public override void OnDrag(float dx, float dy)
        {
            // For example, a vertical drag of 50 gives ay += 0.5 radians.
            var dragScale = 0.01f;
            ax += dx * dragScale;
            ay += dy * dragScale;

            // The pitch is clamped to the range 0.05 to π/2 radians.
            ay = Math.Max(ay, 0.05f);
            ay = Math.Min(ay, (float) (Math.PI / 2));

            cameraPivot.Rotation = Quaternion.CreateFromYawPitchRoll(-ax, -ay, 0f);
        }

        public override void OnResize(float width, float height)
        {
            // A new camera is built on each resize with a 45° field of view, a near plane of 1 and
            // a far plane of 100, and it is then placed again from the saved zoom distance.
            camera = new PerspectiveCamera((float) Math.PI / 4, width / height, 1f, 100f);
            
            cameraPivot.Rotation = Quaternion.CreateFromYawPitchRoll(-ax, -ay, 0f);
            camera.Transform.Position.Z = zoom;
            camera.Transform.Position.Y = 0f;

            camera.Transform.LookAt(new Vector3(0, 0, 0), new Vector3(0, 1, 0));
        }

        public override void OnZoom(float zoom)
        {
            // Zooming is multiplicative and has no bounds: a factor of 0.5 at distance 10 gives 5.
            this.zoom *= zoom;
            camera.Transform.Position.Z = this.zoom;
        }
    }
}
