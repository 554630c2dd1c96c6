// A plain stand-in for the Facilis engine, which cannot be had: key presses read from the console.
using System;
using System.Collections.Generic;

namespace Facilis.Input
{
    public enum Key
    {
        Space = ConsoleKey.Spacebar,
        Escape = ConsoleKey.Escape,
        Left = ConsoleKey.LeftArrow,
        Up = ConsoleKey.UpArrow,
        Right = ConsoleKey.RightArrow,
        Down = ConsoleKey.DownArrow
    }

    public class InputSystem
    {
        public InputSystem( string name )
        {
            Singleton<Logger>.Instance.Log( "Input system " + name + " started" );
        }

        /// <summary>
        /// The keys pressed since the last call that the game uses. Reports none, without
        /// waiting, when standard input is not a terminal.
        /// </summary>
        public List<Key> ReadKeys()
        {
            List<Key> keys = new List<Key>();
            while( !Console.IsInputRedirected && Console.KeyAvailable )
            {
                Key key = (Key)Console.ReadKey( true ).Key;
                if( Enum.IsDefined( key ) )
                    keys.Add( key );
            }
            return keys;
        }
    }
}
