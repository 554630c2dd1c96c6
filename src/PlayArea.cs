using Facilis;
using Facilis.Graphics;

namespace Netromino
{
    public class Block
    {
        public char TetrominoChar;
    }

    /// <summary>
    /// The 16 x 30 cells that settled blocks fill, drawn centred across the 800 x 600 window.
    /// </summary>
    internal class PlayArea : Facilis.Graphics.Engine.Renderable
    {
        public PlayArea()
        {
            for( int x = 0; x < 16; x++ )
            {
                for( int y = 0; y < 30; y++ )
                    _blocks[ x, y ] = new Block { TetrominoChar = ' ' };
            }
        }

        /// <summary>
        /// Blocks[ x, y ] holds ' ' where the cell is empty. Rows 30 and 31 are outside the area
        /// and stay null: a piece turned while it rests on the floor reaches them.
        /// </summary>
        public Block[,] Blocks
        {
            get { return _blocks; }
        }

        public override void Render( RenderSystem renderSystem )
        {
            renderSystem.DrawQuad( new Vector2( 0.3f, 0.0f ), new Vector2( 0.4f, 1.0f ), new Color( 0.1f, 0.1f, 0.1f ), null );
            for( int x = 0; x < 16; x++ )
            {
                for( int y = 0; y < 30; y++ )
                {
                    if( _blocks[ x, y ].TetrominoChar != ' ' )
                        DrawBlock( renderSystem, x, y );
                }
            }
        }

        /// <summary>
        /// Draws a 20-pixel block at a cell of the area, whose left edge is at 240 pixels.
        /// </summary>
        public static void DrawBlock( RenderSystem renderSystem, int x, int y )
        {
            renderSystem.DrawQuad( new Vector2( ( 240 + x * 20 ) / 800.0f, y * 20 / 600.0f ), new Vector2( 20 / 800.0f, 20 / 600.0f ), Color.White, Singleton<RenderManager>.Instance.BlockTexture );
        }

        private Block[,] _blocks = new Block[ 16, 32 ];
    }
}
