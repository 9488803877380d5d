/*
 * Creates copies of spawnObject as children at random points around this transform. After each
 * spawn it records the copy in lastSpawned and fires spawnEvents. With spawnOnStart it keeps
 * spawning every spawnTime seconds with no end. Player spawns Luciole through it and halts root
 * spawning by setting a huge spawnTime.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace Script
{
    public sealed class SpawnSystem : MonoBehaviour
    {

        public float spawnTime = 0f;

        // the object that is going to be spawn
        public GameObject spawnObject = null;
        public float minRange = 0f;
        public float maxRange = 0f;
        public Color drawColor;
        public bool spawnOnStart;
        public UnityEvent spawnEvents;
        public GameObject lastSpawned;
        
        private void Start()
        {
            if (spawnOnStart)
            {
                StartCoroutine(WaitSpawn());
            }
        }

        /// <summary>
        /// In the editor, draws the min and max range as two wire circles.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = drawColor;
            Vector3 _center = transform.position;
            Gizmos.DrawWireSphere(_center, minRange);
            Gizmos.DrawWireSphere(_center, maxRange);
        }

        [NotNull]
        internal GameObject Spawn()
        {
            
            // An angle from about -π to π. x and y are each drawn separately between the min and
            // max range scaled by cos and sin. With angle 0, min 10 and max 20, x falls in [10,20]
            // and y is 0.
            var _x = Random.Range(-3.14f, 3.14f);
            var _localPos = new Vector3(Random.Range(Mathf.Cos(_x) * minRange, Mathf.Cos(_x)
                                                                             * maxRange),
                                        Random.Range(Mathf.Sin(_x) * minRange, Mathf.Sin(_x) * maxRange), 
        
                                        0);

            var _spawned = Instantiate(spawnObject, transform.position + _localPos, Quaternion.identity);
            _spawned.transform.parent = transform;
            this.lastSpawned = _spawned;
            // Invoked after lastSpawned is set, so listeners such as SetRandomSpeed act on the new
            // object.
            spawnEvents.Invoke();
            return _spawned;
        }

        private IEnumerator WaitSpawn()
        {
            while (true)
            {
                Spawn();
                yield return new WaitForSeconds(spawnTime);
            }
        }

        public void SetRandomSpeed()
        {
            // Integer Range gives 5 to 59, so this root grows one segment every 0.17 to 2 s.
            lastSpawned.GetComponent<Root>().speed = Random.Range(5, 60);
        }
    }
}
