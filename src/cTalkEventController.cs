/*
 * Applies a talk state received from the server to an ADV scene that has a single character slot
 * in the centre. It compares the request with what is already on screen, so a background,
 * character, BGM, effect or object that is already shown is not restarted. A state that names a
 * scenario starts that adventure instead and ignores every other field. The remaining public
 * methods pass single commands (effects by name, objects, sounds) on to the same `cADVController`.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static ADV;
using VIPNetworkAPI;

[DisallowMultipleComponent]
[RequireComponent(typeof(cADVController))]
public class cTalkEventController : cMonoBehaviourEx
{
    /// <summary>
    /// Every character, face and effect call in this class targets this one stand position.
    /// </summary>
    const StandPosition CharPosition = StandPosition.Center;

    /// <summary>
    /// Maps effect names from the server to `Effect` values; `ToEffect` returns null for any name
    /// not listed here.
    /// </summary>
    static readonly Dictionary<string, Effect> EffectMap = new Dictionary<string, Effect>
    {
        {"all", Effect.All},
        {"splashHeart", Effect.SplashHeart},
        {"splashShine", Effect.SplashShine},
        {"angrySign", Effect.AngrySign},
        {"laughSign", Effect.LaughSign},
        {"sadSign", Effect.SadSign},
    };

    cADVController advController;

    protected override void Awake()
    {
        base.Awake();
        advController = GetComponent<cADVController>();
    }

    /// <summary>
    /// Name of the BGM last started here, so that a repeated `PlayBgm` with the same file does not
    /// restart the track; `StopBgm` resets it to null.
    /// </summary>
    string playingBgm;

    public void SetState(ResGetEventTalkState state)
    {
        // A scenario takes over the whole scene and returns to the "Talk" scene afterwards, so the
        // other fields are not applied.
        if (!string.IsNullOrEmpty(state.scenario))
        {
            StartScenario(state.scenario);
            return;
        }

        if (!string.IsNullOrEmpty(state.background))
        {
            ShowBackground(state.background);
        }
        else
        {
            RemoveBackground();
        }

        if (!string.IsNullOrEmpty(state.character))
        {
            ShowCharacter(state.character, state.face);
        }
        else
        {
            RemoveCharacter();
        }

        if (!string.IsNullOrEmpty(state.bgm))
        {
            PlayBgm(state.bgm);
        }
        else
        {
            StopBgm();
        }

        ReplaceEffect(state.effects);

        ReplaceObject(state.objects);

        // Only a non-empty still is acted on; an empty one leaves whatever is already there.
        if (!string.IsNullOrEmpty(state.still))
        {
            ShowExternalImage(state.still);
        }


    }

    /// <summary>
    /// Effects can only sit on a character, so nothing is done while the centre slot is empty. A
    /// null or empty list removes all effects; otherwise the effects are set-diffed against those
    /// already on the character.
    /// </summary>
    void ReplaceEffect(List<string> effects)
    {
        if (!advController.spriteController.IsCharacterExist(CharPosition))
        {
            return;
        }

        if (effects == null || effects.Count == 0)
        {
            advController.RemoveEffect(Effect.All, CharPosition);
            return;
        }

        var chara = advController.spriteController.GetCharacter(CharPosition, false);
        if (chara == null)
        {
            return;
        }
        var existEffects = chara.GetEffects();
        // Unknown names become null in `ToEffect` and are dropped here, so a list of unknown names
        // shows nothing new but still removes the existing effects.
        var thisEffects = effects.Select(n => ToEffect(n)).Where((n, i) => n.HasValue).Select(n => n.Value);
        // Shows the requested effects that are missing; `Except` works as a set, so a name given
        // twice is shown once.
        foreach (var del in thisEffects.Except(existEffects))
        {
            advController.ShowEffect(del, CharPosition);
        }
        // Removes the effects on the character that are no longer requested.
        foreach (var del in existEffects.Except(thisEffects))
        {
            advController.RemoveEffect(del, CharPosition);
        }
    }

    /// <summary>
    /// Each requested object either claims an object already on screen that matches it or is
    /// created. Existing objects that no request claimed are dismissed with `Bye`. A null or empty
    /// list clears every object.
    /// </summary>
    void ReplaceObject(List<EventTalkObject> objects)
    {
        if (objects == null || objects.Count == 0)
        {
            advController.RemoveAllObject();
            return;
        }
        var existsObjects = advController.spriteController.GetAllObjects();
        foreach (var obj in objects)
        {
            var this_obj = GetThisObject(obj, existsObjects);
            if (this_obj == null)
            {
                this.ShowObject(obj.filename, obj.x, obj.y, obj.rotation, obj.scale, obj.priority);
            }
            else
            {
                // A claimed object is taken out of the candidate list, so two identical requests
                // need two separate existing objects, and the second one is created if only one
                // exists.
                existsObjects.Remove(this_obj);
            }
        }
        foreach (var del_obj in existsObjects)
        {
            del_obj.Bye();
        }
    }

    /// <summary>
    /// Finds an existing sprite with the same file and priority whose transform matches the
    /// requested placement within tolerance. The request position is first turned into game
    /// coordinates, using the sprite's size, so that it can be compared with `anchoredPosition`.
    /// </summary>
    cNovelSprite GetThisObject(EventTalkObject obj, List<cNovelSprite> existsObjects)
    {
        foreach (var exists in existsObjects)
        {
            var tf = exists.transform as RectTransform;
            var pos = cADVController.ToGamePosition(new Vector2(obj.x, obj.y), exists.size);
            // Position must agree within 1 unit, rotation within 1 degree measured by `DeltaAngle`
            // (359.5 and 0 give 0.5, which matches), and scale on both axes within 0.01.
            if (obj.filename == exists.sourceName &&
                obj.priority == exists.priority &&
                EqualValue(pos.x, tf.anchoredPosition.x, 1) &&
                EqualValue(pos.y, tf.anchoredPosition.y, 1) &&
                EqualValue(Mathf.DeltaAngle(obj.rotation, tf.localEulerAngles.z), 0f, 1f) &&
                EqualValue(obj.scale, tf.localScale.x, 0.01f) &&
                EqualValue(obj.scale, tf.localScale.y, 0.01f))
            {
                return exists;
            }
        }
        return null;
    }

    /// <summary>
    /// Strict comparison: a difference exactly equal to `eps` does not count as equal.
    /// </summary>
    bool EqualValue(float a, float b, float eps)
    {
        return Mathf.Abs(a - b) < eps;
    }

    public void ResetScene()
    {
        advController.RemoveBackground();
        advController.RemoveCharacter(CharPosition);
        advController.RemoveAllObject();
        advController.RemoveEffect(Effect.All, CharPosition);
        StopBgm();
    }

    /// <summary>
    /// Skips reloading when the same file is already the background.
    /// </summary>
    public void ShowBackground(string filename)
    {
        var back = advController.spriteController.GetBackground(false);
        if (back != null && back.sourceName == filename)
        {
            return;
        }
        advController.ShowBackground(filename);
    }

    public void RemoveBackground()
    {
        advController.RemoveBackground();
    }

    /// <summary>
    /// When the same character file is already shown, only the face is changed, and only if it
    /// differs; any other file replaces the character with a normal entrance.
    /// </summary>
    public void ShowCharacter(string filename, int faceNumber)
    {
        var back = advController.spriteController.GetCharacter(CharPosition, false);
        if (back != null && back.sourceName == filename)
        {
            if (back.faceNumber != faceNumber)
            {
                advController.SetFace(faceNumber, CharPosition);
            }
            return;
        }
        advController.ShowCharacter(filename, faceNumber, CharPosition, CharEffect.Normal);
    }

    public void SetFace(int faceNumber)
    {
        var back = advController.spriteController.GetCharacter(CharPosition, false);
        if (back != null && back.faceNumber == faceNumber)
        {
            return;
        }
        advController.SetFace(faceNumber, CharPosition);
    }

    public void RemoveCharacter()
    {
        if (advController.spriteController.IsCharacterExist(CharPosition))
        {
            advController.RemoveCharacter(CharPosition);
        }
    }

    public void PlayBgm(string filename)
    {
        if (filename == playingBgm)
        {
            return;
        }
        playingBgm = filename;
        advController.PlayBgm(filename);
    }

    public void StopBgm()
    {
        playingBgm = null;
        advController.StopBgm();
    }

    public void PlaySe(string filename)
    {
        advController.PlaySe(filename);
    }

    public void ShowEffect(string type)
    {
        var effect = ToEffect(type);
        if (effect != null)
        {
            advController.ShowEffect(effect.Value, CharPosition);
        }
        else
        {
            Log.Error("invalid effect: " + type);
        }
    }

    public void RemoveEffect(string type)
    {
        var effect = ToEffect(type);
        if (effect != null)
        {
            advController.RemoveEffect(effect.Value, CharPosition);
        }
        else
        {
            Log.Error("invalid effect: " + type);
        }
    }

    public void ShowObject(string filename, float x, float y, float rotation, float scale, int priority)
    {
        advController.ShowObject(filename, new Vector2(x, y), rotation, scale, priority);
    }

    public void RemoveObject(string filename)
    {
        advController.RemoveObject(filename);
    }

    public void MoveObjectTo(string filename, float x, float y, float time)
    {
        advController.MoveObjectTo(filename, new Vector2(x, y), time);
    }

    public void RotateObjectTo(string filename, float rotation, float time)
    {
        advController.RotateObjectTo(filename, rotation, time);
    }

    public void ScaleObjectTo(string filename, float scale, float time)
    {
        advController.ScaleObjectTo(filename, scale, time);
    }

    public void StartScenario(string filename)
    {
        // The adventure is set to return to the "Talk" scene when it ends.
        var ad = new cVIPSystemManager.AdventureSetting(filename);
        ad.nextScene = "Talk";
        cSystem.VIPSystemMgr.StartAdventure(ad);
    }

    public void ShowExternalImage(string url)
    {
        Log.Warn("still not implements");
    }

    /// <summary>
    /// Returns null rather than throwing for an unknown name; the callers log it or drop it.
    /// </summary>
    static Effect? ToEffect(string name)
    {
        if (EffectMap.ContainsKey(name))
        {
            return EffectMap[name];
        }
        else
        {
            return null;
        }
    }
}
