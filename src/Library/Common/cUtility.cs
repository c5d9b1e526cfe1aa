/*
 * Static helpers for a Unity project: packing colors to and from 32-bit ARGB, an easing curve for
 * scroll speed, searching the Transform hierarchy by name, path or required component names,
 * collecting materials by shader name, mapping screen positions into a virtual resolution,
 * resizing arrays, re-resolving shaders by name, keyed SHA-256 hashing, random alphanumeric
 * strings and re-encoding text. The methods hold no state and do not depend on one another.
 * Hierarchy searches recurse depth-first through children or loop upward through parents. Aspect
 * ratio, screen size and random numbers come from cSystem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Security.Cryptography;
using System.Text;

namespace Library.Common
{
    public class cUtility
    {
        /// <summary>
        /// Length of the scroll deceleration curve in GetScrollMove; times above this yield no
        /// movement.
        /// </summary>
        public static readonly int SCROLL_BASE_FRAME = 30;

        /// <summary>
        /// Each channel is scaled to 0..255 and truncated, not rounded. For example, a=1, r=1,
        /// g=0.5, b=0 gives 255, 255, 127, 0, which packs to 0xFFFF7F00.
        /// </summary>
        public static uint ToArgb(Color color)
        {
            return (uint)(((byte)(color.a * 255)) << 24
                        | ((byte)(color.r * 255)) << 16
                        | ((byte)(color.g * 255)) << 8
                        | ((byte)(color.b * 255)) << 0);
        }

        /// <summary>
        /// Inverse of ToArgb: alpha comes from the top byte and r, g, b from the lower three, each
        /// divided by 255. A round trip can lose the fraction that ToArgb truncated.
        /// </summary>
        public static Color FromArgb(uint argb)
        {
            return new Color((float)((argb >> 16) & 0xFF) / 255.0f,
                               (float)((argb >> 8) & 0xFF) / 255.0f,
                               (float)((argb >> 0) & 0xFF) / 255.0f,
                               (float)((argb >> 24) & 0xFF) / 255.0f);
        }

        /// <summary>
        /// Returns baseSpeed scaled by sin of an angle running from 90° to 180°, a factor that
        /// falls from 1 at time 0 to 0 at time 30. For example, time 15 gives 135°, a factor of
        /// about 0.707.
        /// </summary>
        public static Vector3 GetScrollMove(Vector3 baseSpeed, int time)
        {
            if (time < 0) return Vector3.zero;
            if (time > SCROLL_BASE_FRAME) return Vector3.zero;

            float rad = ((float)time / SCROLL_BASE_FRAME * 90 + 90) * Mathf.Deg2Rad;

            return new Vector3(
                    baseSpeed.x * Mathf.Sin(rad),
                    baseSpeed.y * Mathf.Sin(rad),
                    baseSpeed.z * Mathf.Sin(rad));
        }

        /// <summary>
        /// Delegates to the GameObject overload using the component's own object.
        /// </summary>
        public static string GetHierarchyName(Component obj)
        {
            return GetHierarchyName(obj.gameObject);
        }

        /// <summary>
        /// Builds a slash-separated path from the root down, for example "Root/Panel/Button", by
        /// recursing through parents. A null object yields an empty string.
        /// </summary>
        public static string GetHierarchyName(GameObject obj)
        {
            if (obj == null) return string.Empty;

            return (obj.transform.parent == null) ? obj.name : GetHierarchyName(obj.transform.parent.gameObject) + "/" + obj.name;
        }

        /// <summary>
        /// Clamping first means amounts outside 0..1 stop at the endpoints. For example, (0,0,0) to
        /// (10,20,30) with amount 1.5 returns (10,20,30).
        /// </summary>
        public static Vector3 LerpVector3(Vector3 from, Vector3 to, float amount)
        {
            Vector3 result = from;
            amount = Mathf.Clamp01(amount);

            result.x = Mathf.Lerp(from.x, to.x, amount);
            result.y = Mathf.Lerp(from.y, to.y, amount);
            result.z = Mathf.Lerp(from.z, to.z, amount);

            return result;
        }

        /// <summary>
        /// Only the last path segment is compared against a name; each earlier segment is dropped
        /// by position, one per level of recursion. For example, "A/B/C" from A searches A's
        /// children with "B/C", then their children with "C".
        /// </summary>
        public static Transform GetChild(Transform obj, string path)
        {
            if (path.IndexOf("/") == -1 && obj.name.Equals(path))
                return obj;

            // When the path has no slash, IndexOf gives -1 and nothing is removed. The same name
            // is then searched for among the children, so a single-segment path finds the first
            // depth-first descendant with that name.
            path = path.Remove(0, path.IndexOf("/") + 1);
            for (int i = 0; i < obj.childCount; i++)
            {
                Transform findObj = GetChild(obj.GetChild(i), path);
                if (findObj != null) return findObj;
            }

            return null;
        }

        /// <summary>
        /// Collects obj and every descendant whose name matches, in pre-order. When component type
        /// names are given, a match is added only if it has all of them.
        /// </summary>
        public static Transform[] GetChildren(Transform obj, string name, params string[] need_component)
        {
            List<Transform> tList = new List<Transform>();
            if (obj.name.Equals(name))
            {
                if (need_component != null && need_component.Length > 0)
                {
                    for (int i = 0; i < need_component.Length; i++)
                    {
                        // The object is added only when the loop reaches the last index without
                        // breaking, meaning every listed component was found.
                        if (null == obj.GetComponent(need_component[i])) break;
                        if (i != need_component.Length - 1) continue;
                        tList.Add(obj);
                    }
                }
                else tList.Add(obj);
            }

            for (int i = 0; i < obj.childCount; i++)
            {
                Transform[] tChildren = GetChildren(obj.GetChild(i), name, need_component);
                if (tChildren != null && tChildren.Length > 0) tList.AddRange(tChildren);
            }

            return tList.ToArray();
        }

        /// <summary>
        /// Walks up from obj's parent, excluding obj itself. It returns the nearest ancestor that
        /// has the given name and all listed components, or null at the root. With no component
        /// names, the name alone decides.
        /// </summary>
        public static Transform GetParent(Transform obj, string parent_name, params string[] must_have_script_name)
        {
            if (obj == null) return null;

            Transform temp = obj.parent;

            while (true)
            {
                if (temp == null) return null;

                bool is_got_obj = true;

                if (temp.name == parent_name)
                {
                    for (int i = 0; i < must_have_script_name.Length; i++)
                    {
                        if (temp.GetComponent(must_have_script_name[i]) == null)
                        {
                            is_got_obj = false;
                            break;
                        }
                    }
                    if (is_got_obj) return temp;
                }

                temp = temp.parent;
            }
        }

        /// <summary>
        /// Returns the nearest ancestor that has all listed components. With no names, is_got_obj
        /// stays true, so the immediate parent is returned.
        /// </summary>
        public static Transform GetParentByScript(Transform obj, params string[] must_have_script_name)
        {
            if (obj == null) return null;

            Transform temp = obj.parent;

            while (null != temp)
            {
                bool is_got_obj = true;

                for (int i = 0; i < must_have_script_name.Length; i++)
                {
                    if (null == temp.GetComponent(must_have_script_name[i]))
                    {
                        is_got_obj = false;
                        break;
                    }
                }
                if (is_got_obj) return temp;

                temp = temp.parent;
            }

            return null;
        }

        /// <summary>
        /// Like GetParentByScript but gathers every matching ancestor, nearest first. A null obj
        /// yields null rather than an empty array.
        /// </summary>
        public static Transform[] GetParentsByScript(Transform obj, params string[] must_have_script_name)
        {
            if (obj == null) return null;

            Transform temp = obj.parent;
            List<Transform> tFinds = new List<Transform>();

            while (null != temp)
            {
                bool is_got_obj = true;

                for (int i = 0; i < must_have_script_name.Length; i++)
                {
                    if (null == temp.GetComponent(must_have_script_name[i]))
                    {
                        is_got_obj = false;
                        break;
                    }
                }

                if (is_got_obj) tFinds.Add(temp);

                temp = temp.parent;
            }

            return tFinds.ToArray();
        }

        /// <summary>
        /// Collects, in pre-order over obj and all descendants, the materials whose shader name
        /// exactly equals shader_name. Reading Renderer.materials gives the renderer's own material
        /// instances.
        /// </summary>
        public static Material[] GetMaterialByShaderNameInChildren(Transform obj, string shader_name)
        {
            if (obj == null) return null;

            List<Material> mlist = new List<Material>();

            Renderer render = obj.GetComponent<Renderer>();
            if (render != null)
            {
                Material[] mArr = render.materials;
                if (mArr != null)
                {
                    for (int i = 0; i < mArr.Length; i++)
                    {
                        if (mArr[i].shader.name.Equals(shader_name)) mlist.Add(mArr[i]);
                    }
                }
            }

            for (int j = 0; j < obj.childCount; j++)
            {
                Material[] mArr = GetMaterialByShaderNameInChildren(obj.GetChild(j), shader_name);
                if (mArr != null && mArr.Length > 0)
                    mlist.AddRange(mArr);
            }

            return mlist.ToArray();
        }

        /// <summary>
        /// Each call scans every assembly loaded in the current AppDomain and returns all their
        /// types.
        /// </summary>
        static Func<IList<Type>> sallTypeCache = () =>
        {
            var assems = AppDomain.CurrentDomain.GetAssemblies();
            List<Type> ans = new List<Type>();
            for (int i = 0; i < assems.Length; i++)
                ans.AddRange(assems[i].GetTypes());
            return ans;
        };
        /// <summary>
        /// Matches either the namespace-qualified name or the assembly-qualified name exactly, and
        /// returns the first hit in assembly order or null. Each lookup rescans all loaded types.
        /// </summary>
        public static Type GetTypeFromName(string name)
        {
            Func<IEnumerable<Type>, Type> findType = t =>
            {
            foreach (var v in t)
                if (string.Equals(v.FullName, name) || string.Equals(v.AssemblyQualifiedName, name))
                    return v;
            return null;
            };

            var allTypeCache = sallTypeCache;
            return findType(allTypeCache());
        }

        /// <summary>
        /// Height 1280을 기준 Aspect 수만큼 늘어난 width 값을 만들어낸다. Height는 기본
        /// ex) height : 1280 * 16/9 = width : 2276.44 위치, height : -1280 * 16/9 = width : -2276.44 위치가 계산된다.
        /// </summary>
        public static Vector3 ConvertAspectFromHeight(Vector3 target, float height)
        {
            // A zero aspect component returns zero rather than dividing by it.
            Size aspect = cSystem.GetAspect();
            if (aspect.h == 0 || aspect.w == 0) return Vector3.zero;
            Size screen = cSystem.GetScreenSize();

            // Maps a pixel offset from screen centre into a space of the given height whose width
            // follows the aspect. For example, on 1920x1080 at 16:9 with height 1280, x=960
            // becomes 960/960*(640/9*16) ≈ 1137.8 and y=540 becomes 640.
            target.x = target.x / (screen.w * 0.5f) * ((height * 0.5f) / aspect.h * aspect.w);
            target.y = target.y / (screen.h * 0.5f) * (height * 0.5f);
            return target;
        }

        /// <summary>
        /// Width 720을 기준 Aspect 수만큼 늘어난 height 값을 만들어낸다. width는 기본
        /// ex) width : 720 * 9/16 = height : 405 위치, width : -720 * 9/16 = height : -405 위치가 계산된다.
        /// </summary>
        public static Vector3 ConvertAspectFromWidth(Vector3 target, float width)
        {
            Size aspect = cSystem.GetAspect();
            if (aspect.h == 0 || aspect.w == 0) return Vector3.zero;

            // Uses full screen dimensions from Unity's Screen rather than half sizes. For example,
            // on 1920x1080 at 16:9 with width 720, x=1920 becomes 720 and y=1080 becomes 720/16*9
            // = 405.
            target.x = target.x / Screen.width * width;
            target.y = target.y / Screen.height * width / aspect.w * aspect.h;
            return target;
        }

        /// <summary>
        /// 혹시 모를 배열 일정 사이즈로 맞춰주기
        /// </summary>
        public static void FixedArray<T>(ref T[] data, int len)
        {
            // Replaces the caller's reference. A null array becomes len default elements, and an
            // array of a different length keeps its overlapping prefix. For example, [1,2,3] to
            // length 5 gives [1,2,3,0,0], and to length 2 gives [1,2]. An array already of length
            // len is left as the same instance.
            if (null == data)
                data = new T[len];
            else if (null != data && data.Length != len)
            {
                T[] temp = new T[len];
                for (int i = 0; i < len; i++)
                {
                    if (i > data.Length - 1) continue;
                    temp[i] = data[i];
                }

                data = new T[len];
                for (int i = 0; i < len; i++)
                {
                    data[i] = temp[i];
                }
            }
        }

        /// <summary>
        /// Calls act once per non-null entry of calls, in order; act can be a method such as a
        /// UnityEvent's AddListener.
        /// </summary>
        public static void SetUnityAction(UnityAction<UnityAction> act, params UnityAction[] calls)
        {
            if (act == null) return;
            if (calls == null) return;

            foreach (var v in calls)
            {
                if (v == null) continue;
                act(v);
            }
        }

        /// <summary>
        /// Replaces each material's shader with whatever Shader.Find returns for the same name.
        /// Destroyed or missing renderers and materials are skipped through Unity's object truth
        /// test.
        /// </summary>
        static void ReattachRendererShader_Sub(Renderer[] rens)
        {
            if (rens == null) return;

            foreach (var v in rens)
            {
                if (v && v.materials != null)
                {
                    foreach (var m in v.materials)
                    {
                        if (m && m.shader)
                        {
                            m.shader = Shader.Find(m.shader.name);
                        }
                    }
                }
            }
        }
        public static void ReattachRendererShader(GameObject go, bool include_child = true, bool check_active = true)
        {
            // check_active is passed as GetComponentsInChildren's includeInactive argument, so
            // true also gathers renderers on inactive children.
            var rs = include_child ? go.GetComponentsInChildren<Renderer>(check_active) : go.GetComponents<Renderer>();
            ReattachRendererShader_Sub(rs);
        }
        public static void ReattachRendererShader(Component cmp, bool include_child = true, bool check_active = true)
        {
            var rs = include_child ? cmp.GetComponentsInChildren<Renderer>(check_active) : cmp.GetComponents<Renderer>();
            ReattachRendererShader_Sub(rs);
        }

        /// <summary>
        /// Same shader re-resolution as for renderers, applied to each UI Graphic's material.
        /// </summary>
        static void ReattachGraphicShader_Sub(Graphic[] gs)
        {
            if (gs == null) return;

            foreach (var v in gs)
            {
                if (v.material && v.material.shader)
                {
                    v.material.shader = Shader.Find(v.material.shader.name);
                }
            }
        }
        public static void ReattachGraphicShader(GameObject go, bool include_child = true, bool check_active = true)
        {
            var gs = include_child ? go.GetComponentsInChildren<Graphic>(check_active) : go.GetComponents<Graphic>();
            ReattachGraphicShader_Sub(gs);
        }
        public static void ReattachGraphicShader(Component cmp, bool include_child = true, bool check_active = true)
        {
            var gs = include_child ? cmp.GetComponentsInChildren<Graphic>(check_active) : cmp.GetComponents<Graphic>();
            ReattachGraphicShader_Sub(gs);
        }

        /// <summary>
        /// 데이터를 SHA256 으로 해싱 한 문자열 반환
        /// </summary>
        public static String GetHashSHA256(byte[] data)
        {
            // The hash is an HMAC keyed with the UTF-8 bytes of cnxDefine.SHA256_KEY, so it
            // differs from a plain SHA-256 digest of the data.
            byte[] keyBytes = Encoding.UTF8.GetBytes(cnxDefine.SHA256_KEY);
            // 해싱 객체 선언
            using (var hmac = new HMACSHA256(keyBytes))
            {
                // 입력 값 해싱
                byte[] hash = hmac.ComputeHash(data);

                // 16진수 문자열로 변환해서 리턴
                StringBuilder builder = new StringBuilder();
                // HMACSHA256 yields 32 bytes, giving 64 uppercase hex characters.
                foreach (byte value in hash)
                    builder.AppendFormat("{0:X2}", value);
                return builder.ToString();
            }
        }

        public static string GetRandomString(int length)
        {
            // The character pool is 10 digits, 26 lowercase and 26 uppercase letters, 62
            // characters in all.
            string temp = string.Format("{0}{1}{2}",
                "0123456789",
                "abcdefghijklmnopqrstuvwxyz",
                "ABCDEFGHIJKLMNOPQRSTUVWXYZ");

            List<char> data = new List<char>();
            for (int i = 0; i < length; i++)
            {
                // Each character is picked independently through cSystem.GetRandom. A length of
                // zero or less returns an empty string.
                int rand = cSystem.GetRandom(0, temp.Length - 1);
                char alpha = temp[rand];
                data.Add(alpha);
            }

            return new string(data.ToArray());
        }

        public static string ConvertEncoding(string src, Encoding dst_encording)
        {
            // The string's own UTF-16 bytes are the source, so every character reaches the conversion.
            byte[] tSrcBytes = Encoding.Unicode.GetBytes(src);
            // Characters the target encoding cannot represent are handled by that encoding's
            // fallback before the bytes are decoded back into a string.
            byte[] tDstBytes = Encoding.Convert(Encoding.Unicode, dst_encording, tSrcBytes);

            string tDst = dst_encording.GetString(tDstBytes);
            return tDst;
        }
    }
}
