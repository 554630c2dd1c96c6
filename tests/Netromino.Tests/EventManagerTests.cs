/*
 * Checks the event manager against the one shared game: the fall timer lowering the piece, each
 * key reaching its move, escape ending the rendering loop, and the scene's background and interval
 * label. Keys go straight to KeyPressed rather than through the console.
 */
using System.Collections.Generic;
using System.Linq;

using Facilis;
using Facilis.Graphics.Engine.UI;
using Facilis.Input;
using Netromino.Backgrounds;
using Xunit;

namespace Netromino.Tests
{
    public class EventManagerTests
    {
        [Fact]
        public void TheTimerLowersThePieceOnceEachInterval()
        {
            Tetromino piece = Game.Spawn( 'O' );
            double time = 0.0;
            List<double> falls = new List<double>();
            List<double> fallFrames = new List<double>();
            Game.Play( () =>
            {
                time += Game.RenderManager.DeltaTime;
                // Position.Y starts at 0, so each time it passes the count of falls so far, one
                // more fall has come and is stamped with the running time.
                if( piece.Position.Y > falls.Count )
                {
                    falls.Add( time );
                    fallFrames.Add( Game.RenderManager.DeltaTime );
                }
                // The timer's elapsed time carries over from earlier runs of the shared game, so
                // the first fall can come at any moment; the 5 second limit ends the run if no
                // falls come.
                return falls.Count < 2 && time < 5.0;
            } );

            // The second fall comes one interval after the first, give or take the frames that
            // they landed in.
            float interval = Singleton<EventManager>.Instance.TetrominoTimer.Interval;
            Assert.Equal( 2, piece.Position.Y );
            Assert.InRange( falls[ 1 ] - falls[ 0 ], interval - fallFrames[ 0 ], interval + fallFrames[ 1 ] );
        }

        [Fact]
        public void KeysReachTheirMoves()
        {
            Tetromino piece = Game.Spawn( 'I' );
            EventManager eventManager = Singleton<EventManager>.Instance;

            eventManager.KeyPressed( Key.Left );
            Assert.Equal( 5, piece.Position.X );
            eventManager.KeyPressed( Key.Right );
            Assert.Equal( 6, piece.Position.X );
            eventManager.KeyPressed( Key.Down );
            Assert.Equal( 1, piece.Position.Y );
            eventManager.KeyPressed( Key.Up );
            // Up stands the I, which lay in row 1 of its grid, in column 2, so at Position.X 6 all
            // four cells are in column 8.
            Assert.Equal( new[] { 8, 8, 8, 8 }, Game.Cells( piece ).Select( cell => cell.X ) );
            eventManager.KeyPressed( Key.Space );
            Assert.NotSame( piece, Game.Piece );
        }

        [Fact]
        public void EscapeEndsTheRun()
        {
            int frames = 0;
            Game.Play( () =>
            {
                frames++;
                if( frames == 1 )
                    Singleton<EventManager>.Instance.KeyPressed( Key.Escape );
                return frames < 10;
            } );
            // Escape in the first frame closes the window, so the loop stops after that frame
            // although step still returns true.
            Assert.Equal( 1, frames );
        }

        [Fact]
        public void TheSwirlIsTheBackgroundAndTheLabelShowsTheInterval()
        {
            Game.Play( () => false );
            Assert.IsType<NeHeSwirlBackground>( Game.RenderManager.Scene.Underlays[ 0 ] );
            LabelWidget label = Game.RenderManager.Scene.Overlays.OfType<LabelWidget>().Single();
            // The label shows whole milliseconds, truncated, so 1.0 seconds reads as Interval
            // 1000.
            int interval = (int)( Singleton<EventManager>.Instance.TetrominoTimer.Interval * 1000.0 );
            Assert.Equal( "Interval " + interval, label.Text );
        }
    }
}
