/*
 * Static helpers used across the game: cached coroutine waits and material tweens, canvas-group
 * show and hide, 2D vector and angle math, random picks, wrapped list indexes, packed attack ids,
 * text formatting and y-based draw order. The only shared state is the waits cache, which GetWait
 * fills on demand and nothing here ever empties. The tweens are coroutines the caller starts; each
 * writes one value per frame and ends by writing the target exactly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

/// <summary>
/// Shared helpers. Angles are in degrees, counter-clockwise from +X (DegreeToVector2, LengthDir,
/// GetAngleBetweenTwoPoints), except Angle, which is clockwise from +Y as the callers' "flip y,
/// then subtract 270" arithmetic needs.
/// </summary>
public static class CoolFunctions
{
    // Sorting order units per world unit: lower on screen draws in front.
    private const float SORTING_ORDER_SCALE = 100f;

    /// <summary>
    /// Keyed by the exact float, so each distinct duration adds one entry that stays for the life
    /// of the program.
    /// </summary>
    private static readonly Dictionary<float, WaitForSeconds> waits = new Dictionary<float, WaitForSeconds>();

    #region Coroutines

    // WaitForSeconds holds no state, so one per duration is shared.
    public static WaitForSeconds GetWait(float _time)
    {
        if (!waits.TryGetValue(_time, out WaitForSeconds wait))
            waits[_time] = wait = new WaitForSeconds(_time);
        return wait;
    }

    // A realtime wait keeps its own end time, so each call gets a new one.
    public static WaitForSecondsRealtime GetWaitReal(float _time)
    {
        return new WaitForSecondsRealtime(_time);
    }

    public static IEnumerator TweenMaterialFloat(Material _mat, string _property, float _from, float _to, float _duration)
    {
        // If _duration is zero or less, the loop never runs and the target is set at once;
        // otherwise t/_duration stays below 1, so the write after the loop lands exactly on _to.
        for (float t = 0f; t < _duration; t += Time.deltaTime)
        {
            _mat.SetFloat(_property, Mathf.Lerp(_from, _to, t / _duration));
            yield return null;
        }
        _mat.SetFloat(_property, _to);
    }

    public static IEnumerator TweenMaterialColor(Material _mat, string _property, Color _to, float _duration)
    {
        // The start colour is read when the coroutine first runs, not when it is created, so a
        // change made in between is tweened from.
        Color from = _mat.GetColor(_property);
        for (float t = 0f; t < _duration; t += Time.deltaTime)
        {
            _mat.SetColor(_property, Color.Lerp(from, _to, t / _duration));
            yield return null;
        }
        _mat.SetColor(_property, _to);
    }

    #endregion

    #region Canvas Groups

    // Shows or hides the group; a shown group takes input only when _interactable is set.
    public static void DisplayCanvasGroup(this CanvasGroup _cg, bool _on = true, bool _interactable = true)
    {
        _cg.alpha = _on ? 1f : 0f;
        // A hidden group never takes input, whatever _interactable says.
        ToggleInteractableCanvasGroup(_cg, _on && _interactable);
    }

    public static void ToggleInteractableCanvasGroup(CanvasGroup _cg, bool _on)
    {
        _cg.interactable = _on;
        // With blocksRaycasts off, clicks pass through to whatever is behind the group.
        _cg.blocksRaycasts = _on;
    }

    public static IEnumerator DelayDisplayCanvasGroup(float _delay, CanvasGroup _cg, bool _on, bool _interactable)
    {
        // Uses the shared scaled-time wait, so the delay stalls while Time.timeScale is 0.
        yield return GetWait(_delay);
        DisplayCanvasGroup(_cg, _on, _interactable);
    }

    // Its callers (MenuBase, ShowControlsMenuController) switch the group after the same delay.
    public static IEnumerator DelayFullDisplayCanvasGroup(float _delay, CanvasGroup _cg, bool _on, bool _interactable)
    {
        return DelayDisplayCanvasGroup(_delay, _cg, _on, _interactable);
    }

    public static bool IsCursorOverUI()
    {
        // Scenes without an EventSystem report the cursor as not over UI.
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }

    #endregion

    #region Vectors and Angles

    // The squared distance: compare it with a squared radius.
    public static float SmartDistance(this Vector2 _a, Vector2 _b)
    {
        float x = _a.x - _b.x, y = _a.y - _b.y;
        return x * x + y * y;
    }

    public static float GetAngleBetweenTwoPoints(Vector2 _from, Vector2 _to)
    {
        // The result runs from -180 to 180, e.g. from (0,0) to (0,-1) gives -90.
        return Mathf.Atan2(_to.y - _from.y, _to.x - _from.x) * Mathf.Rad2Deg;
    }

    // Clockwise from +Y, 0 to 360.
    public static float Angle(Vector2 _vector)
    {
        // Atan2(x, y) swaps the usual arguments: (1,0) gives 90, and (-1,0) gives -90, which
        // becomes 270.
        return ClampAngle360(Mathf.Atan2(_vector.x, _vector.y) * Mathf.Rad2Deg);
    }

    public static Vector2 DegreeToVector2(float _degree)
    {
        return new Vector2(Mathf.Cos(_degree * Mathf.Deg2Rad), Mathf.Sin(_degree * Mathf.Deg2Rad));
    }

    public static Vector3 DegreeToVector3(float _degree)
    {
        return DegreeToVector2(_degree);
    }

    public static float LengthDirX(float _length, float _degree)
    {
        return _length * Mathf.Cos(_degree * Mathf.Deg2Rad);
    }

    public static float LengthDirY(float _length, float _degree)
    {
        return _length * Mathf.Sin(_degree * Mathf.Deg2Rad);
    }

    public static float ClampAngle360(float _angle)
    {
        _angle %= 360f;
        // C#'s % keeps the sign of the dividend: -90 stays -90 and becomes 270; 450 becomes 90.
        return _angle < 0f ? _angle + 360f : _angle;
    }

    /// <summary>
    /// Takes radians, unlike the other helpers; a positive angle turns counter-clockwise.
    /// </summary>
    public static Vector2 RotateVector2(Vector2 _vector, float _radians)
    {
        float cos = Mathf.Cos(_radians), sin = Mathf.Sin(_radians);
        return new Vector2(_vector.x * cos - _vector.y * sin, _vector.x * sin + _vector.y * cos);
    }

    public static Vector2 CalculatePoint(Vector2 _start, float _distance, float _degree)
    {
        return _start + DegreeToVector2(_degree) * _distance;
    }

    public static Vector3 GetVector3FromVector2(this Vector2 _vector, float _z = 0f)
    {
        return new Vector3(_vector.x, _vector.y, _z);
    }

    public static Vector2 GetVector2FromVector3(Vector3 _vector)
    {
        return new Vector2(_vector.x, _vector.y);
    }

    #endregion

    #region Values

    public static Color ChangeColorAlpha(this Color _color, float _alpha = 1f)
    {
        _color.a = _alpha;
        return _color;
    }

    public static bool RandomBoolean()
    {
        return UnityEngine.Random.value < 0.5f;
    }

    public static int Choose(int _a, int _b)
    {
        return RandomBoolean() ? _a : _b;
    }

    public static float ConvertToDecimalPlace1(float _value)
    {
        return (float)Math.Round(_value, 1);
    }

    public static float ConvertToDecimalPlace2(this float _value)
    {
        return (float)Math.Round(_value, 2);
    }

    public static int GetNextWrappedIndex<T>(this IList<T> _list, int _index)
    {
        // An empty list throws DivideByZeroException. With Count 3, the next index after 2 is 0.
        return (_index + 1) % _list.Count;
    }

    public static int GetPreviousWrappedIndex<T>(this IList<T> _list, int _index)
    {
        // Adding Count before % keeps the result non-negative: the index before 0 in a list of 3
        // is 2.
        return (_index - 1 + _list.Count) % _list.Count;
    }

    // Attack ids: the low 2 bits tell bullet, ability or custom, the next 3 the player, the rest
    // the count, so no two attacks share an id (EnemyController.attackIndexesHurtBy).
    public static int GetBulletIndex(int _playerIndex, int _count)
    {
        // Only 3 bits of the player index are kept, so indexes 0 to 7 are distinct. Player 2,
        // count 3: (3<<5)|(2<<2) = 96|8 = 104; the ability id for the same pair is 105.
        return (_count << 5) | ((_playerIndex & 7) << 2);
    }

    public static int GetAbilityIndex(int _playerIndex, int _count)
    {
        return (_count << 5) | ((_playerIndex & 7) << 2) | 1;
    }

    public static int GetCustomIndex(int _a, int _b, int _c)
    {
        // Example (1,2,3): (1*31+2)*31+3 = 1026, shifted left 2 gives 4104, and the tag makes
        // 4106.
        return (((_a * 31 + _b) * 31 + _c) << 2) | 2;
    }

    #endregion

    #region Text

    public static string GetPercentText(float _value)
    {
        // Adding 0.5 before flooring rounds halves up: 0.125 gives 12.5+0.5 = 13, shown as "13%".
        return Mathf.FloorToInt(_value * 100f + 0.5f) + "%";
    }

    public static string GetTimeSpanFormated(TimeSpan _timeSpan)
    {
        // TotalHours lets hours pass 24: 26 h 5 min 3 s shows as "26:05:03".
        return string.Format("{0:00}:{1:00}:{2:00}", (int)_timeSpan.TotalHours, _timeSpan.Minutes, _timeSpan.Seconds);
    }

    public static string GetFormatedLocalizedText(string _term, params string[] _args)
    {
        // When the lookup returns null, the term itself is used as the format string.
        return string.Format(LocalizationManager.GetTermTranslation(_term) ?? _term, _args);
    }

    // The week starts on Monday at 00:00.
    public static DateTime GetStartOfWeek(DateTime _dateTime)
    {
        // DayOfWeek counts Sunday as 0, so Sunday goes back (0+6)%7 = 6 days and Monday 0; Date
        // drops the time of day.
        return _dateTime.Date.AddDays(-(((int)_dateTime.DayOfWeek + 6) % 7));
    }

    #endregion

    #region Sorting

    public static void SortingOrderUpdate(SortingGroup _sortingGroup, float _y, int _offset = 0)
    {
        // Flooring keeps the order steady across zero: y 1.234 gives -123.4, floored to -124, so a
        // higher y draws behind.
        _sortingGroup.sortingOrder = Mathf.FloorToInt(-_y * SORTING_ORDER_SCALE) + _offset;
    }

    public static void SortingOrderUpdate(SpriteRenderer _sr, float _y, int _offset = 0)
    {
        _sr.sortingOrder = Mathf.FloorToInt(-_y * SORTING_ORDER_SCALE) + _offset;
    }

    #endregion
}
