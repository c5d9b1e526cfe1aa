/*
 * Adapts the script interpreter in NovelEngineBase to the scene controller: each overridden
 * command forwards to a cADVController call, and script variables are read and written through the
 * game manager. Commands that must finish before the script goes on call LockEngine first. The
 * controller's onEvent signals reach OnEvent, which calls UnlockEngine, so each locked command
 * pauses the script until the controller reports back. The private converters turn numeric script
 * arguments into ADV enums and Unity colors, warning and falling back to a default on unknown
 * values.
 */
using UnityEngine;
using NovelEngine;

class VIPNovelEngine : NovelEngineBase
{
    private cADVController controller;

    public VIPNovelEngine(cADVController controller) : base(new cADVNovelEngineDebugger())
    {
        this.controller = controller;
        // Removing before adding keeps this instance's handler registered at most once on the
        // controller event.
        controller.onEvent.RemoveListener(OnEvent);
        controller.onEvent.AddListener(OnEvent);
    }

    /// <summary>
    /// Within this class this is the only place the engine is unlocked, so every locking command
    /// depends on the controller raising one of these events.
    /// </summary>
    private void OnEvent(ADV.Event evt, int value)
    {
        switch (evt) {
            case ADV.Event.EndOfText:
            case ADV.Event.EndOfTouch:
            case ADV.Event.EndOfTime:
            case ADV.Event.CompleteResource:
            case ADV.Event.FailedResource:
                UnlockEngine();
                break;
            case ADV.Event.EndOfSelect:
                // The chosen index is stored through SetACM before unlocking, so the value is
                // already set when the script resumes.
                SetACM((uint)value);
                UnlockEngine();
                break;
            default:
                // Any event not listed here throws rather than leaving the engine locked or
                // unlocked by mistake.
                throw new System.Exception("unknown event: " + evt);
        }
    }

    protected override VarEntry GetVariable(string name)
    {
        return cSystem.VIPGameMgr.GetScriptVariable(name);
    }
    
    protected override void SetVariable(string name, VarEntry value)
    {
        cSystem.VIPGameMgr.SetScriptVariable(name, value);
    }

    protected override void cmdR()
    {
        controller.AddLineFeed();
    }

    protected override void cmdP()
    {
        controller.ClearText();
    }

    protected override void cmdT()
    {
        // Pauses the script until the controller answers the touch request with an event handled
        // in OnEvent.
        LockEngine();
        controller.CallForTouch();
    }

    protected override void cmdWait(float second)
    {
        Wait(second);
    }

    protected override void cmdTextSpeed(float speed)
    {
        controller.SetTextSpeed(speed);
    }

    protected override void cmdName(string name)
    {
        controller.SetNameTag(name);
    }
    
    protected override void cmdNameVisible(bool s)
    {
        controller.SetNameVisible(s);
    }

    protected override void cmdChar(string filename, int faceNo, uint position, uint effect)
    {
        // Showing a character locks the engine, and the script waits until the controller raises
        // one of the events in OnEvent.
        LockEngine();
        controller.ShowCharacter(filename, faceNo, ToStandPosition(position), ToCharEffect(effect));
    }

    protected override void cmdHideChar(uint position)
    {
        // Removing a character, changing a face and other plain state changes do not lock, so the
        // script goes on at once.
        controller.RemoveCharacter(ToStandPosition(position));
    }

    protected override void cmdFace(int faceNo, uint position)
    {
        controller.SetFace(faceNo, ToStandPosition(position));
    }

    protected override void cmdObject(string filename, float x, float y, float rotation, float scale, int priority)
    {
        LockEngine();
        controller.ShowObject(filename, new Vector2(x, y), rotation, scale, priority);
    }

    protected override void cmdHideObject(string filename)
    {
        controller.RemoveObject(filename);
    }

    protected override void cmdMoveObjectTo(string filename, float x, float y, float second)
    {
        // The tween runs for the given time and Wait locks for the same time, so the next command
        // starts after the motion ends.
        controller.MoveObjectTo(filename, new Vector2(x, y), second);
        Wait(second);
    }

    protected override void cmdRotateObjectTo(string filename, float rotation, float second)
    {
        controller.RotateObjectTo(filename, rotation, second);
        Wait(second);
    }

    protected override void cmdScaleObjectTo(string filename, float scale, float second)
    {
        controller.ScaleObjectTo(filename, scale, second);
        Wait(second);
    }

    protected override void cmdBackground(string filename)
    {
        LockEngine();
        controller.ShowBackground(filename);
    }

    protected override void cmdBackgroundColor(uint color)
    {
        controller.ShowBackgroundColor(ToColor(color));
    }

    protected override void cmdFadeOut(uint color, float second)
    {
        controller.FadeOut(ToColor(color), second);
        Wait(second);
    }

    protected override void cmdFadeIn(uint color, float second)
    {
        controller.FadeIn(ToColor(color), second);
        Wait(second);
    }

    protected override void cmdShakeScreen(float second)
    {
        controller.ShakeScreen(second);
        Wait(second);
    }

    protected override void cmdUpDownWipeClose(float second)
    {
        controller.UpDownWipeClose(second);
        Wait(second);
    }

    protected override void cmdUpDownWipeOpen(float second)
    {
        controller.UpDownWipeOpen(second);
        Wait(second);
    }

    protected override void cmdEffect(uint effect, uint position)
    {
        controller.ShowEffect(ToEffect(effect), ToStandPosition(position));
    }

    protected override void cmdHideEffect(uint effect, uint position)
    {
        controller.RemoveEffect(ToEffect(effect), ToStandPosition(position));
    }

    /// <summary>
    /// Starting music locks the engine like the other resource-backed commands, while stopping it
    /// does not.
    /// </summary>
    protected override void cmdBGM(string filename)
    {
        LockEngine();
        controller.PlayBgm(filename);
    }

    protected override void cmdStopBGM()
    {
        controller.StopBgm();
    }

    protected override void cmdSE(string filename)
    {
        LockEngine();
        controller.PlaySe(filename);
    }
    
    protected override void cmdVibrate()
    {
    	controller.vibrate();
    }

    protected override void cmdText(string text)
    {
        LockEngine();
        controller.AddText(text);
    }

    /// <summary>
    /// The script stays locked while the choices are shown; EndOfSelect brings the chosen index
    /// back through OnEvent.
    /// </summary>
    protected override void cmdSelect(params string[] args)
    {
        LockEngine();
        controller.ShowSelect(args);
    }

    /// <summary>
    /// Maps the script's position constants to stand positions; any other value logs a warning and
    /// falls back to Center.
    /// </summary>
    private ADV.StandPosition ToStandPosition(uint value)
    {
        switch (value)
        {
            case 536875009: return ADV.StandPosition.All;
            case 536875010: return ADV.StandPosition.Center;
            case 536875011: return ADV.StandPosition.Left;
            case 536875012: return ADV.StandPosition.Right;
            default : Log.Warn("invalid position value:" + value);
                      return ADV.StandPosition.Center;
        }
    }

    private ADV.Effect ToEffect(uint value)
    {
        // S_All is compared before the table and maps to Effect.All; unknown values warn and fall
        // back to SplashHeart.
        if (value == S_All) return ADV.Effect.All;
        switch (value)
        {
            case 536875041:         return ADV.Effect.SplashHeart;
            case 536875042:         return ADV.Effect.SplashShine;
            case 536875043:         return ADV.Effect.AngrySign;
            case 536875044:         return ADV.Effect.LaughSign;
            case 536875045:         return ADV.Effect.SadSign;
            default: Log.Warn("invalid effect value:" + value);
                     return ADV.Effect.SplashHeart;
        }
    }

    /// <summary>
    /// Unknown character effect values log a warning and fall back to Normal.
    /// </summary>
    private ADV.CharEffect ToCharEffect(uint value)
    {
        switch (value)
        {
            case 536875057: return ADV.CharEffect.Normal;
            case 536875058: return ADV.CharEffect.Shadow;
            default : Log.Warn("invalid char effect value:" + value);
                      return ADV.CharEffect.Normal;
        }
    }

    /// <summary>
    /// Reads the value as 0xRRGGBB and ignores the top byte; alpha is always 1. For 0xFF8000, r =
    /// 255/255 = 1, g = 128/255 ≈ 0.502 and b = 0.
    /// </summary>
    private Color ToColor(uint value)
    {
        float r = ((value >> 16) & 0xFF) / 255f;
        float g = ((value >> 8)  & 0xFF) / 255f;
        float b = (value & 0xFF)         / 255f;

        return new Color(r, g, b);
    }

    /// <summary>
    /// Locks the engine and asks the controller for a timer, so the script resumes when the
    /// controller reports EndOfTime.
    /// </summary>
    private void Wait(float second)
    {
        LockEngine();
        controller.CallForTime(second);
    }
}
