namespace Netromino.Backgrounds
{
    /// <summary>
    /// The base of the game's backgrounds, drawn as the scene's first underlay.
    /// </summary>
    internal abstract class Background : Facilis.Graphics.Engine.Renderable
    {
    }
}
