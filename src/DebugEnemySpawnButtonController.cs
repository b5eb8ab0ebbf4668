/*
 * A debug UI button that shows an enemy's sprite and spawns one of that enemy at a generated
 * position when pressed. The press reads both the canvas and the enemy, so SetDebugCanvas and
 * SetEnemyContent must run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugEnemySpawnButtonController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Image enemyImage;

    private DebugCanvasController debugCanvas;
    private EnemyContentObject enemyContent;
    private Transform trans;

    private void Awake()
    {
        trans = this.transform;
    }

    public void SetDebugCanvas(DebugCanvasController _debugCanvas)
    {
        debugCanvas = _debugCanvas;
    }

    public void SetEnemyContent(EnemyContentObject _enemy)
    {
        enemyContent = _enemy;

        enemyImage.sprite = enemyContent.MainSprite;
    }

    public void SetTransformParent(Transform _parentTrans)
    {
        trans.SetParent(_parentTrans);
        // SetParent keeps world scale by default, which alters localScale under a scaled parent,
        // so it is reset to keep the button's authored size.
        trans.localScale = Vector3.one;
    }

    public void DebugSpawnEnemy()
    {
        if (debugCanvas.CanDoStuff() && enemyContent != null)
        {
            EnemySpawnController enemySpawnController = GameManager.Instance.GetEnemySpawnController();

            Vector3 spawnPos = enemySpawnController.CreateEnemySpawnPosition(enemyContent.SpawnType);

            enemySpawnController.SpawnEnemy(enemyContent.TypeName, spawnPos, -1);
        }
    }
}
