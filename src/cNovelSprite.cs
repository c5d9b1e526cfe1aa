/*
 * Drives one scene image, which is an object, a character or a background. The Setup methods set
 * its priority and size. It fades in on Start and fades out and destroys itself in Bye. It tweens
 * position, rotation and scale, switches faces, and adds or removes effect children named by a
 * prefix. Destroyed children are renamed first, so lookups by name skip them while Unity's
 * deferred destroy is still pending.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class cNovelSprite : cMonoBehaviourEx
{
    public enum Type { Object, Character, Background, }

    private const float FadeTime = 0.3f;
    private const string RemoveMarkPrefix = "__removed_";
    private const string EffectNamePrefix = "__effect_";
    private static readonly Vector2 BackgroundSize = new Vector2(723.6f, 1286.4f);
    
    public Type type;
    public int priority;
    public string sourceName = string.Empty;
    public ADV.StandPosition standPosition = ADV.StandPosition.Center;
    public int faceNumber = -1;
    public Vector2 size;
    private bool dying;
    private cNovelSpriteFade _fade;

    private cNovelSpriteFade fade
    {
        get
        {
            if (_fade == null)
            {
                _fade = Utils.GetOrAddComponent<cNovelSpriteFade>(gameObject);
            }
            return _fade;
        }
    }

    protected override void Start()
    {
        base.Start();
        if (name == null)
        {
            name = sourceName;
        }
        // Every sprite fades in over FadeTime from the frame it starts.
        StartCoroutine(Utils.UpdateForSecond(FadeTime, (f) => fade.SetValue(f), null));
    }

    public void SetupObject(Sprite sprite, int priority)
    {
        type = Type.Object;
        this.priority = priority;
        // Objects keep the sprite's own pixel size.
        SetSprite(sprite, sprite.rect.size);
    }

    public void SetupBackground(Sprite sprite, Color color)
    {
        type = Type.Background;
        // Backgrounds get a fixed size and priority -2.
        priority = -2;
        SetSprite(sprite, BackgroundSize);
        GetComponent<Image>().color = color;
        fade.ignoreBlack = true;
    }

    public void SetupCharacter(ADV.StandPosition position)
    {
        type = Type.Character;
        priority = ADV.CharacterPriority(position);
        standPosition = position;
        (transform as RectTransform).anchoredPosition = ADV.CharacterLocation(position);
        faceNumber = 0;
    }

    public void MoveTo(Vector2 target, float second)
    {
        // The tween reports each value by calling __UpdateMoveTo by name, so that method must stay
        // public and keep its name.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", (gameObject.transform as RectTransform).anchoredPosition,
            "to", target,
            "time", second,
            "onupdatetarget", gameObject,
            "onupdate", "__UpdateMoveTo"
        ));
    }

    public void __UpdateMoveTo(Vector2 newValue)
    {
        (gameObject.transform as RectTransform).anchoredPosition = newValue;
    }

    public void RotateTo(float rotation, float second)
    {
        iTween.RotateTo(gameObject, iTween.Hash("z", rotation, "islocal", true, "time", second));
    }

    public void ScaleTo(float scale, float second)
    {
        iTween.ScaleTo(gameObject, iTween.Hash("x", scale, "y", scale, "time", second));
    }

    public void SetFace(int no)
    {
        var face = transform.FindChild("Face");
        if (face == null)
        {
            return;
        }
        var max = face.childCount;
        if (max <= 0)
        {
            return;
        }
        // A number outside the face range, as judged by Utils.IsBetween, keeps the current face.
        // With 3 faces, SetFace(5) leaves the face unchanged, and if faceNumber is still -1, every
        // face is hidden.
        faceNumber = Utils.IsBetween(no, 0f, max - 1) ? no : faceNumber;
        for (int i = 0; i < max; i++)
        {
            var child = face.GetChild(i);
            child.SafeSetActivate(i == faceNumber);
        }
    }

    public void SetCharEffect(ADV.CharEffect effect)
    {
        switch (effect)
        {
            case ADV.CharEffect.Normal:
                // Normal and Shadow swap the material on every Image in the sprite, including its
                // children.
                SetMaterial(CommonResource.Material.Transparent.Get());
                break;
            case ADV.CharEffect.Shadow:
                SetMaterial(CommonResource.Material.Solid.Get());
                break;
            default:
                Log.Error("invalid char effect: " + effect);
                return;
        }
    }

    private void SetMaterial(Material material)
    {
        foreach (var image in GetComponentsInChildren<Image>())
        {
            image.material = material;
        }
    }

    public void SetEffect(ADV.Effect effect)
    {
        if (effect == ADV.Effect.All)
        {
            Log.Warn("Effect.All can not be set");
            return;
        }

        var name = GetEffectName(effect);
        // The child name holds the effect, so each effect is added at most once per sprite.
        if (transform.FindChild(name))
        {
            Log.Info("effect already exists: " + effect);
            return;
        }
        var pos = Vector2.zero;
        // The effect is placed at the sprite's "Center" child if it has one, and otherwise at the
        // sprite's origin.
        var point = transform.Find("Center");
        if (point != null)
        {
            pos = (point as RectTransform).anchoredPosition;
        }
        // The prefab path is looked up by the effect's enum value.
        var path = CommonResource.PrefabResourcePath.AdventureEffect[(int)effect];
        var prefab = Resources.Load<GameObject>(path);
        var go = Utils.InstantiateWithParent(prefab, this);
        go.name = name;
        (go.transform as RectTransform).anchoredPosition = pos;
    }

    public void RemoveEffect(ADV.Effect effect)
    {
        if (effect == ADV.Effect.All)
        {
            // Looping by index is sound here because Destroy is deferred, so child indexes do not
            // shift during the loop.
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                if (IsEffect(child.gameObject))
                {
                    DestroyItem(child.gameObject);
                }
            }
        }
        else
        {
            var name = GetEffectName(effect);
            var obj  = transform.FindChild(name);
            if (obj != null)
            {
                DestroyItem(obj.gameObject);
            }
        }
    }

    public System.Collections.Generic.List<ADV.Effect> GetEffects()
    {
        var result = new System.Collections.Generic.List<ADV.Effect>();
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            if (IsEffect(child.gameObject))
            {
                // Items already being destroyed carry the removal prefix, so they are not
                // reported.
                result.Add(ToEffect(child.name));
            }
        }
        return result;
    }

    public void Bye()
    {
        if (dying) return;
        dying = true;
        // The dying flag stops a second Bye from starting another fade-out and destroy.
        StartCoroutine(Utils.UpdateForSecond(FadeTime, (f) => fade.SetValue(1 - f), () => {
            DestroyItem(gameObject);
        }));
    }

    private void SetSprite(Sprite sprite, Vector2 size)
    {
        GetComponent<Image>().sprite = sprite;
        (transform as RectTransform).sizeDelta = size;
        this.size = size;
    }

    static private string GetEffectName(ADV.Effect effect)
    {
        return EffectNamePrefix + effect.ToString();
    }

    static private ADV.Effect ToEffect(string name)
    {
        name = name.Replace(EffectNamePrefix, string.Empty);
        ADV.Effect result;
        try
        {
            // Parsing ignores case; a name that does not parse is logged and returned as
            // Effect.All.
            result = (ADV.Effect)Enum.Parse(typeof(ADV.Effect), name, true);
        }
        catch (Exception)
        {
            Log.Error("not ADV.Effect name: " + name);
            result = ADV.Effect.All;
        }
        return result;
    }

    static private bool IsEffect(GameObject go)
    {
        return go.name.StartsWith(EffectNamePrefix);
    }

    static private void DestroyItem(GameObject go)
    {
        // The rename takes effect at once while Destroy waits until the end of the frame, so the
        // dying object no longer matches effect lookups and a new effect of the same kind can be
        // added in the same frame.
        go.name = RemoveMarkPrefix + go.name;
        Destroy(go);
    }
}
