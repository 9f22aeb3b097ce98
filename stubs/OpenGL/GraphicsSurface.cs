// Stand-in for Solribex.OpenGL's GraphicsSurface: a Xamarin.Forms View whose host (the platform's GL
// surface renderer) calls these hooks; the surface asks its host for a new frame through RenderRequested.
using System;
using Xamarin.Forms;

namespace Solribex.OpenGL
{
    public class GraphicsSurface : View
    {
        /// <summary>Raised when the surface wants its host to render a new frame.</summary>
        public event EventHandler RenderRequested;

        public virtual void OnInit() { }

        public virtual void OnRender(float deltaTime) { }

        public virtual void OnResize(float width, float height) { }

        public virtual void OnDrag(float dx, float dy) { }

        public virtual void OnZoom(float zoom) { }

        public void RequestRender() => RenderRequested?.Invoke(this, EventArgs.Empty);
    }
}
