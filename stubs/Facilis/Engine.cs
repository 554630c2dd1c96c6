// A plain stand-in for the Facilis engine, which cannot be had: scenes, widgets and fonts that draw
// through the console render system.
using System;
using System.Collections.Generic;

namespace Facilis.Graphics.Engine
{
    public delegate void OnInitialiseDelegate();

    public class GraphicsEngine
    {
        public RenderSystem Initialise( string renderSystemName )
        {
            _renderSystem = new RenderSystem( renderSystemName );
            return _renderSystem;
        }

        public RenderSystem RenderSystem
        {
            get { return _renderSystem; }
        }

        public List<Window> RenderTargets = new List<Window>();
        public List<Scene> Scenes = new List<Scene>();

        public event OnInitialiseDelegate OnInitialise;

        public int FramesPerSecond { get; internal set; }

        /// <summary>
        /// Seconds since the last frame.
        /// </summary>
        public double Deltatime { get; internal set; }

        /// <summary>
        /// Raises OnInitialise the first time the rendering loop starts.
        /// </summary>
        internal void Start()
        {
            if( !_started && OnInitialise != null )
                OnInitialise();
            _started = true;
        }

        private RenderSystem _renderSystem = null;
        private bool _started = false;
    }

    /// <summary>
    /// What a scene draws, as an underlay or an overlay.
    /// </summary>
    public class Renderable : IDisposable
    {
        public virtual void Render( RenderSystem renderSystem )
        {
        }

        public virtual void Dispose()
        {
        }
    }

    public class Scene
    {
        public Color ClearColor;
        public bool Lighting;
        public List<Renderable> Overlays = new List<Renderable>();
        public List<Renderable> Underlays = new List<Renderable>();

        /// <summary>
        /// Clears to ClearColor, then draws the underlays and the overlays in list order.
        /// </summary>
        internal void Render( RenderSystem renderSystem )
        {
            renderSystem.DrawQuad( new Vector2( 0.0f, 0.0f ), new Vector2( 1.0f, 1.0f ), ClearColor, null );
            foreach( Renderable underlay in Underlays )
                underlay.Render( renderSystem );
            foreach( Renderable overlay in Overlays )
                overlay.Render( renderSystem );
        }
    }

    public class BasicScene : Scene
    {
    }

    public class Font
    {
        public Font( string name, int size )
        {
            Singleton<Logger>.Instance.Log( "Font " + name + " " + size );
        }
    }
}

namespace Facilis.Graphics.Engine.UI
{
    public class Widget : Renderable
    {
        public Widget( Vector2 position, Vector2 size )
        {
            Position = position;
        }

        public Vector2 Position;
    }

    public class LabelWidget : Widget
    {
        public LabelWidget( Vector2 position, Vector2 size, Font font ) : base( position, size )
        {
            _font = font;
        }

        public string Text = "";

        public override void Render( RenderSystem renderSystem )
        {
            renderSystem.DrawText( _font, Position, Text );
        }

        private Font _font = null;
    }
}
