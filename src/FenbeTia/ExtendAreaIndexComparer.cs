/*
 * Compares NMapManager.ExtendAreaIndex values with == and hashes each one by its int cast, so
 * dictionaries and sets can share the one static Instance.
 */
using System;
using System.Collections.Generic;
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
    [Serializable]
    public class ExtendAreaIndexComparer : IEqualityComparer<NMapManager.ExtendAreaIndex>
    {
        public bool Equals(NMapManager.ExtendAreaIndex x, NMapManager.ExtendAreaIndex y)
        {
            return x == y;
        }

        public int GetHashCode(NMapManager.ExtendAreaIndex obj)
        {
            return (int)obj;
        }

        internal static readonly ExtendAreaIndexComparer Instance = new ExtendAreaIndexComparer();
    }
}
