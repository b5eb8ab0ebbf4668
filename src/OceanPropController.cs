/*
 * Moves a pooled background prop in a straight line along the wind direction sampled at
 * activation, optionally spinning it. Activate copies the sprite, speed and rotation settings from
 * a PropContentObject and scales the speed by the current wind speed. Each Update moves the prop,
 * then checks whether it has gone offscreen or its biome has changed. Either condition returns it
 * to the pool through PoolDestroySelf.
 */
using UnityEngine;
using JamesFrowen.Spawning;

public class OceanPropController : MonoBehaviour
{
    [Header("Prop Content")]
    [SerializeField]
    private PropContentObject propContentObject = null;

    /// <summary>
    /// Overwritten by the content's Speed in Activate.
    /// </summary>
    private float speed = 3f;

    //private
    private BiomeType biomeType = BiomeType.Blank;
    private float rotationSpeed = 0f;
    private float currentSpeed = 0f;
    private float existTime = 0f;
    /// <summary>
    /// Fixed at spawn, so later wind changes do not turn a prop already moving.
    /// </summary>
    private Vector3 windDirectionOnSpawn = Vector3.zero;
    private bool active = false;
    private int rotateSign = 1;

    private SpriteRenderer sr = null;
    private Transform trans = null;
    PrefabPoolBehaviour behav = null;

    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        trans = transform;

        behav = GetComponent<PrefabPoolBehaviour>();
    }

    public void Activate(BiomeType _biome, PropContentObject _propContent)
    {
        biomeType = _biome;
        propContentObject = _propContent;
        sr.sprite = propContentObject.PropSprite;

        speed = propContentObject.Speed;
        rotationSpeed = propContentObject.RotationSpeed;

        if (propContentObject.RotateOnStart)
            trans.localEulerAngles = new Vector3(0, 0, Random.Range(0, 360));
        else
            trans.localEulerAngles = Vector3.zero;

        // Random spin direction, applied only when the content rotates on update.
        rotateSign = CoolFunctions.Choose(-1, 1);

        existTime = 0f;
        currentSpeed = speed * GameManager.Instance.GetWindSpeed(true);
        // Rotates the downward unit vector by the wind angle: 0 degrees moves along -y, and 90
        // degrees moves along +x.
        windDirectionOnSpawn = Quaternion.Euler(new Vector3(0f, 0f,
            GameManager.Instance.GetWindDirection())) * new Vector3(0f, -1f, 0f);

        active = true;
    }

    private void Update()
    {
        MoveWithWind();

        OffScreenDeath();

        WrongBiomeLogic();
    }

    private void MoveWithWind()
    {
        float translateSpeed = currentSpeed * Time.deltaTime;

        trans.position += translateSpeed * windDirectionOnSpawn;

        if(propContentObject != null && propContentObject.RotateOnUpdate)
            trans.localEulerAngles += new Vector3(0, 0, (rotationSpeed * rotateSign) * Time.deltaTime);
    }

    private void OffScreenDeath()
    {
        existTime += Time.deltaTime;

        // The offscreen check is skipped for the first 10 seconds, so a prop that starts beyond
        // the bounds is not removed at once.
        if (existTime > 10f)
        {
            // Bounds are per axis and centred on the world origin.
            if(Mathf.Abs(trans.position.x) > GameManager.Instance.GetOffscreenDistance().x ||
                Mathf.Abs(trans.position.y) > GameManager.Instance.GetOffscreenDistance().y)
            {
                PoolDestroySelf();
            }
        }
    }

    private void WrongBiomeLogic()
    {
        // active is false until Activate runs and again after unspawning, so the biome check
        // cannot unspawn an inactive prop.
        if(active)
        {
            if(GameManager.Instance.GetCurrentBiome().Biome != biomeType)
                PoolDestroySelf();
        }
    }

    private void PoolDestroySelf()
    {
        active = false;
        behav.Unspawn();
    }
}
