/*
 * Runs a falling-block puzzle on the Facilis engine. Main starts the logger, and the Program
 * constructor reads Netromino.cfg into static system names. Run then reaches the RenderManager
 * singleton, whose constructor uses RenderSystemName, so the config must be read before that
 * singleton is first created. RenderManager builds the window, and once the engine reports
 * initialisation it builds the scene, play area, first piece, background and EventManager. It then
 * moves the current piece on request; LowerTetromino locks a piece that can't fall, clears full
 * rows, shortens the EventManager timer interval and spawns the next piece.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Facilis;
using Netromino.Backgrounds;

namespace Netromino
{
    /// <summary>
    /// A mutable value type, so reading a Position property yields a copy; any change must be
    /// assigned back to the property to take effect.
    /// </summary>
    public struct IntVector
    {
        public IntVector( int x, int y )
        {
            X = x;
            Y = y;
        }

        public int X;
        public int Y;

        public override string ToString()
        {
            // Space-separated components, e.g. X=3, Y=7 gives "3 7".
            return X + " " + Y;
        }
    }

    /// <summary>
    /// Signature of the OnLoop event, raised once per rendered frame after the frame's timing
    /// values are cached.
    /// </summary>
    public delegate void OnLoopDelegate();

    internal class RenderManager : Singleton<RenderManager>, IDisposable
    {
        /// <summary>
        /// Creates the render system named by the config, hooks the per-frame handler and registers
        /// the window as a render target; scene content is deferred to Instance_OnInitialise.
        /// </summary>
        public RenderManager()
        {
            _renderSystem = Singleton<Facilis.Graphics.Engine.GraphicsEngine>.Instance.Initialise( Program.RenderSystemName );
            _renderSystem.OnRenderingFrame += new Facilis.Graphics.OnRenderingFrame( OnRenderingFrame );

            _window = _renderSystem.CreateWindow( 800, 600, 32, false );
            _window.Text = ".Netromino";
            _window.Show();
            _window.MouseCursorVisible = false;

            Singleton<Facilis.Graphics.Engine.GraphicsEngine>.Instance.RenderTargets.Add( _window );

            Singleton<Facilis.Graphics.Engine.GraphicsEngine>.Instance.OnInitialise += new Facilis.Graphics.Engine.OnInitialiseDelegate( Instance_OnInitialise );
        }

        public void Initialise()
        {
        }

        /// <summary>
        /// Builds everything the game logic touches. OnRenderingFrame reads _scoreWidget and the
        /// EventManager timer, and the move methods read _playArea and _currentTetromino, so they
        /// depend on this having run.
        /// </summary>
        private void Instance_OnInitialise()
        {
            _scene = new Facilis.Graphics.Engine.BasicScene();
            _scene.ClearColor = Color.CornflowerBlue;
            _scene.Lighting = false;
            Singleton<Facilis.Graphics.Engine.GraphicsEngine>.Instance.Scenes.Add( _scene );
            _viewport = new Facilis.Graphics.Viewport( 0.0f, 1.0f, 0.0f, 1.0f );
            _window.Viewports.Add( _viewport );

            _blockTexture = Singleton<Facilis.Graphics.Engine.GraphicsEngine>.Instance.RenderSystem.CreateTexture( @"Media/Textures/Block.tga" );
            
            _font = new SansFont();

            _playArea = new PlayArea();
            _scene.Overlays.Add( _playArea );

            _backgroundWidget = new Facilis.Graphics.Engine.UI.Widget(new Vector2(0.0f, 0.0f), new Vector2(1.0f, 1.0f) );
            _scene.Overlays.Add( _backgroundWidget );
            
            _scoreWidget = new Facilis.Graphics.Engine.UI.LabelWidget(new Vector2(0.0f, 0.0f), new Vector2(0.1f, 0.1f), _font);
            // Placeholder only; OnRenderingFrame overwrites it every frame.
            _scoreWidget.Text = "interval 1000";
            _scene.Overlays.Add( _scoreWidget );

            SetCurrentTetromino( Tetromino.Random );
            SetBackground( new NeHeSwirlBackground() );

            Singleton<EventManager>.Instance.Initialise();
        }

        public Facilis.Graphics.Texture BlockTexture
        {
            get { return _blockTexture; }
        }

        public void Dispose()
        {
            _window.Dispose();
            _renderSystem.Dispose();
        }

        public Facilis.Graphics.Window Window
        {
            get { return _window; }
        }

        public Facilis.Graphics.Engine.Scene Scene
        {
            get { return _scene; }
        }

        /// <summary>
        /// Only a Background sitting at index 0 is removed and disposed; if another underlay is
        /// first, it stays and the new background is inserted ahead of it.
        /// </summary>
        public void SetBackground( Background background )
        {
            if( _scene.Underlays.Count > 0 )
            {
                if( _scene.Underlays[0] is Background )
                {
                    Background b = (Background)_scene.Underlays[0];
                    _scene.Underlays.Remove( b );
                    b.Dispose();
                }
            }
            _scene.Underlays.Insert( 0, background );
        }

        /// <summary>
        /// The old piece is disposed before it leaves the overlays, and the new piece keeps its own
        /// Y but starts at column 6.
        /// </summary>
        public void SetCurrentTetromino( Tetromino tetromino )
        {
            // Remove old tetromino
            if( _currentTetromino != null )
            {
                _currentTetromino.Dispose();
                if( _scene.Overlays.Contains( _currentTetromino ) )
                    _scene.Overlays.Remove( _currentTetromino );
            }

            _currentTetromino = tetromino;

            // Set the position of the tetromino
            IntVector vector = _currentTetromino.Position;
            vector.X = 6;
            _currentTetromino.Position = vector;

            _scene.Overlays.Add( tetromino );
        }

        /// <summary>
        /// After rotating, pulls the piece back inside columns 0 to 15. Each pass tests cells
        /// against the position as it was before that pass and shifts at most one column per row of
        /// the 4x4 grid, breaking out of that row early. The second pass re-checks after the first
        /// shift. E.g. at X=-1 with a block in column 0: -1+0 &lt; 0, so X becomes 0.
        /// </summary>
        public void RotateTetromino()
        {
            _currentTetromino.Rotate();

            IntVector vector = _currentTetromino.Position;
            for( int y = 0; y < 4; y++ )
            {
                for( int x = 0; x < 4; x++ )
                {
                    if( _currentTetromino.Blocks[ y, x ] != null )
                    {
                        if( _currentTetromino.Position.X + x < 0 )
                        {
                            vector.X = vector.X + 1;
                            break;
                        }
                    }
                    if( _currentTetromino.Blocks[ y, x ] != null )
                    {
                        if( _currentTetromino.Position.X + x > 15 )
                        {
                            vector.X = vector.X - 1;
                            break;
                        }
                    }
                }
            }
            // Must be written before the second pass, which reads Position rather than vector.
            _currentTetromino.Position = vector;

            for( int y = 0; y < 4; y++ )
            {
                for( int x = 0; x < 4; x++ )
                {
                    if( _currentTetromino.Blocks[ y, x ] != null )
                    {
                        if( _currentTetromino.Position.X + x < 0 )
                        {
                            vector.X = vector.X + 1;
                            break;
                        }
                    }
                    if( _currentTetromino.Blocks[ y, x ] != null )
                    {
                        if( _currentTetromino.Position.X + x > 15 )
                        {
                            vector.X = vector.X - 1;
                            break;
                        }
                    }
                }
            }
            _currentTetromino.Position = vector;
        }

        /// <summary>
        /// Each successful call moves one row; the final call, which returns false, also locks the
        /// piece and spawns the next.
        /// </summary>
        public void DropTetromino()
        {
            while( LowerTetromino() ) { }
        }

        /// <summary>
        /// Only the sign of direction matters: any negative value moves one column left, any
        /// positive one column right, zero does nothing.
        /// </summary>
        public void MoveTetromino( int direction )
        {
            if( direction == 0 )
                return;

            bool allowed = true;

            // Loop out pixels
            for( int y = 0; y < 4; y++ )
            {
                for( int x = 0; x < 4; x++ )
                {
                    if( _currentTetromino.Blocks[ y, x ] != null )
                    {
                        // Any block already in the edge column toward the move blocks the whole
                        // move; column 15 is the right edge of the 16-column area.
                        if( _currentTetromino.Position.X + x == 0 && direction < 0 )
                            allowed = false;
                    }
                    if( _currentTetromino.Blocks[ y, x ] != null )
                    {
                        if( _currentTetromino.Position.X + x == 15 && direction > 0 )
                            allowed = false;
                    }
                }
            }

            if( !allowed )
                return;

            IntVector pos = _currentTetromino.Position;

            if( direction < 0 )
            {
                pos.X--;
                _currentTetromino.Position = pos;
            }
            else
            {
                pos.X++;
                _currentTetromino.Position = pos;
            }
        }

        /// <summary>
        /// Returns true when the piece moved down one row. False means it could not move, and in
        /// that case the piece has already been written into the play area, rows cleared and a new
        /// piece set.
        /// </summary>
        public bool LowerTetromino()
        {
            bool allowed = true;

            for( int y = 0; y < 4; y++ )
            {
                for( int x = 0; x < 4; x++ )
                {
                    if( _currentTetromino.Blocks[ y, x ] != null )
                    {
                        // Row 29 is the bottom of the 30-row area. A block there or below it (a
                        // piece turned on the floor), or a non-space cell directly below any block,
                        // stops the whole piece.
                        if( _currentTetromino.Position.Y + y >= 29 )
                            allowed = false;
                        else if( _playArea.Blocks[ x + _currentTetromino.Position.X, _currentTetromino.Position.Y + y + 1 ] != null )
                            if( _playArea.Blocks[ x + _currentTetromino.Position.X, _currentTetromino.Position.Y + y + 1 ].TetrominoChar != ' ' )
                                allowed = false;
                    }
                }
            }

            if( allowed )
            {
                IntVector pos = _currentTetromino.Position;
                pos.Y++;
                _currentTetromino.Position = pos;
            }
            else
            {
                // Copies each block's character into the play-area cell it occupies, which makes
                // the piece part of the settled field.
                for( int y = 0; y < 4; y++ )
                {
                    for( int x = 0; x < 4; x++ )
                    {
                        if( _currentTetromino.Blocks[ y, x ] != null )
                        {
                            if( _playArea.Blocks[ x + _currentTetromino.Position.X, _currentTetromino.Position.Y + y ] != null )
                                _playArea.Blocks[ x + _currentTetromino.Position.X, _currentTetromino.Position.Y + y ].TetrominoChar = _currentTetromino.Blocks[ y, x ].TetrominoChar;
                        }
                    }
                }

                // A row is full when none of its 16 cells holds ' '; full rows are blanked at once
                // and their indices kept in top-to-bottom order.
                List<int> rows = new List<int>();
                for( int y = 0; y < 30; y++ )
                {
                    bool filled = true;
                    for( int x = 0; x < 16; x++ )
                    {
                        // Unlike the locking loop above, this scan assumes every cell of the 16x30
                        // grid is non-null.
                        if( _playArea.Blocks[ x, y ].TetrominoChar == ' ' )
                            filled = false;
                    }
                    if( filled )
                    {
                        rows.Add( y );

                        for( int x = 0; x < 16; x++ )
                        {
                            _playArea.Blocks[ x, y ].TetrominoChar = ' ';
                        }
                    }
                }

                if( rows.Count > 0 )
                {
                    // For each cleared row, every row above it moves down one. Rows come in
                    // ascending order, so a later, lower row is not disturbed by earlier shifts.
                    // E.g. clearing 27 then 29 first pulls rows 0-26 down into 1-27, then pulls
                    // rows 0-28 down into 1-29. Row 0 is copied downward but never overwritten
                    // itself.
                    foreach( int row in rows )
                    {
                        for( int y = row; y > 0; y-- )
                        {
                            for( int x = 0; x < 16; x++ )
                            {
                                _playArea.Blocks[ x, y ].TetrominoChar = _playArea.Blocks[ x, y - 1 ].TetrominoChar;
                            }
                        }
                    }

                    // Shortens the interval once per locking that clears any rows, regardless of
                    // how many. Starting at 1.0, ten steps reach 0.2, the eleventh gives 0.12, and
                    // the check then stops further drops.
                    if( Singleton<EventManager>.Instance.TetrominoTimer.Interval > 0.121f )
                        Singleton<EventManager>.Instance.TetrominoTimer.Interval -= 0.08f;
                }
                // A new piece is spawned whether or not rows were cleared.
                SetCurrentTetromino( Tetromino.Random );
            }

            return allowed;
        }

        public int FrameRate
        {
            get { return _frameRate; }
        }

        public double DeltaTime
        {
            get { return _deltaTime; }
        }

        public event OnLoopDelegate OnLoop;

        /// <summary>
        /// Refreshes the FPS in the window title and shows the interval in whole milliseconds,
        /// truncated (0.92 shows as 920). It caches delta time before raising OnLoop so handlers
        /// read this frame's value.
        /// </summary>
        private void OnRenderingFrame()
        {
            _frameRate = Singleton<Facilis.Graphics.Engine.GraphicsEngine>.Instance.FramesPerSecond;
            _window.Text = ".Netromino " + _frameRate + " FPS";

            _scoreWidget.Text = "Interval " + (int)( Singleton<EventManager>.Instance.TetrominoTimer.Interval * 1000.0 );

            _deltaTime = Singleton<Facilis.Graphics.Engine.GraphicsEngine>.Instance.Deltatime;

            if( OnLoop != null )
                OnLoop();
        }

        /// <summary>
        /// Called from Program.Run; hands control to the render system's loop, which drives
        /// OnRenderingFrame.
        /// </summary>
        public void StartRenderingLoop()
        {
            _renderSystem.StartRenderingLoop();
        }

        private int _frameRate = 0;
        private double _deltaTime = 0.0;

        private PlayArea _playArea = null;
        private Tetromino _currentTetromino = null;

        private Facilis.Graphics.Engine.Font _font = null;
        private Facilis.Graphics.Engine.UI.Widget _backgroundWidget = null;
        private Facilis.Graphics.Engine.UI.LabelWidget _scoreWidget = null;

        private Facilis.Graphics.Texture _blockTexture = null;

        private Facilis.Graphics.RenderSystem _renderSystem = null;
        private Facilis.Graphics.Window _window = null;
        private Facilis.Graphics.Engine.Scene _scene = null;
        private Facilis.Graphics.Viewport _viewport = null;
    }

    /// <summary>
    /// Static fields let RenderManager read the configured names without holding a Program
    /// instance.
    /// </summary>
    internal class Program : IDisposable
    {
        public Program()
        {
            XmlReader xmlReader = XmlReader.Create( "Netromino.cfg" );
            xmlReader.Read();
            // Expects a GameSystems root holding a RenderSystem element followed by an InputSystem
            // element, read in that order.
            xmlReader.ReadStartElement( "GameSystems" );

            xmlReader.ReadStartElement( "RenderSystem" );
            _renderSystemName = xmlReader.ReadString();
            xmlReader.ReadEndElement();
            xmlReader.ReadStartElement( "InputSystem" );
            _inputSystemName = xmlReader.ReadString();
            // The reader closes right after the InputSystem text; nothing after it is read or
            // checked.
            xmlReader.Close();
        }

        public static string RenderSystemName
        {
            get { return _renderSystemName; }
        }

        public static string InputSystemName
        {
            get { return _inputSystemName; }
        }

        public void Dispose()
        {
            // Disposes the window first, then the render system that created it.
            Singleton<RenderManager>.Instance.Dispose();
        }

        public void Run()
        {
            Singleton<RenderManager>.Instance.StartRenderingLoop();
        }

        /// <summary>
        /// The logger is set up before anything else, and the Program constructor reads the config
        /// before Run first reaches RenderManager; the using block disposes the RenderManager
        /// singleton once Run returns.
        /// </summary>
        private static void Main( string[] args )
        {
            Singleton<Logger>.Instance.Initialise( "Facilis.log", Priority.Debug );

            using( Program program = new Program() )
            {
                program.Run();
            }
        }

        private static string _renderSystemName = "";
        private static string _inputSystemName = "";
    }
}
