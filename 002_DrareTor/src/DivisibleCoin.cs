/*
 * Splits this valuable's Value into pooled coins, each thrown out with a random velocity, and
 * destroys the original object on Start. An empty cointTypes array destroys it without spawning
 * anything.
 */
using UnityEngine;

public class DivisibleCoin : Valuable
{
    [System.Serializable]
    public class coinType
    {
        public float Value;
        public Coin Prefab;
    }

    public coinType[] cointTypes;

    public GameObject Prefab;

    [Header("Division explosion")]
    public Vector2 MinVelocity = new Vector2(-10, 5), MaxVelocity = new Vector2(10,15);

    private void Start()
    {
        if(cointTypes.Length == 0)
        {
            Destroy(gameObject);
            return;
        }

        DivideAndExplode();

        Destroy(gameObject);
    }

    void DivideAndExplode()
    {
        float val = Value;
        float tries = cointTypes.Length - 1;

        // i is reset to -1 after each spawned coin, so the loop ends once val reaches zero or five
        // picks in a row are too large. For example, Value 7 with types worth 5 and 1 may spawn 5,
        // 1, 1, or stop early and leave a remainder.
        for(int i = 0; val > 0 && i < 5; i++)
        {
            // Rounding a float drawn from [0, Length-1] gives the first and last index half the
            // chance of a middle index.
            int index = Mathf.RoundToInt(Random.Range(0, tries));

            if(val >= cointTypes[index].Value)
            {
                GameObject _coin = UniversalObjectPooling.PooledInstantiate(cointTypes[index].Prefab.gameObject, 
                    transform.position, transform.rotation);

                Rigidbody2D _rb = _coin.GetComponent<Rigidbody2D>();
                _rb.velocity = new Vector2(Random.Range(MinVelocity.x, MaxVelocity.x), Random.Range(MinVelocity.y, MaxVelocity.y));

                val -= cointTypes[index].Value;

                i = -1;
            }
        }

        Destroy(gameObject);
    }

    void InstantiateCoin(Coin coinComponent)
    {
        GameObject _coin = UniversalObjectPooling.PooledInstantiate(coinComponent.gameObject);
        _coin.transform.position = transform.position;
        Rigidbody2D _rb = _coin.GetComponent<Rigidbody2D>();
        _rb.velocity = new Vector2(Random.Range(MinVelocity.x, MaxVelocity.x), Random.Range(MinVelocity.y, MaxVelocity.y));
    }
}
