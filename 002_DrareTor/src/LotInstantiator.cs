/*
 * LotInstantiator drops loot. Each Vacancy walks its candidates in order and rolls 0..100 against
 * Probability times LuckyMultiplier for each one. The first candidate that passes its roll and any
 * life or mana window is spawned from the pool at InstantiationPoint. If the spawned object is a
 * Valuable, it gets a random Value scaled by GoldMultiplier, and if it has a Rigidbody2D, a random
 * velocity and spin. So each vacancy yields at most one item, and earlier candidates take
 * precedence.
 */
using DrareTor;
using UnityEngine;

public class LotInstantiator : MonoBehaviour
{
    [System.Serializable]
    public class Vacancy
    {
        public string name;
        [System.Serializable]
        public class CandidateItem
        {
            public GameObject Item;
            [Space(10)]
            public int MinValueRange;
            public int MaxValueRange;
            [Space(10)]
            public bool RelativeToLife;
            public float MinLifeRange;
            public float MaxLifeRange;
            [Space(10)]
            public bool RelativeToMana;
            public float MinManaRange;
            public float MaxManaRange;
            [Space(10)]
            [Range(0, 100)]
            public float Probability = 100;
        }
        public CandidateItem[] candidateItem;
    }
    public Vacancy[] Vacancies;

    [GetComponentHere]
    public Transform InstantiationPoint;
    [Header("Items explosion")]
    public Vector2 MinVelocity = new Vector2(-10, 5);
    public Vector2 MaxVelocity = new Vector2(10, 15);
    /// <summary>
    /// x is the minimum and y the maximum angular velocity.
    /// </summary>
    public Vector2 MinMaxAngularVelocity = new Vector2(-45, 45);

    public void InstantiateRandomLots(CharacterController2D character)
    {
        for (int v = 0; v < Vacancies.Length; v++)
        {
            for (int i = 0; i < Vacancies[v].candidateItem.Length; i++)
            {
                // Every candidate gets a fresh roll, so one that loses still lets the next one
                // try.
                float pro = Random.Range(0f, 100f);

                if (pro < (Vacancies[v].candidateItem[i].Probability * GameManager.instance.LuckyMultiplier))
                {
                    if (Vacancies[v].candidateItem[i].RelativeToLife)
                    {
                        float life = character.damage.life;
                        // The window is inclusive: a life exactly equal to Min or Max passes. When
                        // the check fails, the loop skips to the next candidate, which rolls
                        // again.
                        if (life < Vacancies[v].candidateItem[i].MinLifeRange || life > Vacancies[v].candidateItem[i].MaxLifeRange)
                        {
                            //life is out of range
                            continue;
                        }
                    }
                    if (Vacancies[v].candidateItem[i].RelativeToMana)
                    {
                        float mana = character.mana._Mana;
                        if (mana < Vacancies[v].candidateItem[i].MinManaRange || mana > Vacancies[v].candidateItem[i].MaxManaRange)
                        {
                            //mana is out of range
                            continue;
                        }
                    }

                    if (Vacancies[v].candidateItem[i].Item == null) { Debug.LogError(gameObject.name + " -> Está faltando referenciar um tem"); }
                    GameObject a = UniversalObjectPooling.PooledInstantiate(Vacancies[v].candidateItem[i].Item, InstantiationPoint.position, Quaternion.identity);
                    a.transform.position = InstantiationPoint.position;

                    Valuable b = a.GetComponent<Valuable>();
                    if (b != null)
                    {
                        // The int overload of Random.Range excludes the maximum. Example: Min 5
                        // and Max 10 draw 5..9, and a GoldMultiplier of 2 gives 10..18.
                        b.Value = Random.Range(Vacancies[v].candidateItem[i].MinValueRange, Vacancies[v].candidateItem[i].MaxValueRange) * GameManager.instance.GoldMultiplier;
                    }

                    Rigidbody2D ar = a.GetComponent<Rigidbody2D>();
                    if (ar != null)
                    {
                        // Each axis is drawn independently between MinVelocity and MaxVelocity.
                        ar.velocity = new Vector2(Random.Range(MinVelocity.x, MaxVelocity.x), Random.Range(MinVelocity.y, MaxVelocity.y));
                        // The spin is in degrees per second.
                        ar.angularVelocity = Random.Range(MinMaxAngularVelocity.x, MinMaxAngularVelocity.y);
                    }
                    // Stopping at the first spawn keeps each vacancy to a single item.
                    break;
                }
            }
        }
    }
}
