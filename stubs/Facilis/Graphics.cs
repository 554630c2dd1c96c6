// A plain stand-in for the Facilis engine, which cannot be had: the window is the console, where
// one character stands for 10 x 20 pixels.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

using Facilis.Graphics.Engine;

namespace Facilis.Graphics
{
    public delegate void OnRenderingFrame();

    public class RenderSystem : IDisposable
    {
        internal RenderSystem( string name )
        {
            Singleton<Logger>.Instance.Log( "Render system " + name + " started" );
        }

        public event OnRenderingFrame OnRenderingFrame;

        public Window CreateWindow( int width, int height, int bitsPerPixel, bool fullscreen )
        {
            _window = new Window();
            _grid = new char[ height / 20, width / 10 ];
            Singleton<Logger>.Instance.Log( "Window " + width + "x" + height + " in " + _grid.GetLength( 1 ) + "x" + _grid.GetLength( 0 ) + " characters" );
            return _window;
        }

        public Texture CreateTexture( string path )
        {
            Singleton<Logger>.Instance.Log( "Texture " + path + " loaded, " + File.ReadAllBytes( path ).Length + " bytes" );
            return new Texture();
        }

        /// <summary>
        /// Fills a rectangle given in fractions of the window, clipped to it: '#' with a texture,
        /// otherwise a shade of the colour's brightness.
        /// </summary>
        public void DrawQuad( Vector2 position, Vector2 size, Color color, Texture texture )
        {
            float brightness = Math.Clamp( ( color.Red + color.Green + color.Blue ) / 3.0f, 0.0f, 1.0f );
            char shade = texture != null ? '#' : Shades[ (int)( brightness * ( Shades.Length - 1 ) ) ];
            int rows = _grid.GetLength( 0 );
            int columns = _grid.GetLength( 1 );
            for( int row = Math.Max( 0, Round( position.Y * rows ) ); row < Math.Min( rows, Round( ( position.Y + size.Y ) * rows ) ); row++ )
            {
                for( int column = Math.Max( 0, Round( position.X * columns ) ); column < Math.Min( columns, Round( ( position.X + size.X ) * columns ) ); column++ )
                    _grid[ row, column ] = shade;
            }
        }

        public void DrawText( Font font, Vector2 position, string text )
        {
            int row = Round( position.Y * _grid.GetLength( 0 ) );
            int column = Round( position.X * _grid.GetLength( 1 ) );
            for( int i = 0; i < text.Length; i++ )
            {
                if( row >= 0 && row < _grid.GetLength( 0 ) && column + i >= 0 && column + i < _grid.GetLength( 1 ) )
                    _grid[ row, column + i ] = text[ i ];
            }
        }

        /// <summary>
        /// Initialises the engine on the first start, then draws frames near 30 a second until the
        /// window is closed.
        /// </summary>
        public void StartRenderingLoop()
        {
            GraphicsEngine engine = Singleton<GraphicsEngine>.Instance;
            Stopwatch clock = Stopwatch.StartNew();
            engine.Start();

            while( _window.Open )
            {
                engine.Deltatime = clock.Elapsed.TotalSeconds;
                engine.FramesPerSecond = (int)Math.Round( 1.0 / engine.Deltatime );
                clock.Restart();

                if( OnRenderingFrame != null )
                    OnRenderingFrame();

                foreach( Scene scene in engine.Scenes )
                    scene.Render( this );
                Present();

                Thread.Sleep( 30 );
            }
        }

        public void Dispose()
        {
            Singleton<Logger>.Instance.Log( "Render system stopped" );
            Console.WriteLine();
        }

        /// <summary>
        /// Writes the grid from the console's top-left corner and the window's text as its title.
        /// </summary>
        private void Present()
        {
            StringBuilder screen = new StringBuilder( "\x1b]2;" + _window.Text + "\x07\x1b[H" );
            for( int row = 0; row < _grid.GetLength( 0 ); row++ )
            {
                for( int column = 0; column < _grid.GetLength( 1 ); column++ )
                    screen.Append( _grid[ row, column ] );
                if( row < _grid.GetLength( 0 ) - 1 )
                    screen.Append( '\n' );
            }
            Console.Write( screen );
        }

        private static int Round( float value )
        {
            return (int)Math.Round( value );
        }

        private const string Shades = " .:-=+*%@";

        private Window _window = null;
        private char[,] _grid = null;
    }

    public class Window : IDisposable
    {
        public string Text = "";
        public List<Viewport> Viewports = new List<Viewport>();

        public bool MouseCursorVisible
        {
            set { Console.CursorVisible = value; }
        }

        public void Show()
        {
            Open = true;
        }

        /// <summary>
        /// The rendering loop ends after the current frame.
        /// </summary>
        public void Close()
        {
            Open = false;
        }

        public void Dispose()
        {
            Console.CursorVisible = true;
        }

        internal bool Open = false;
    }

    public class Viewport
    {
        public Viewport( float left, float right, float top, float bottom )
        {
        }
    }

    public class Texture
    {
    }
}
