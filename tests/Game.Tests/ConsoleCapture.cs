using System;
using System.IO;

namespace Game.Tests
{
    /// <summary>Collects what the stand-ins print to standard output (OpenURL, SDK and tracker lines).</summary>
    public sealed class ConsoleCapture : IDisposable
    {
        private readonly TextWriter _original = Console.Out;
        private readonly StringWriter _writer = new StringWriter();

        public ConsoleCapture()
        {
            Console.SetOut(_writer);
        }

        public string Text
        {
            get { return _writer.ToString(); }
        }

        public void Dispose()
        {
            Console.SetOut(_original);
        }
    }
}
