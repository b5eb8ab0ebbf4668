using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Pairs a status effect state with a counter; marked serializable for Unity's inspector and
/// saving.
/// </summary>
[System.Serializable]
public struct StatusEffectStruct
{
    public StatusEffectState StatusEffect;
    public int Counter;
    
    public StatusEffectStruct(StatusEffectState _status, int _counter)
    {
        StatusEffect = _status;
        Counter = _counter;
    }
}
