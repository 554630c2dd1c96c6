using System;

using Facilis;
using Facilis.Graphics;

namespace Netromino.Backgrounds
{
    /// <summary>
    /// Bands of colour that swirl about the centre of the window and turn over time.
    /// </summary>
    internal class NeHeSwirlBackground : Background
    {
        /// <summary>
        /// Draws 40 x 30 quads of 20 pixels, each as bright as the angle around the centre plus
        /// the distance from it, less the turn so far.
        /// </summary>
        public override void Render( RenderSystem renderSystem )
        {
            _turn += Singleton<RenderManager>.Instance.DeltaTime;

            for( int y = 0; y < 30; y++ )
            {
                for( int x = 0; x < 40; x++ )
                {
                    double dx = x * 20 + 10 - 400;
                    double dy = y * 20 + 10 - 300;
                    float brightness = (float)( 0.5 + 0.5 * Math.Sin( 3.0 * Math.Atan2( dy, dx ) + Math.Sqrt( dx * dx + dy * dy ) / 40.0 - 2.0 * _turn ) );
                    renderSystem.DrawQuad( new Vector2( x / 40.0f, y / 30.0f ), new Vector2( 1 / 40.0f, 1 / 30.0f ), new Color( brightness * 0.6f, brightness * 0.8f, brightness ), null );
                }
            }
        }

        private double _turn = 0.0;
    }
}
