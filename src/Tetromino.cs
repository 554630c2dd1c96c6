using Facilis.Graphics;

namespace Netromino
{
    internal class Tetromino : Facilis.Graphics.Engine.Renderable
    {
        /// <summary>
        /// A new piece of one of the seven shapes, picked at random, at row 0.
        /// </summary>
        public static Tetromino Random
        {
            get
            {
                string shape = _shapes[ System.Random.Shared.Next( _shapes.Length ) ];
                Tetromino tetromino = new Tetromino();
                for( int i = 0; i < 16; i++ )
                {
                    if( shape[ i ] != ' ' )
                        tetromino._blocks[ i / 4, i % 4 ] = new Block { TetrominoChar = shape[ i ] };
                }
                return tetromino;
            }
        }

        /// <summary>
        /// Blocks[ y, x ] of the 4 x 4 grid, null where the shape has no block.
        /// </summary>
        public Block[,] Blocks
        {
            get { return _blocks; }
        }

        public IntVector Position
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        /// Turns the grid a quarter turn clockwise about its centre.
        /// </summary>
        public void Rotate()
        {
            Block[,] blocks = new Block[ 4, 4 ];
            for( int y = 0; y < 4; y++ )
            {
                for( int x = 0; x < 4; x++ )
                    blocks[ y, x ] = _blocks[ 3 - x, y ];
            }
            _blocks = blocks;
        }

        public override void Render( RenderSystem renderSystem )
        {
            for( int y = 0; y < 4; y++ )
            {
                for( int x = 0; x < 4; x++ )
                {
                    if( _blocks[ y, x ] != null )
                        PlayArea.DrawBlock( renderSystem, _position.X + x, _position.Y + y );
                }
            }
        }

        // The 4 x 4 grids row by row. The O sits in the centre, so a turn leaves it in place.
        private static readonly string[] _shapes =
        {
            "    IIII        ",
            "    J   JJJ     ",
            "      L LLL     ",
            "     OO  OO     ",
            "     SS SS      ",
            "     T  TTT     ",
            "    ZZ   ZZ     "
        };

        private Block[,] _blocks = new Block[ 4, 4 ];
        private IntVector _position = new IntVector( 0, 0 );
    }
}
