// A plain stand-in for the Facilis engine, which cannot be had: only the members that Netromino uses.
using System;
using System.IO;

namespace Facilis
{
    public class Singleton<T> where T : class, new()
    {
        /// <summary>
        /// The one instance of T, created on first use.
        /// </summary>
        public static T Instance
        {
            get
            {
                if( _instance == null )
                    _instance = new T();
                return _instance;
            }
        }

        private static T _instance = null;
    }

    public enum Priority
    {
        Debug
    }

    public class Logger
    {
        public void Initialise( string fileName, Priority priority )
        {
            _writer = new StreamWriter( fileName );
            _writer.AutoFlush = true;
        }

        /// <summary>
        /// Writes a timestamped line to the log file.
        /// </summary>
        public void Log( string message )
        {
            _writer.WriteLine( DateTime.Now.ToString( "HH:mm:ss.fff" ) + " " + message );
        }

        private StreamWriter _writer = null;
    }

    public struct Color
    {
        public Color( float red, float green, float blue )
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public static readonly Color CornflowerBlue = new Color( 0.39f, 0.58f, 0.93f );
        public static readonly Color White = new Color( 1.0f, 1.0f, 1.0f );

        public float Red;
        public float Green;
        public float Blue;
    }

    public struct Vector2
    {
        public Vector2( float x, float y )
        {
            X = x;
            Y = y;
        }

        public float X;
        public float Y;
    }
}
