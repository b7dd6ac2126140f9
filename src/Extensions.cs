/*
 * Extension helpers used across the game: nearest-point search, name-based searches in a transform
 * hierarchy, counting dictionaries keyed by AtTemplate, key/value operations on PartProperty
 * lists, batch calls on Controllable lists, mesh colour fills, angle wrapping and RectTransform
 * world-space conversions. Most methods stand alone. A few build on each other: the Transform
 * GetClosest copies positions and calls the Vector3 version, the Transform FindContains feeds its
 * children to the array overload, SetByKey calls RemoveByKey, and Find delegates to FindRecursive
 * when recursive is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Extensions
{
    /// <summary>
    /// Returns the index of the element nearest to value, or -1 when others is empty.
    /// </summary>
    public static int GetClosest(this Vector3 value, Vector3[] others)
    {
        // Starting bound is 10000, so only a point strictly closer than 10000 units can be picked;
        // if every point is that far, -1 is returned and callers must check before indexing.
        float minValue = 000010000f;
        float eval;
        int index = -1;
        for (int i = 0; i < others.Length; i++)
        {
            eval = Vector3.Distance(value, others[i]);
            // Strict comparison means that on equal distances the earlier index wins.
            if (eval < minValue)
            {
                minValue = eval;
                index = i;
            }
        }
        return index;
    }
    /// <summary>
    /// Copies the world positions into a parallel array, so the returned index refers to the same
    /// slot in others.
    /// </summary>
    public static int GetClosest(this Transform value, Transform[] others)
    {
        Vector3[] vectors = new Vector3[others.Length];
        for (int i = 0; i < others.Length; i++)
        {
            vectors[i] = others[i].position;
        }
        return value.position.GetClosest(vectors);
    }
    /// <summary>
    /// Bounds are the local rect edges offset by the world position; the transform's rotation and
    /// scale are not applied. Despite the names, top and bottom hold the x bounds and left and
    /// right the y bounds. Points exactly on an edge count as inside.
    /// </summary>
    public static bool ContainsWorldSpace(this RectTransform value, Vector2 pos)
    {
        float top = value.rect.xMin + value.transform.position.x;
        float bottom = value.rect.xMax + value.transform.position.x;
        float left = value.rect.yMin + value.transform.position.y;
        float right = value.rect.yMax + value.transform.position.y;
        if (pos.x < top)
            return false;
        if (pos.x > bottom)
            return false;
        if (pos.y < left)
            return false;
        if (pos.y > right)
            return false;
        return true;
    }
    /// <summary>
    /// Adds together percentages like this:
    /// value = 0.5f, add = 0.75f => 1.25f (125%)
    /// </summary>
    public static float AddPercentages(this float value, float add)
    {
        // 1 stands for 100%, so the offsets of both values from 1 are summed: 1.2 and 1.1 give 1.2
        // - 1 + 1.1 = 1.3.
        return value - 1f + add;
    }
    /// <summary>
    /// GetComponentsInChildren includes the parent itself and, with its default argument, only
    /// active objects. The first name starting with the prefix (current culture, case ignored) is
    /// returned.
    /// </summary>
    public static bool FindStartingWith(this Transform parent, string nameBeginsWith, out Transform result)
    {
        foreach (var child in parent.GetComponentsInChildren<Transform>())
        {
            if (child.name.StartsWith(nameBeginsWith, StringComparison.CurrentCultureIgnoreCase))
            {
                result = child;
                return true;
            }
        }
        result = null;
        return false;
    }
    /// <summary>
    /// Same search as FindStartingWith, but it collects every match; result is never null, and the
    /// return value is true when it holds at least one entry.
    /// </summary>
    public static bool FindAllStartingWith(this Transform parent, string nameBeginsWith, out List<Transform> result)
    {
        result = new List<Transform>();
        foreach (var child in parent.GetComponentsInChildren<Transform>())
        {
            if (child.name.StartsWith(nameBeginsWith, StringComparison.CurrentCultureIgnoreCase))
                result.Add(child);
        }
        return result.Count > 0;
    }

    public static bool FindContains(this Transform parent, string substr, out Transform result)
    {
        return FindContains(parent.GetComponentsInChildren<Transform>(), substr, out result);
    }

    /// <summary>
    /// Both sides are lowered with the invariant culture, so the match ignores case. The first
    /// match in array order wins, and an empty substr matches the first element.
    /// </summary>
    public static bool FindContains(this Transform[] collection, string substr, out Transform result)
    {
        result = null;
        foreach (var child in collection)
        {
            if (child.name.ToLowerInvariant().Contains(substr.ToLowerInvariant()))
            {
                result = child;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The non-recursive branch uses Unity's Transform.Find, which looks only at direct children or
    /// at a slash-separated path. The recursive branch searches the whole subtree.
    /// </summary>
    public static Transform Find(this Transform parent, string nameToFind, bool recursive)
    {
        Transform result;
        if (recursive)
        {
            result = FindRecursive(parent, nameToFind);
        }
        else
        {
            result = parent.Find(nameToFind);
        }
        return result;
    }
    /// <summary>
    /// Depth-first pre-order search: each child is compared before its own children are searched,
    /// and the parent itself is never compared. Names must match exactly, case included.
    /// </summary>
    private static Transform FindRecursive(Transform parent, string nameToFind)
    {
        foreach (Transform item in parent)
        {
            if (item.name == nameToFind)
            {
                return item;
            }
            else
            {
                Transform transform = FindRecursive(item, nameToFind);
                // Unity's bool conversion is false for null or destroyed transforms, so a failed
                // branch lets the loop go on to the next sibling.
                if (transform)
                {
                    return transform;
                }
            }
        }
        return null;
    }

    public static bool Contains(this List<InfoOnPart> collection, Part p)
    {
        foreach (var item in collection)
        {
            if (item.Compare(p))
                return true;
        }
        return false;
    }
    /// <summary>
    /// Gathers every item that Compare accepts, removes the first of them from collection and
    /// returns it, so the list shrinks on each successful call; returns null when nothing matches.
    /// </summary>
    public static InfoOnPart TakeBest(this List<InfoOnPart> collection, Part p)
    {
        List<InfoOnPart> eligible = new List<InfoOnPart>();
        foreach (var item in collection)
        {
            if (item.Compare(p))
            {
                eligible.Add(item);
            }
        }
        if (eligible.Count > 0)
        {
            eligible.OrderBy(a => a.mSurface);
            eligible.OrderBy(a => a.mCoating);
            collection.Remove(eligible[0]);
            return eligible[0];
        }
        return null;
    }
    public static void Zero(this Transform t)
    {
        // Resets world position and rotation; LocalZero does the same relative to the parent.
        t.position = Vector3.zero;
        t.rotation = Quaternion.Euler(0f, 0f, 0f);
    }
    public static void LocalZero(this Transform t)
    {
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.Euler(0f, 0f, 0f);
    }
    /// <summary>
    /// SetParent keeps the world position by default, so the local values are zeroed afterwards to
    /// snap the object onto the parent's origin.
    /// </summary>
    public static void LocalZero(this Transform t, Transform parent)
    {
        t.SetParent(parent);
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.Euler(0f, 0f, 0f);
    }
    /// <summary>
    /// Treats the dictionary as a count per template; None is never counted.
    /// </summary>
    public static void Increment(this Dictionary<AtTemplate, int> original, AtTemplate key)
    {
        if (key == AtTemplate.None)
            return;
        if (original.ContainsKey(key))
        {
            original[key]++;
        }
        else
        {
            original.Add(key, 1);
        }
    }
    /// <summary>
    /// Missing keys are ignored. A count that drops below 1 removes the key, so the dictionary
    /// never holds zero or negative counts.
    /// </summary>
    public static void Reduction(this Dictionary<AtTemplate, int> original, AtTemplate key)
    {
        if (original.ContainsKey(key))
        {
            original[key]--;
            if (original[key] < 1)
            {
                original.Remove(key);
            }
        }
    }

    /// <summary>
    /// Converts a list of AtTemplate to int[] for saving purposes.
    /// </summary>
    public static int[] ToInt(this List<AtTemplate> original)
    {
        int[] result = new int[original.Count];
        for (int i = 0; i < result.Length; i++)
        {
            // Stores the enum's underlying int; ToAtTempl casts back without range checks, so
            // unknown ints become unnamed enum values.
            result[i] = (int)original[i];
        }
        return result;
    }
    /// <summary>
    /// Converts an int array to a list of AtTemplates, used in decklist loading.
    /// </summary>
    public static List<AtTemplate> ToAtTempl(this int[] original)
    {
        List<AtTemplate> result = new List<AtTemplate>(original.Length);
        foreach (var r in original)
        {
            result.Add((AtTemplate)r);
        }
        return result;
    }

    /// <summary>
    /// Modifies specified color channel/s of the color.
    /// </summary>
    public static Color32 Modify(this Color32 original, byte target, ColChannel c)
    {
        byte red = original.r;
        byte green = original.g;
        byte blue = original.b;
        byte alpha = original.a;
        // Only the selected channel is replaced. Any other ColChannel value returns an unchanged
        // copy.
        switch (c)
        {
            case ColChannel.alpha_sec_paint:
                alpha = target;
                break;
            case ColChannel.red_coating:
                red = target;
                break;
            case ColChannel.green_surface:
                green = target;
                break;
            case ColChannel.blue_main_paint:
                blue = target;
                break;
            default:
                break;
        }
        return new Color32(red, green, blue, alpha);
    }

    /// <summary>
    /// Convert a collection of MonoBehaviours to an array of IClickables.
    /// </summary>
    public static IClickable[] ToClickArray<T>(this List<T> original)
    {
        IClickable[] array = new IClickable[original.Count];
        for (int i = 0; i < original.Count; i++)
        {
            // Entries that do not implement IClickable are logged and left null, so indices still
            // line up with original.
            array[i] = original[i] as IClickable;
            if (array[i] == null)
            {
                Debug.LogError($"{original[i]} does not derive from IClickable!");
            }
        }
        return array;
    }

    /// <summary>
    /// Determines whether a List of ExtraProperties has an element with the specified key
    /// </summary>
    public static bool Contains(this List<PartProperty> original, ExtraProperty key)
    {
        foreach (var item in original)
        {
            if (item.Key == key)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Determines whether a List of ExtraProperties has an element with the specified key
    /// </summary>
    public static bool GetByKey(this List<PartProperty> original, ExtraProperty key)
    {
        // Behaves exactly like Contains for PartProperty lists.
        foreach (var item in original)
        {
            if (item.Key == key)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Determines whether a List of ExtraProperties has an element with the specified key
    /// and returns said element if found
    /// </summary>
    public static bool GetByKey(this List<PartProperty> original, ExtraProperty key, out PartProperty result)
    {
        foreach (var item in original)
        {
            if (item.Key == key)
            {
                result = item;
                return true;
            }
        }
        result = null;
        return false;
    }

    /// <summary>
    /// Removes an ExtraProperty element with the specified key from this List
    /// </summary>
    public static void RemoveByKey(this List<PartProperty> original, ExtraProperty key)
    {
        // Scans from the end, so only the last element with that key is removed.
        for (int i = original.Count - 1; i >= 0; i--)
        {
            if (original[i].Key == key)
            {
                original.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Sets an ExtraProperty element to the specified value either by modifying an existing
    /// one or adding a new element.
    /// If value is 0, the element is removed if found instead/not added at all.
    /// </summary>
    public static void SetByKey(this List<PartProperty> original, ExtraProperty key, int value)
    {
        // Updates the first matching element in place; a value of 0 removes an element with that
        // key instead, and a new element is added only for non-zero values.
        foreach (var item in original)
        {
            if (item.Key == key)
            {
                if (value == 0)
                {
                    original.RemoveByKey(key);
                    // Returning right after the removal matters: continuing the foreach over a
                    // modified list would throw InvalidOperationException.
                    return;
                }
                item.Value = value;
                return;
            }
        }
        if(value != 0)
        {
            original.Add(new PartProperty(key, value));
        }
    }
    /// <summary>
    /// Adds multiple T to a List&lt;T>
    /// </summary>
    /// <param name="many">params T[]</param>
    public static void Add<T>(this List<T> original, params T[] many)
    {
        // Because an instance method beats an extension method, a call with a single argument goes
        // to List<T>.Add, and this is used only for two or more items or an explicit array.
        foreach (var item in many)
        {
            original.Add(item);
        }
    }

    /// <summary>
    /// Determines whether a List&lt;Tuple&lt;T1,T2>> contains the specified key.
    /// </summary>
    public static bool ContainsKey<T1, T2>(this List<Tuple<T1, T2>> original, T1 key)
    {
        foreach (var item in original)
        {
            // Each Item1 must be non-null, or Equals throws; ContainsValue has the same
            // requirement for Item2.
            if (item.Item1.Equals(key))
                return true;
        }
        return false;
    }
    /// <summary>
    /// Determines whether a List&lt;Tuple&lt;T1,T2>> contains the specified value.
    /// </summary>
    public static bool ContainsValue<T1, T2>(this List<Tuple<T1, T2>> original, T2 value)
    {
        foreach (var item in original)
        {
            if (item.Item2.Equals(value))
                return true;
        }
        return false;
    }
    /// <summary>
    /// Returns the first element in array order that satisfies predicate, or default(T) with false.
    /// </summary>
    public static bool Find<T>(this T[] original, Predicate<T> predicate, out T result)
    {
        foreach (var item in original)
        {
            if (predicate(item))
            {
                result = item;
                return true;
            }
        }
        result = default(T);
        return false;
    }
    public static void Cycle(this List<Workspaces.Controllable> original)
    {
        foreach (var item in original)
        {
            item.Cycle();
        }
    }
    public static void Slide(this List<Workspaces.Controllable> original)
    {
        foreach (var item in original)
        {
            item.Slide(Workspaces.Controllable.Direction.Default, 1f);
        }
    }
    public static void Slide(this List<Workspaces.Controllable> original, Workspaces.Controllable.Direction direction, float speedMod)
    {
        foreach (var item in original)
        {
            item.Slide(direction, speedMod);
        }
    }
    public static void SlideTo(this List<Workspaces.Controllable> original, float f)
    {
        foreach (var item in original)
        {
            item.SlideTo(f);
        }
    }
    /// <summary>
    /// Assigns both factors to every controllable; nothing checks that min is at most max.
    /// </summary>
    public static void SetMinMax(this List<Workspaces.Controllable> original, float min, float max)
    {
        foreach (var item in original)
        {
            item.MinFactor = min;
            item.MaxFactor = max;
        }
    }
    /// <summary>
    /// Each call moves at most moveBy units and turns at most rotateBy degrees, so it is meant to
    /// be called repeatedly. It returns true once arrived.
    /// </summary>
    public static bool MoveAndRotate(this Transform original, Transform target, float moveBy, float rotateBy)
    {
        original.position = Vector3.MoveTowards(original.position, target.position, moveBy);
        original.rotation = Quaternion.RotateTowards(original.rotation, target.rotation, rotateBy);

        // Only the position is tested. Within 0.001 units the transform snaps fully to the target,
        // rotation included, even if the rotation had not yet caught up.
        if (Vector3.Distance(original.position, target.position) < 1e-3)
        {
            original.position = target.position;
            original.rotation = target.rotation;
            return true;
        }

        return false;
    }

    public static void ResetColors(this Mesh m)
    {
        // A new Color32 array holds all-zero entries, so every vertex becomes transparent black.
        m.SetColors(new Color32[m.vertexCount]);
    }
    public static void SetColors(this Mesh m, Color32 c)
    {
        Color32[] colors = new Color32[m.vertexCount];
        for (int i = 0; i < m.vertexCount; i++)
        {
            colors[i] = c;
        }
        m.SetColors(colors);
    }
      
    /// <summary>
    /// Lets callers pass the array elements individually instead of building the array themselves.
    /// </summary>
    public static void Invoke<T>(this UnityEngine.Events.UnityEvent<T[]> unityEvent, params T[] p)
    {
        unityEvent.Invoke(p);
    }
    public static void SetBoolTrue(this Animator a, string param)
    {
        a.SetBool(param, true);
    }
    public static void SetBoolFalse(this Animator a, string param)
    {
        a.SetBool(param, false);
    }
    public static void SetPositionAndRotation(this Transform t, Transform locator)
    {
        t.SetPositionAndRotation(locator.position, locator.rotation);
    }
    public static void ClearRotation(this Transform t)
    {
        t.localRotation = Quaternion.Euler(0f, 0f, 0f);
    }
    public static string Localized(this string term, string category)
    {
        return I2.Loc.LocalizationManager.GetTranslation($"{category}/{term}");
    }
    public static void AttachInstanceToGameObject(this FMOD.Studio.EventInstance instance, Transform t, Rigidbody rb = null)
    {
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(instance, t, rb);
    }
    public static bool IsPlaying(this FMOD.Studio.EventInstance instance)
    {
        FMOD.Studio.PLAYBACK_STATE state;
        instance.getPlaybackState(out state);
        // Any state other than STOPPED counts as playing, including starting, sustaining and
        // stopping.
        return state != FMOD.Studio.PLAYBACK_STATE.STOPPED;
    }
    /// <summary>
    /// Joins items with ", " and trims the trailing separator; null and empty collections return
    /// the words "null" and "empty".
    /// </summary>
    public static string ToStringElements<T>(this ICollection<T> l)
    {
        if (l == null)
            return "null";
        if (l.Count == 0)
            return "empty";
        var sb = new System.Text.StringBuilder();
        foreach (var item in l)
        {
            sb.Append(item);
            sb.Append(", ");
        }
        return sb.ToString().Substring(0, sb.Length - 2);
    }
    /// <summary>
    /// Puts each item on its own line and cuts one trailing character.
    /// </summary>
    public static string ToStringElements<T>(this ICollection<T> l, bool newLines = true)
    {
        if (l.Count == 0)
            return "empty";
        var sb = new System.Text.StringBuilder();
        foreach (var item in l)
        {
            sb.Append(item);
            sb.AppendLine();
        }
        return sb.ToString().Substring(0, sb.Length - 1);
    }
    /// <summary>
    /// Uses LINQ Contains with default equality over the params array.
    /// </summary>
    public static bool IsIn<T>(this T @this, params T[] possibles) => possibles.Contains(@this);
    /// <summary>
    /// Distance with the y components ignored, measured on the horizontal plane.
    /// </summary>
    public static float FlatDistance(this Vector3 v, Vector3 v2)
    {
        return Vector3.Distance(new Vector3(v.x, 0f, v.z), new Vector3(v2.x, 0f, v2.z));
    }
    /// <summary>
    /// Removes characters that are invalid in file names, then prefixes padding if the result is
    /// too short: "a/b" becomes "ab" and then "Playerab". Padding is prefixed, not repeated, so a
    /// short padding can still leave the result below minimumLength.
    /// </summary>
    public static string ToValidFileName(this string s, string padding = "Player", int minimumLength = 3)
    {
        foreach (char c in System.IO.Path.GetInvalidFileNameChars())
        {
            s = s.Replace(c.ToString(), "");
        }
        if (s.Length < minimumLength)
            return $"{padding}{s}";
        return s;

    }
    public static T GetRandomValue<T>(this T[] array)
    {
        // The integer Random.Range excludes its maximum, so every index from 0 to Length - 1 is
        // possible; an empty array throws.
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    /// <summary>
    /// Clamps the Vector3 with the specified min and max values
    /// </summary>
    public static Vector3 Clamp(this Vector3 v, float minX, float minY, float minZ, float maxX, float maxY, float maxZ)
    {
        return new Vector3(Mathf.Clamp(v.x, minX, maxX), Mathf.Clamp(v.y, minY, maxY), Mathf.Clamp(v.z, minZ, maxZ));
    }
    /// <summary>
    /// Clamps the Vector3 with the specified min and max values and returns whether it hit bounds or not.
    /// </summary>
    public static Vector3 Clamp(this Vector3 v, float minX, float minY, float minZ, float maxX, float maxY, float maxZ, out bool overflow)
    {
        // True when any component lies strictly outside its range; a value exactly on a bound is
        // not counted as overflow.
        overflow = v.x < minX || v.x > maxX || v.y < minY || v.y > maxY || v.z < minZ || v.z > maxZ;
        return new Vector3(Mathf.Clamp(v.x, minX, maxX), Mathf.Clamp(v.y, minY, maxY), Mathf.Clamp(v.z, minZ, maxZ));
    }


    /// <summary>
    /// Ensures a Vector3 is wrapped to +/- 180.
    /// </summary>
    public static Vector3 WrapTo180(this Vector3 v)
    {
        // The C# % operator keeps the sign of the dividend, giving values in (-360, 360); one
        // shift of 360 then brings them into [-180, 180]. For example, 370 becomes 10, 200 becomes
        // -160 and -190 becomes 170. Only x and y are wrapped, and z is returned as 0.
        float newX = v.x % 360;
        float newY = v.y % 360;

        if (newX > 180)
            newX -= 360;
        if (newX < -180)
            newX += 360;
        if (newY > 180)
            newY -= 360;
        if (newY < -180)
            newY += 360;

        return new Vector3(newX, newY, 0f);
    }
    /// <summary>
    /// Averages the position of the input array of transforms.
    /// </summary>
    public static Vector3 AverageOfPivots(this Transform[] transforms)
    {
        Vector3 position = Vector3.zero;
        foreach (var item in transforms)
        {
            position += item.position;
        }
        // With an empty array this is 0/0, so every component is NaN.
        return position / transforms.Length;
    }

    public static void CopyRectTransformValues(this RectTransform copyTo, RectTransform copyFrom, bool includeSize = true)
    {
        // Anchors are copied first because offsets and anchoredPosition are interpreted relative
        // to them.
        copyTo.anchorMin = copyFrom.anchorMin;
        copyTo.anchorMax = copyFrom.anchorMax;
        copyTo.offsetMin = copyFrom.offsetMin;
        copyTo.offsetMax = copyFrom.offsetMax;
        copyTo.pivot = copyFrom.pivot;
        copyTo.anchoredPosition = copyFrom.anchoredPosition;
        copyTo.anchoredPosition3D = copyFrom.anchoredPosition3D;
        copyTo.transform.localRotation = copyFrom.transform.localRotation;
        copyTo.transform.localScale = copyFrom.transform.localScale;
        if (includeSize)
        {
            copyTo.sizeDelta = copyFrom.sizeDelta;
        }
    }


    /// <summary>
    /// Gets a world space rect from a rect transform 
    /// </summary>
    public static Rect GetWorldRect(this RectTransform rectTransform)
    {
        Vector3[] corners = new Vector3[4];
        // Unity fills the corners in the order bottom-left, top-left, top-right, bottom-right.
        rectTransform.GetWorldCorners(corners);

        // Get the bottom left corner.
        Vector3 bottomLeft = corners[0];

        // Size is the local rect size times the lossy scale; rotation is not considered.
        Vector2 size = new Vector2(rectTransform.lossyScale.x * rectTransform.rect.size.x, rectTransform.lossyScale.y * rectTransform.rect.size.y);

        return new Rect(bottomLeft, size);
    }

    /// <summary>
    /// Sets a rect transform to an exact world space rect
    /// </summary>
    public static void SetToWorldRect(this RectTransform rt, Rect rect, float padding = 0)
    {
        // Centring the pivot makes the position assignment place the rect's centre at rect.center.
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.position = rect.center;
        // Padding is added to both width and height in world units. Dividing by lossyScale turns
        // world size into local units.
        rt.sizeDelta = (rect.size + Vector2.one * padding) / rt.lossyScale;
    }

    public static Quaternion StripZRotation(this Quaternion q)
    {
        var euler = q.eulerAngles;
        return Quaternion.Euler(euler.x, euler.y, 0f);
    }
    /// <summary>
    /// When current and target are more than 180 apart, the short path crosses the ±180 seam.
    /// Current then moves toward 180 if above 90 and toward -180 otherwise, and jumps to the
    /// opposite sign on reaching it. For example, with current 170, target -170 and delta 5, the
    /// result is 175; the next call reaches 180 and returns -180, after which ordinary movement
    /// continues to -175.
    /// </summary>
    public static float MoveTowardsWithWrap180(this float current, float target, float delta)
    {
        if (Mathf.Abs(current - target) > 180)
        {
            if (current > 90)
            {
                if (Mathf.MoveTowards(current, 180, delta) == 180)
                {
                    return -180;
                }
                return Mathf.MoveTowards(current, 180, delta);
            }
            else
            {
                if (Mathf.MoveTowards(current, -180, delta) == -180)
                {
                    return 180;
                }
                return Mathf.MoveTowards(current, -180, delta);
            }
        }
        return Mathf.MoveTowards(current, target, delta);
    }
}
