/// <summary>
/// Groups data about one enemy death: token type and cost, enemy, wave and killer indices, and a
/// raft build fill, all set at once by the constructor.
/// </summary>
public struct EnemyDeathValues
{
    public EnemyTokenType TokenType;
    public int EnemyIndex;
    public int WaveIndex;
    public int KillerIndex;
    public int TokenCost;
    public float RaftBuildFill;

    public EnemyDeathValues(EnemyTokenType _tokenType, int _enemyIndex, int _waveIndex, int _killerIndex, int _tokenCost, float _raftBuildFill)
    {
        TokenType = _tokenType;
        EnemyIndex = _enemyIndex;
        WaveIndex = _waveIndex;
        KillerIndex = _killerIndex;
        TokenCost = _tokenCost;
        RaftBuildFill = _raftBuildFill;
    }
}
