/*
 * Drives the current piece through RenderManager's move, turn, lower and drop calls and checks
 * where it stops and how it locks into the play area. Each test starts from Game.Spawn, which
 * empties the area, so blocks set here are the only ones present.
 */
using System.Linq;

using Xunit;

namespace Netromino.Tests
{
    public class PieceTests
    {
        [Fact]
        public void MovingStopsAtTheWalls()
        {
            Tetromino piece = Game.Spawn( 'T' );
            Game.RenderManager.MoveTetromino( 1 );
            // The T fills grid columns 0 to 2, so it ends at Position.X 0 against the left wall
            // and at 13 against the right; the extra moves leave it in place.
            Assert.Equal( 7, piece.Position.X );

            for( int i = 0; i < 20; i++ )
                Game.RenderManager.MoveTetromino( -1 );
            Assert.Equal( 0, Game.Cells( piece ).Min( cell => cell.X ) );

            for( int i = 0; i < 20; i++ )
                Game.RenderManager.MoveTetromino( 1 );
            Assert.Equal( 15, Game.Cells( piece ).Max( cell => cell.X ) );
        }

        [Fact]
        public void TurningPushesThePieceBackInsideTheWalls()
        {
            Tetromino piece = Game.Spawn( 'I' );
            Game.RenderManager.RotateTetromino();
            for( int i = 0; i < 20; i++ )
                Game.RenderManager.MoveTetromino( -1 );
            // Upright in column 2 of its grid against the left wall, it turns to lie two columns
            // past it.
            Game.RenderManager.RotateTetromino();
            Assert.Equal( new[] { 0, 1, 2, 3 }, Game.Cells( piece ).Select( cell => cell.X ) );

            Game.RenderManager.RotateTetromino();
            for( int i = 0; i < 20; i++ )
                Game.RenderManager.MoveTetromino( 1 );
            Game.RenderManager.RotateTetromino();
            Assert.Equal( new[] { 12, 13, 14, 15 }, Game.Cells( piece ).Select( cell => cell.X ) );
        }

        [Fact]
        public void LoweringLocksThePieceOnTheFloorAndBringsANewOne()
        {
            Tetromino piece = Game.Spawn( 'I' );
            Assert.True( Game.RenderManager.LowerTetromino() );
            Assert.Equal( 1, piece.Position.Y );

            while( Game.RenderManager.LowerTetromino() )
            {
            }
            Assert.All( Game.Cells( piece ), cell => Assert.Equal( 'I', Game.Area.Blocks[ cell.X, 29 ].TetrominoChar ) );
            Assert.NotSame( piece, Game.Piece );
            Assert.Equal( new IntVector( 6, 0 ), Game.Piece.Position );
        }

        [Fact]
        public void APieceTurnedBelowTheFloorLocks()
        {
            Tetromino piece = Game.Spawn( 'I' );
            for( int i = 0; i < 28; i++ )
                Game.RenderManager.LowerTetromino();
            // Lying in row 1 of its grid on the floor, two turns lay it in row 2, below the floor.
            Game.RenderManager.RotateTetromino();
            Game.RenderManager.RotateTetromino();

            // Row 30 is outside the area, yet the lower still reports false and brings a new
            // piece.
            Assert.False( Game.RenderManager.LowerTetromino() );
            Assert.NotSame( piece, Game.Piece );
        }

        [Fact]
        public void DroppingLocksThePieceOnASettledBlock()
        {
            Tetromino piece = Game.Spawn( 'I' );
            Game.Area.Blocks[ 8, 20 ].TetrominoChar = 'X';

            Game.RenderManager.DropTetromino();
            Assert.Equal( new IntVector( 6, 18 ), piece.Position );
            Assert.All( Game.Cells( piece ), cell => Assert.Equal( 'I', Game.Area.Blocks[ cell.X, 19 ].TetrominoChar ) );
            Assert.NotSame( piece, Game.Piece );
        }

        [Fact]
        public void AFullRowClearsAndTheFallSpeedsUp()
        {
            Game.Spawn( 'I' );
            for( int x = 0; x < 16; x++ )
            {
                if( x < 6 || x > 9 )
                    Game.Area.Blocks[ x, 29 ].TetrominoChar = 'X';
            }
            Game.Area.Blocks[ 0, 28 ].TetrominoChar = 'M';

            Game.RenderManager.DropTetromino();
            Assert.Equal( "M               ", new string( Enumerable.Range( 0, 16 ).Select( x => Game.Area.Blocks[ x, 29 ].TetrominoChar ).ToArray() ) );
            Assert.Equal( ' ', Game.Area.Blocks[ 0, 28 ].TetrominoChar );
            Assert.Equal( 920, (int)( Facilis.Singleton<EventManager>.Instance.TetrominoTimer.Interval * 1000.0 ) );
        }
    }
}
