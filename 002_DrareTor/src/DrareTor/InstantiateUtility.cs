using System;
using UnityEngine;

namespace DrareTor.PlatformerProject
{
    public static class InstantiateUtility
    {
        /// <summary>
        /// A prefab made Delay seconds after a move starts, at Offset from the object that started
        /// it and facing the same way. A new object that implements OriginReferenceInstantiator is
        /// told that origin.
        /// </summary>
        [Serializable]
        public class DelayedInstantiate
        {
            public GameObject Prefab;
            public float Delay;
            /// <summary>
            /// For an origin facing right. Facing left, x is mirrored.
            /// </summary>
            public Vector3 Offset;

            public void Instantiate(GameObject origin)
            {
                if (Delay > 0)
                {
                    MonobehaviourMethods.DelayedCall(origin.GetComponent<MonoBehaviour>(), () => Create(origin), Delay);
                }
                else
                {
                    Create(origin);
                }
            }

            void Create(GameObject origin)
            {
                // The origin faces by the sign of its x scale. Example: scale x -1 and offset
                // (1, 0.5) make the object at (-1, 0.5) from it, with a negative x scale.
                float facing = Mathf.Sign(origin.transform.localScale.x);
                GameObject created = UnityEngine.Object.Instantiate(Prefab, origin.transform.position + new Vector3(Offset.x * facing, Offset.y, Offset.z), Prefab.transform.rotation);
                Vector3 scale = created.transform.localScale;
                scale.x = Mathf.Abs(scale.x) * facing;
                created.transform.localScale = scale;

                foreach (MonoBehaviour behaviour in created.GetComponents<MonoBehaviour>())
                {
                    if (behaviour is OriginReferenceInstantiator)
                    {
                        ((OriginReferenceInstantiator)behaviour).SetOriginReference(origin.transform);
                    }
                }
            }
        }
    }
}
