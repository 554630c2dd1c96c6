using System;
using System.Collections.Generic;
using System.Linq;

using Facilis;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Netromino.Tests
{
    /// <summary>
    /// The one game that the tests share, started as Main starts it and drawn for one frame.
    /// </summary>
    internal static class Game
    {
        static Game()
        {
            Singleton<Logger>.Instance.Initialise( "Facilis.log", Priority.Debug );
            _program = new Program();
            Play( () => false );
        }

        public static RenderManager RenderManager
        {
            get { return Singleton<RenderManager>.Instance; }
        }

        public static PlayArea Area
        {
            get { return RenderManager.Scene.Overlays.OfType<PlayArea>().Single(); }
        }

        public static Tetromino Piece
        {
            get { return RenderManager.Scene.Overlays.OfType<Tetromino>().Single(); }
        }

        /// <summary>
        /// Runs the rendering loop, calling step once a frame after the game's own work, until
        /// step returns false.
        /// </summary>
        public static void Play( Func<bool> step )
        {
            OnLoopDelegate frame = () =>
            {
                if( !step() )
                    RenderManager.Window.Close();
            };
            RenderManager.Window.Show();
            RenderManager.OnLoop += frame;
            _program.Run();
            RenderManager.OnLoop -= frame;
        }

        /// <summary>
        /// Empties the area and makes a new piece of the given shape the current one.
        /// </summary>
        public static Tetromino Spawn( char letter )
        {
            foreach( Block block in Area.Blocks )
            {
                if( block != null )
                    block.TetrominoChar = ' ';
            }
            Tetromino piece;
            do
                piece = Tetromino.Random;
            while( !piece.Blocks.Cast<Block>().Any( block => block != null && block.TetrominoChar == letter ) );
            RenderManager.SetCurrentTetromino( piece );
            return piece;
        }

        /// <summary>
        /// The play area cells that the piece's blocks cover, row by row.
        /// </summary>
        public static IEnumerable<IntVector> Cells( Tetromino piece )
        {
            for( int y = 0; y < 4; y++ )
            {
                for( int x = 0; x < 4; x++ )
                {
                    if( piece.Blocks[ y, x ] != null )
                        yield return new IntVector( piece.Position.X + x, piece.Position.Y + y );
                }
            }
        }

        private static Program _program = null;
    }
}
