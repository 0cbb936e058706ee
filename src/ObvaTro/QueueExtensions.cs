/*
 * Removal operations for Queue, which has none of its own. Each one rotates the whole queue once
 * through Dequeue and Enqueue, so the remaining elements keep their original order.
 */
using System.Collections.Generic;
using System.Linq;

namespace ObvaTro
{
    public static class QueueExtensions
    {
        /// <summary>
        /// 큐에서 해당되는 값을 지움(Equals로 체크)
        /// 1개만 지움
        /// 소스 파괴.. 
        /// </summary>
        public static bool Remove<T> ( this Queue<T> source, T remValue )
        {
            if ( source.Count <= 0 )
            {
                return false;
            }

            bool bValue = false;
            // iCount is fixed before the loop, so each original element is visited exactly once
            // even though re-enqueued items stay in the queue; only the first Equals match is
            // dropped.
            for ( int iIndex = 0, iCount = source.Count; iIndex < iCount; ++iIndex )
            {
                T stRead = source.Dequeue ();
                if ( bValue == false && stRead.Equals ( remValue ) )
                {
                    bValue = true;
                    continue;
                }
                source.Enqueue ( stRead );
            }

            return bValue;
        }

        /// <summary>
        /// 큐에서 해당되는 값을 지움(Equals로 체크)
        /// 여러개 지움
        /// </summary>
        public static void RemoveRange<T> ( this Queue<T> source, IEnumerable<T> remValues )
        {
            if ( source.Count <= 0 )
            {
                return;
            }

            for ( int iIndex = 0, iCount = source.Count; iIndex < iCount; ++iIndex )
            {
                T stRead = source.Dequeue ();
                // Every element found in remValues is dropped, not just the first one.
                if ( remValues.Contains ( stRead ) )
                {
                    continue;

                }
                source.Enqueue ( stRead );

            }
        }

        public static void RemoveAt<T>(this Queue<T> queue, int index)
        {
            // Out-of-range indices are ignored without effect.
            if (index < 0 || index >= queue.Count)
                return;

            int i;
            for (i = 0; i < index; i++)
            {
                MoveHeadToTail(queue);
            }

            queue.Dequeue();

            // n is the shrunk count, so this loop finishes the rotation: with a, b, c, d and index
            // 1, b is dropped leaving c, d, a, and then c and d move back, giving a, c, d.
            for (int n = queue.Count; i < n; i++)
            {
                MoveHeadToTail(queue);
            }
        }

        private static void MoveHeadToTail<T>(this Queue<T> source)
        {
            var element = source.Dequeue();
            source.Enqueue(element);
        }
    }
}
