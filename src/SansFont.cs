namespace Netromino
{
    /// <summary>
    /// The font of the interval label.
    /// </summary>
    internal class SansFont : Facilis.Graphics.Engine.Font
    {
        public SansFont() : base( "Sans", 12 )
        {
        }
    }
}
