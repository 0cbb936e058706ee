/*
 * Maps key pairs to values through nested dictionaries; the indexer adds an empty inner dictionary
 * for an unseen outer key, while the two-key ContainsKey only tests.
 */
using System.Collections.Generic;

public class MultiKeyDictionary <T1, T2, T3> : Dictionary <T1, Dictionary <T2, T3>> {
    
    protected IEqualityComparer<T2> _t2Comparer;
    
    public MultiKeyDictionary(IEqualityComparer<T1> firstComparer,
            IEqualityComparer<T2> secondComparer=null)
            : base(firstComparer) {
        // Null leaves inner dictionaries on T2's default comparer.
        _t2Comparer = secondComparer;
    }

    public MultiKeyDictionary(){ }
    
    /// <summary>
    /// Hides the base indexer, so reads through this type add a missing key rather than throw.
    /// </summary>
    public new Dictionary <T2, T3> this[T1 key] {
        get {
            if (!ContainsKey(key)) {
                if (_t2Comparer != null) {
                    Add(key, new Dictionary<T2, T3>(_t2Comparer));
                }
                else{
                    Add(key, new Dictionary <T2, T3> ());
                }
            }
            Dictionary <T2, T3> value;
            TryGetValue(key, out value);
            return value;
        }
    }

    public bool ContainsKey (T1 key1, T2 key2) {
        Dictionary <T2, T3> value;
        // A missing outer key leaves value null, so nothing is added.
        TryGetValue(key1, out value);
        if (value == null) {
            return false;
        }
        return value.ContainsKey(key2);
    }
}
