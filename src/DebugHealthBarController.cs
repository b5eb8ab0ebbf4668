/*
 * Each frame, shows or hides this sprite from the debug health setting and sizes it to the enemy's
 * health.
 */
using UnityEngine;

public class DebugHealthBarController : MonoBehaviour
{
    [SerializeField] private EnemyController enemyController;

    private SpriteRenderer sr;

    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        sr.enabled = DebugPlusManager.Instance.GetShowEnemyHealth();

        // Negative health clamps to 0. For example, 30 of 120 health gives an x scale of 0.25.
        this.transform.localScale = new Vector3(Mathf.Max(0f, enemyController.GetHealth()) / enemyController.GetHealthMax(), this.transform.localScale.y, 1f);
    }
}
