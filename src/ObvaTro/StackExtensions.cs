/*
 * Removes the topmost element equal to a value from a Stack by popping into a backup stack and
 * pushing the elements back, so the other elements keep their order.
 */
using System;
using System.Collections.Generic;

namespace ObvaTro
{
    public static class StackExtensions
    {
        /// <summary>
        /// 스택에서 해당되는 값을 지움(Equals로 체크)
        /// 1개만 지움
        /// </summary>
        public static bool Remove<T> ( this Stack<T> source, T remValue )
        {
            if ( source.Count <= 0 )
            {
                return false;
            }

            Stack<T> backup = new Stack<T> ( source.Count );
            while ( source.Count > 0 )
            {
                T st = source.Pop ();

                // After a match, the backup is replayed so the elements above it return in their
                // original order; with no match everything is restored and false is returned.
                if ( st.Equals ( remValue ) )
                {
                    while ( backup.Count > 0 )
                    {
                        source.Push ( backup.Pop () );
                    }

                    return true;
                }

                backup.Push ( st );
            }

            while ( backup.Count > 0 )
            {
                source.Push ( backup.Pop () );
            }

            return false;
        }
    }
}
