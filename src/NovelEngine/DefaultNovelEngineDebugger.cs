/*
 * FatalError throws NovelEngineException, so loading or running stops at the fault; Warning only
 * writes to the console and lets execution continue.
 */
using System;

namespace NovelEngine
{
    public class DefaultNovelEngineDebugger : NovelEngineDebugger
    {
        public DefaultNovelEngineDebugger() { }

        public virtual void FatalError(string message)
        {
            throw new NovelEngineException(message);
        }

        public virtual void Warning(string message)
        {
            Console.WriteLine("NovelEngine warning: " + message);
        }
    }

    public class NovelEngineException : Exception
    {
        public NovelEngineException(string message) : base(message)
        {
        }
    }
}
