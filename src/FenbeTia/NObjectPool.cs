namespace FenbeTia
{
    using System.Collections.Generic;

    using UnityEngine;

    /// <summary>
    /// 객체 풀, 큐로 이루어져있어서, FIFO 구조이다.
    /// </summary>
    public class NObjectPool : Queue<Transform> {
        /// <summary>
        /// FIFO order means the longest-waiting instance is reused first.
        /// </summary>
        public NObjectPool() {
        }

        /// <summary>
        /// 풀에서 객체를 꺼낸다.
        /// </summary>
        public Transform Spawn() {
            // Dequeue throws InvalidOperationException on an empty queue. NSpawnPool.Spawn checks
            // Count first.
            return Dequeue();
        }

        /// <summary>
        /// 풀에 객체를 넣는다.
        /// </summary>
        public void Despawn(Transform tf) {
            Enqueue(tf);
        }

        /// <summary>
        /// 저장돼고 있는 오브젝트를 삭제.
        /// </summary>
        public void ClearObjects()
        {
            while (Count > 0)
            {
                Transform tf = Dequeue();
                // Entries destroyed elsewhere compare equal to null in Unity and are skipped.
                if (tf != null) {
                    Object.Destroy(tf.gameObject);
                }
            }

            Clear();
        }


        /// <summary>
        /// 풀(객체의 숫자)을 설정한다. 
        /// </summary>
        public void SetSize(int argSize)
        {
            // Drops the oldest entries first. Example: 5 queued with argSize 2 destroys 3. Zero or
            // a negative size empties the queue.
            while (Count > argSize) {
                Transform tf = Dequeue();
                if (tf == null) {
                    continue;
                }

                Object.Destroy(tf.gameObject);
            }
        }
    }
}
