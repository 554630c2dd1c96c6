using Facilis;
using Facilis.Input;

namespace Netromino
{
    /// <summary>
    /// Counts the time that the current piece has waited to fall. Interval is in seconds.
    /// </summary>
    internal class TetrominoTimer
    {
        /// <summary>
        /// Adds a frame's time, and returns true each time Interval has passed.
        /// </summary>
        public bool Advance( double deltaTime )
        {
            _elapsed += deltaTime;
            if( _elapsed < Interval )
                return false;
            _elapsed -= Interval;
            return true;
        }

        public float Interval = 1.0f;

        private double _elapsed = 0.0;
    }

    internal class EventManager
    {
        /// <summary>
        /// Starts the input system that the config names and joins the rendering loop.
        /// </summary>
        public void Initialise()
        {
            _inputSystem = new InputSystem( Program.InputSystemName );
            Singleton<RenderManager>.Instance.OnLoop += new OnLoopDelegate( OnLoop );
        }

        public TetrominoTimer TetrominoTimer
        {
            get { return _tetrominoTimer; }
        }

        /// <summary>
        /// The arrows move, turn and lower the piece, space drops it, and escape closes the window,
        /// which ends the rendering loop.
        /// </summary>
        public void KeyPressed( Key key )
        {
            RenderManager renderManager = Singleton<RenderManager>.Instance;
            switch( key )
            {
                case Key.Left:
                    renderManager.MoveTetromino( -1 );
                    break;
                case Key.Right:
                    renderManager.MoveTetromino( 1 );
                    break;
                case Key.Up:
                    renderManager.RotateTetromino();
                    break;
                case Key.Down:
                    renderManager.LowerTetromino();
                    break;
                case Key.Space:
                    renderManager.DropTetromino();
                    break;
                case Key.Escape:
                    renderManager.Window.Close();
                    break;
            }
        }

        /// <summary>
        /// Runs once per frame: the waiting keys first, then the fall timer.
        /// </summary>
        private void OnLoop()
        {
            foreach( Key key in _inputSystem.ReadKeys() )
                KeyPressed( key );

            if( _tetrominoTimer.Advance( Singleton<RenderManager>.Instance.DeltaTime ) )
                Singleton<RenderManager>.Instance.LowerTetromino();
        }

        private TetrominoTimer _tetrominoTimer = new TetrominoTimer();
        private InputSystem _inputSystem = null;
    }
}
