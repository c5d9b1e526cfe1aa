/*
 * Sends the interpreter's warnings to the game's log.
 */
using UnityEngine;
using NovelEngine;

public class cADVNovelEngineDebugger : DefaultNovelEngineDebugger
{
    public override void Warning(string message)
    {
        Log.Warn(message);
    }
}
