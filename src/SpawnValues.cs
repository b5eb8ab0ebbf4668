using UnityEngine;

/// <summary>
/// Where and how a pooled drop appears; sent over the network in this field order.
/// AirDirection is the point that AirDropValues.AirDrop lands on or searches rafts from, and zero
/// for Random drops, so that each object picks its own direction.
/// </summary>
[System.Serializable]
public struct SpawnValues
{
    public Vector3 SpawnPoint;
    public SpawnDropStyle DropStyle;
    public Vector2 AirDirection;
    public SpawnDropObjectStyle DropSpeedType;

    public SpawnValues(Vector3 _spawnPoint, SpawnDropStyle _dropStyle = SpawnDropStyle.Simple, SpawnDropObjectStyle _dropSpeedType = SpawnDropObjectStyle.Default)
    {
        SpawnPoint = _spawnPoint;
        DropStyle = _dropStyle;
        AirDirection = _dropStyle == SpawnDropStyle.Random ? Vector2.zero : (Vector2)_spawnPoint;
        DropSpeedType = _dropSpeedType;
    }
}
