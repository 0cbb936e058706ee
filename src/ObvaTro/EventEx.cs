/*
 * Defines void On and value-returning Check delegate shapes, plus helpers that subscribe and
 * unsubscribe them by writing the new chain back through a ref parameter. Every Combine overload
 * first asks isAlreadyAdded, so a handler already in the chain is refused. Every Remove stores
 * Delegate.Remove's result, which may be null. The Type and TypeCheck structs each hold one chain
 * and route Add and Delete through those helpers. Value<T> uses two Type wrappers to run an
 * updater and then observers when its stored value changes, and ValueThreadSafe<T> stages writes
 * that reach its inner Value<T> only on Update.
 */
using System;
using System.Collections.Generic;

namespace ObvaTro
{
    /// <summary>
    /// -스태틱 성격이며 기본 이벤트 Sub, Unsub 처리를 위한 인터페이스 입니다.
    /// </summary> 
    public static class EventEx
    {
        #region EventEx.EventFunc

        // Define about function.
        public delegate T Check<T>();
        /// <summary>
        /// Unlike Func, the result type comes first here: Check&lt;bool, int&gt; is a method taking
        /// an int and returning a bool.
        /// </summary>
        public delegate TResult Check<TResult, TArg>(TArg arg);
        public delegate TResult Check<TResult, TArg1, TArg2>(TArg1 arg1, TArg2 arg2);
        public delegate TResult Check<TResult, TArg1, TArg2, TArg3>(TArg1 arg1, TArg2 arg2, TArg3 arg3);
        /// <summary>
        /// The non-generic Check returns bool and is what TypeCheck invokes; it can sit beside
        /// Check&lt;T&gt; because the generic arity differs.
        /// </summary>
        public delegate bool Check();

        /// <summary>
        /// On delegates return nothing; they are the callback shape used by Type, Value and
        /// BroadcastCall.
        /// </summary>
        public delegate void On();
        public delegate void On<T>(T arg);
        public delegate void On<TArg1, TArg2>(TArg1 arg1, TArg2 arg2);
        public delegate void On<TArg1, TArg2, TArg3>(TArg1 arg1, TArg2 arg2, TArg3 arg3);
        public delegate void On<TArg1, TArg2, TArg3, TArg4>(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4);
        #endregion

        #region EventEx Static Utils
        // Utility method.
        public static bool isAlreadyAdded(Delegate[] arrayCallbacks, Delegate newCallback)
        {
            // A null array means nothing is registered yet, so nothing can be a duplicate.
            if (arrayCallbacks == null)
            {
                return false;
            }

            for (int i = 0; i < arrayCallbacks.Length; i++)
            {
                // Delegate equality compares target and method, so two separately created
                // delegates for the same instance method on the same object match here.
                if (arrayCallbacks[i] == newCallback)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool isAlreadyAdded(Delegate callbackList, Delegate newCallback)
        {
            if (callbackList == null)
            {
                return false;
            }

            // A null callback counts as already added whenever a chain exists, so every Combine
            // overload returns false for it; with no chain the check above returns false first and
            // the null goes on to Delegate.Combine.
            if (newCallback == null)
            {
                return true;
            }

            // GetInvocationList splits a multicast chain into its single entries so each one can
            // be compared.
            return isAlreadyAdded(callbackList.GetInvocationList(), newCallback);
        }


        // Event combine method.
        public static bool Combine(ref On func, On newDelegate)
        {
            // A duplicate is refused and reported as false, and func is left untouched.
            if (isAlreadyAdded(func, newDelegate))
                return false;

            // Delegate.Combine returns a new chain, and the ref parameter writes it back to the
            // caller's field; with func null it yields newDelegate, and with both null it yields
            // null while the method still returns true.
            func = (On)Delegate.Combine(func, newDelegate);
            return true;
        }

        public static bool Combine<T>(ref On<T> func, On<T> newDelegate)
        {
            if (isAlreadyAdded(func, newDelegate))
                return false;

            func = (On<T>)Delegate.Combine(func, newDelegate);
            return true;
        }

        public static bool Combine<T1, T2>(ref On<T1, T2> func, On<T1, T2> newDelegate)
        {
            if (isAlreadyAdded(func, newDelegate))
                return false;

            func = (On<T1, T2>)Delegate.Combine(func, newDelegate);
            return true;
        }

        public static bool Combine<T1, T2, T3>(ref On<T1, T2, T3> func, On<T1, T2, T3> newDelegate)
        {
            if (isAlreadyAdded(func, newDelegate))
                return false;

            func = (On<T1, T2, T3>)Delegate.Combine(func, newDelegate);
            return true;
        }

        public static bool Combine<T1, T2, T3, T4>(ref On<T1, T2, T3, T4> func, On<T1, T2, T3, T4> newDelegate)
        {
            if (isAlreadyAdded(func, newDelegate))
                return false;

            func = (On<T1, T2, T3, T4>)Delegate.Combine(func, newDelegate);
            return true;
        }

        /// <summary>
        /// The Check overloads apply the same duplicate rule; when such a chain is later invoked,
        /// only the last entry's return value reaches the caller.
        /// </summary>
        public static bool Combine(ref Check func, Check newDelegate)
        {
            if (isAlreadyAdded(func, newDelegate))
                return false;

            func = (Check)Delegate.Combine(func, newDelegate);
            return true;
        }

        public static bool Combine<TResult>(ref Check<TResult> func, Check<TResult> newDelegate)
        {
            if (isAlreadyAdded(func, newDelegate))
                return false;

            func = (Check<TResult>)Delegate.Combine(func, newDelegate);
            return true;
        }

        public static bool Combine<TResult, TArg>(ref Check<TResult, TArg> func, Check<TResult, TArg> newDelegate)
        {
            if (isAlreadyAdded(func, newDelegate))
                return false;

            func = (Check<TResult, TArg>)Delegate.Combine(func, newDelegate);
            return true;
        }

        public static bool Combine<TResult, TArg1, TArg2>(ref Check<TResult, TArg1, TArg2> func, Check<TResult, TArg1, TArg2> newDelegate)
        {
            if (isAlreadyAdded(func, newDelegate))
                return false;

            func = (Check<TResult, TArg1, TArg2>)Delegate.Combine(func, newDelegate);
            return true;
        }

        public static bool Combine<TResult, TArg1, TArg2, TArg3>(ref Check<TResult, TArg1, TArg2, TArg3> func, Check<TResult, TArg1, TArg2, TArg3> newDelegate)
        {
            if (isAlreadyAdded(func, newDelegate))
                return false;

            func = (Check<TResult, TArg1, TArg2, TArg3>)Delegate.Combine(func, newDelegate);
            return true;
        }

        // Event remove method.
        public static void Remove(ref On func, On newDelegate)
        {
            // Delegate.Remove drops the last matching occurrence and leaves the chain unchanged
            // when nothing matches. It returns null once the final entry goes, so func can become
            // null and callers must check it before invoking.
            func = (On)Delegate.Remove(func, newDelegate);
        }

        public static void Remove<T>(ref On<T> func, On<T> newDelegate)
        {
            func = (On<T>)Delegate.Remove(func, newDelegate);
        }
        
        public static void Remove<T1, T2>(ref On<T1, T2> func, On<T1, T2> newDelegate)
        {
            func = (On<T1, T2>)Delegate.Remove(func, newDelegate);
        }

        public static void Remove<T1, T2, T3>(ref On<T1, T2, T3> func, On<T1, T2, T3> newDelegate)
        {
            func = (On<T1, T2, T3>)Delegate.Remove(func, newDelegate);
        }

        public static void Remove<T1, T2, T3, T4>(ref On<T1, T2, T3, T4> func, On<T1, T2, T3, T4> newDelegate)
        {
            func = (On<T1, T2, T3, T4>)Delegate.Remove(func, newDelegate);
        }

        public static void Remove(ref Check func, Check newDelegate)
        {
            func = (Check)Delegate.Remove(func, newDelegate);
        }

        public static void Remove<TResult>(ref Check<TResult> func, Check<TResult> newDelegate)
        {
            func = (Check<TResult>)Delegate.Remove(func, newDelegate);
        }

        public static void Remove<TResult, TArg>(ref Check<TResult, TArg> func, Check<TResult, TArg> newDelegate)
        {
            func = (Check<TResult, TArg>)Delegate.Remove(func, newDelegate);
        }

        public static void Remove<TResult, TArg1, TArg2>(ref Check<TResult, TArg1, TArg2> func, Check<TResult, TArg1, TArg2> newDelegate)
        {
            func = (Check<TResult, TArg1, TArg2>)Delegate.Remove(func, newDelegate);
        }

        public static void Remove<TResult, TArg1, TArg2, TArg3>(ref Check<TResult, TArg1, TArg2, TArg3> func, Check<TResult, TArg1, TArg2, TArg3> newDelegate)
        {
            func = (Check<TResult, TArg1, TArg2, TArg3>)Delegate.Remove(func, newDelegate);
        }

        // Extended method.
        public static bool AddTo<T>(this On<T> newDelegate, ref On<T> targetList)
        {
            // This is the extension form with the arguments reversed: the handler is the receiver
            // and the chain is passed by ref, so handler.AddTo(ref someField) updates someField.
            return Combine(ref targetList, newDelegate);
        }

        public static void DelFrom<T>(this On<T> newDelegate, ref On<T> targetList)
        {
            // The write-back through ref is what detaches the handler from the caller's field; a
            // handler that is not in the chain leaves it as it was.
            targetList = (On<T>)Delegate.Remove(targetList, newDelegate);
        }

        public static bool AddTo(this Delegate newDelegate, ref Delegate targetList)
        {
            // This overload works on an untyped chain, so the same duplicate rule applies to any
            // delegate type.
            if (isAlreadyAdded(targetList, newDelegate))
                return false;

            // Delegate.Combine throws ArgumentException when both sides are non-null and of
            // different delegate types, so one untyped target can only ever collect a single
            // delegate type.
            targetList = Delegate.Combine(targetList, newDelegate);
            return true;
        }


        // Broadcast event.
        // IEnumerable. 선언해서 활용할 수 있도록. 
        public static void BroadcastCall<T>(this IEnumerable<T> targets, On<T> call)
        {
            // A null sequence or a null callback makes the broadcast a silent no-op.
            if (targets == null)
                return;

            if (call == null)
                return;

            // Every element is passed to call in enumeration order, null elements included, unlike
            // Type<T>.BatchCall, which skips them.
            for (IEnumerator<T> itorTarget = (targets).GetEnumerator(); itorTarget.MoveNext();)
                call(itorTarget.Current);
        }

        /// <summary>
        /// Builds a log line from Target and Method; for a multicast chain those properties
        /// describe its last entry, and a static method prints an empty Target.
        /// </summary>
        public static string ToLogString(this On source)
        {
            if (source == null)
                return "null";

            return string.Format("'EventOn : Target = [{0}], Method = [{1}]'", source.Target, source.Method);
        }

        public static string ToLogString<T>(this On<T> source)
        {
            if (source == null)
                return "null";

            // The closed type arguments fill the slots from {2} onward, e.g. an On<int> prints as
            // EventOn<System.Int32>.
            return string.Format("'EventOn<{2}> : Target = [{0}], Method = [{1}]'", source.Target, source.Method, typeof(T));
        }

        public static string ToLogString<T1, T2>(this On<T1, T2> source)
        {
            if (source == null)
                return "null";

            return string.Format("'EventOn<{2}, {3}> : Target = [{0}], Method = [{1}]'", source.Target, source.Method, typeof(T1), typeof(T2));
        }

        public static string ToLogString<T1, T2, T3>(this On<T1, T2, T3> source)
        {
            if (source == null)
                return "null";

            return string.Format("'EventOn<{2}, {3}, {4}> : Target = [{0}], Method = [{1}]'", source.Target, source.Method, typeof(T1), typeof(T2), typeof(T3));
        }
        
        public static string ToLogString<T1, T2, T3, T4>(this On<T1, T2, T3> source)
        {
            if (source == null)
                return "null";

            return string.Format("'EventOn<{2}, {3}, {4}, {5}> : Target = [{0}], Method = [{1}]'", source.Target, source.Method, typeof(T1), typeof(T2), typeof(T3), typeof(T4));
        }

        #endregion

        #region Value
        // Value 선언 흔히하는 실수를 막기 위해, readonly 필드를 쓰지않고,
        // 이렇게 Equatable 구조체를 작성하여 실무에서 처리해줍니다. 
        [Serializable]
        public struct ValueThreadSafe<T>
        {
            /// <summary>
            /// Both the staging field and the inner Value start from initValue, so value and
            /// valueSync agree until the first write.
            /// </summary>
            public ValueThreadSafe(T initValue)
            {
                m_valueThread = initValue;
                m_value = new Value<T>(initValue);
            }

            public T value
            {
                get
                {
                    return m_valueThread;
                }
                // Writes only touch the staging field; no updater or observer runs until Update
                // pushes the value on.
                set
                {
                    // Writing null over null, or a value that Equals the current one, is ignored;
                    // for a value-type T the null test is always false and Equals decides.
                    if (m_valueThread == null)
                    {
                        if (value == null)
                            return;
                    }
                    else if (m_valueThread.Equals(value))
                        return;

                    m_valueThread = value;
                }
            }

            /// <summary>
            /// Returns the value last pushed by Update, which may lag behind value.
            /// </summary>
            public T valueSync
            {
                get
                {
                    return m_value.value;
                }
            }
            public void DelUpdater()
            {
                m_value.DelUpdater();
            }

            /// <summary>
            /// Registration is forwarded to the inner Value&lt;T&gt;, so the updater and observers
            /// fire on Update, not on writes to value.
            /// </summary>
            public void SetUpdater(On newUpdater, bool bUpdateNow = false)
            {
                m_value.SetUpdater(newUpdater, bUpdateNow);
            }

            public void AddObserver(On<T> callback, bool bCallbackNow = false)
            {
                if (callback == null)
                    return;

                m_value.AddObserver(callback, bCallbackNow);
            }

            public void DelObserver(On<T> callback)
            {
                m_value.DelObserver(callback);
            }

            /// <summary>
            /// Assigning through Value&lt;T&gt;.value means callbacks run only when the staged
            /// value differs from the synced one. E.g. staged 7 over synced 5 fires both chains,
            /// and a second Update with 7 fires nothing.
            /// </summary>
            public void Update()
            {
                m_value.value = this.m_valueThread; 
            }

            private T m_valueThread;
            /// <summary>
            /// Held by value; because these are structs, copying a ValueThreadSafe copies its
            /// delegate holders, so observers added to a copy are not seen by the original.
            /// </summary>
            private Value<T> m_value;
        }

        /// <summary>
        /// Holds one value and, on each real change, runs a single updater chain and then an
        /// observer chain that receives the new value.
        /// </summary>
        [Serializable]
        public struct Value<T>
        {
            /// <summary>
            /// Both chains start empty here; a default Value&lt;T&gt; is empty as well, since its
            /// delegate fields are null.
            /// </summary>
            public Value(T initValue)
            {
                m_value = initValue;
                m_updater = new Type();
                m_callback = new Type<T>();
            }

            public T value
            {
                get
                {
                    return m_value;
                }
                set
                {
                    // Null over null, or an Equals match, returns early and nothing fires; e.g. 5
                    // then 5 notifies nobody, while 5 then 6 stores 6 and notifies.
                    if (m_value == null)
                    {
                        if (value == null)
                            return;
                    }
                    else if (m_value.Equals(value))
                        return;

                    // The order is fixed: store the new value first, then run the updater, then
                    // pass the new value to the observers.
                    m_value = value;

                    // 상태 갱신 콜에 대한 처리.
                    m_updater.Call();

                    // 옵저버 처리.
                    m_callback.Call(m_value);
                }
            }

            public void DelUpdater()
            {
                m_updater.DeleteAll();
            }

            /// <summary>
            /// Set replaces any existing updater instead of adding to it, so only one updater chain
            /// is kept; bUpdateNow runs it once straight away.
            /// </summary>
            public void SetUpdater(On newUpdater, bool bUpdateNow = false)
            {
                m_updater.Set(newUpdater);

                if (bUpdateNow)
                {
                    m_updater.Call();
                }

            }

            public void AddObserver(On<T> callback, bool bCallbackNow = false)
            {
                if(callback == null)
                    return;
                
                m_callback.Add(callback);
                
                // The immediate call runs whenever bCallbackNow is set, whether or not Add took
                // the callback as new, and it receives the current value.
                if(bCallbackNow)
                {
                    callback(value);
                }
            }

            /// <summary>
            /// Removing an observer that was never added leaves the chain as it is.
            /// </summary>
            public void DelObserver(On<T> callback)
            {
                m_callback.Delete(callback);
            }

            private T m_value;
            /// <summary>
            /// Parameterless chain, run first on every change.
            /// </summary>
            private Type m_updater;
            /// <summary>
            /// Observer chain, run after the updater with the new value.
            /// </summary>
            private Type<T> m_callback;
        }
        #endregion

        #region EventType
        /// <summary>
        /// Wraps one parameterless On chain; as a struct it must be kept in a field or variable and
        /// changed in place, because calls on a copy change only the copy.
        /// </summary>
        public struct Type
        {
            public bool isEmpty
            {
                get
                {
                    return m_delegate == null;
                }
            }

            // Getter & setter.
            public On Get()
            {
                return m_delegate;
            }

            /// <summary>
            /// Set overwrites the whole chain without the duplicate check that Add applies.
            /// </summary>
            public void Set(On newDelegate)
            {
                m_delegate = newDelegate;
            }

            // Event manipulation.
            public bool Add(On newDelegate)
            {
                // Goes through Combine, so a duplicate handler, or a null one once the chain is
                // non-empty, returns false.
                return Combine(ref m_delegate, newDelegate);
            }

            public void Delete(On newDelegate)
            {
                Remove(ref m_delegate, newDelegate);
            }

            /// <summary>
            /// Drops every handler at once by clearing the reference.
            /// </summary>
            public void DeleteAll()
            {
                m_delegate = null;
            }

            /// <summary>
            /// Returns false when nothing is registered, so callers can tell whether any handler
            /// ran.
            /// </summary>
            public bool Call()
            {
                if (m_delegate == null)
                    return false;

                m_delegate();
                return true;
            }

            On m_delegate ;
        }

        public struct Type<T>
        {
            /// <summary>
            /// Only this generic Type has a constructor that seeds the chain; the other wrappers
            /// start empty by default.
            /// </summary>
            public Type(On<T> newDelegate)
            {
                m_delegate = newDelegate;
            }

            public bool isEmpty
            {
                get
                {
                    return m_delegate == null;
                }
            }

            // Getter & setter.
            public On<T> Get()
            {
                return m_delegate;
            }

            public void Set(On<T> newDelegate)
            {
                m_delegate = newDelegate;
            }

            // Event manipulation.
            public bool Add(On<T> newDelegate)
            {
                return Combine<T>(ref m_delegate, newDelegate);
            }

            public void Delete(On<T> newDelegate)
            {
                Remove<T>(ref m_delegate, newDelegate);
            }

            public void DeleteAll()
            {
                m_delegate = null;
            }

            /// <summary>
            /// Same contract as the parameterless Call: false when empty, otherwise every handler
            /// receives value.
            /// </summary>
            public bool Call(T value)
            {
                if (m_delegate == null)
                    return false;

                m_delegate(value);
                return true;
            }

            /// <summary>
            /// Invokes the chain once per non-null item. It returns false only for an empty chain
            /// or a null sequence, and true for an empty sequence even though nothing ran.
            /// </summary>
            public bool BatchCall(IEnumerable<T> value)
            {
                if (m_delegate == null)
                    return false;

                if (value == null)
                    return false;

                for (var itor = value.GetEnumerator(); itor.MoveNext();)
                {
                    // For a value-type T this test is never true, so every item is delivered.
                    if (itor.Current == null)
                        continue;

                    m_delegate(itor.Current);
                }
                return true;
            }

            On<T> m_delegate ;

        }

        /// <summary>
        /// Two-argument variant with the same Add, Delete and Call rules as Type.
        /// </summary>
        public struct Type<T1, T2>
        {
            public bool isEmpty
            {
                get
                {
                    return m_delegate == null;
                }
            }

            // Getter & setter.
            public On<T1, T2> Get()
            {
                return m_delegate;
            }

            public void Set(On<T1, T2> newDelegate)
            {
                m_delegate = newDelegate;
            }

            // Event manipulation.
            public bool Add(On<T1, T2> newDelegate)
            {
                return Combine<T1, T2>(ref m_delegate, newDelegate);
            }

            public void Delete(On<T1, T2> newDelegate)
            {
                Remove<T1, T2>(ref m_delegate, newDelegate);
            }

            public void DeleteAll()
            {
                m_delegate = null;
            }

            public bool Call(T1 arg1, T2 arg2)
            {
                if (m_delegate == null)
                    return false;

                m_delegate(arg1, arg2);
                return true;
            }

            On<T1, T2> m_delegate ;
        }

        public struct Type<T1, T2, T3>
        {
            public bool isEmpty
            {
                get
                {
                    return m_delegate == null;
                }
            }

            // Getter & setter.
            public On<T1, T2, T3> Get()
            {
                return m_delegate;
            }

            public void Set(On<T1, T2, T3> newDelegate)
            {
                m_delegate = newDelegate;
            }

            // Event manipulation.
            public bool Add(On<T1, T2, T3> newDelegate)
            {
                return Combine<T1, T2, T3>(ref m_delegate, newDelegate);
            }

            public void Delete(On<T1, T2, T3> newDelegate)
            {
                Remove<T1, T2, T3>(ref m_delegate, newDelegate);
            }

            public void DeleteAll()
            {
                m_delegate = null;
            }

            public bool Call(T1 arg1, T2 arg2, T3 arg3)
            {
                if (m_delegate == null)
                    return false;

                m_delegate(arg1, arg2, arg3);
                return true;
            }

            On<T1, T2, T3> m_delegate ;
        }

        /// <summary>
        /// Four-argument variant; Call passes its arguments in order to every handler in the chain.
        /// </summary>
        public struct Type<T1, T2, T3, T4>
        {
            public bool isEmpty
            {
                get
                {
                    return m_delegate == null;
                }
            }

            // Getter & setter.
            public On<T1, T2, T3, T4> Get()
            {
                return m_delegate;
            }

            public void Set(On<T1, T2, T3, T4> newDelegate)
            {
                m_delegate = newDelegate;
            }

            // Event manipulation.
            public bool Add(On<T1, T2, T3, T4> newDelegate)
            {
                return Combine<T1, T2, T3, T4>(ref m_delegate, newDelegate);
            }

            public void Delete(On<T1, T2, T3, T4> newDelegate)
            {
                Remove<T1, T2, T3, T4>(ref m_delegate, newDelegate);
            }

            public void DeleteAll()
            {
                m_delegate = null;
            }

            public bool Call(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
            {
                if (m_delegate == null)
                    return false;

                m_delegate(arg1, arg2, arg3, arg4);
                return true;
            }

            On<T1, T2, T3, T4> m_delegate;
        }
        #endregion

        #region TypeCheck
        /// <summary>
        /// Holds a bool-returning Check chain; unlike Type, its Call hands back the chain's result.
        /// </summary>
        public struct TypeCheck
        {
            public bool isEmpty
            {
                get
                {
                    return m_delegate == null;
                }
            }

            // Getter & setter.
            public Check Get()
            {
                return m_delegate;
            }

            public void Set(Check newDelegate)
            {
                m_delegate = newDelegate;
            }

            // Event manipulation.
            public bool Add(Check newDelegate)
            {
                return Combine(ref m_delegate, newDelegate);
            }

            public void Delete(Check newDelegate)
            {
                Remove(ref m_delegate, newDelegate);
            }

            public void DeleteAll()
            {
                m_delegate = null;
            }

            public bool Call()
            {
                if (m_delegate == null)
                    return false;

                // An empty chain answers false; with several handlers, all of them run and only
                // the last one's result is returned.
                return m_delegate();
            }

            Check m_delegate;
        }

        /// <summary>
        /// Generic-result version, where Check&lt;TResult&gt; takes no arguments.
        /// </summary>
        public struct TypeCheck<TResult>
        {
            public bool isEmpty
            {
                get
                {
                    return m_delegate == null;
                }
            }

            // Getter & setter.
            public Check<TResult> Get()
            {
                return m_delegate;
            }

            public void Set(Check<TResult> newDelegate)
            {
                m_delegate = newDelegate;
            }

            // Event manipulation.
            public bool Add(Check<TResult> newDelegate)
            {
                return Combine<TResult>(ref m_delegate, newDelegate);
            }

            public void Delete(Check<TResult> newDelegate)
            {
                Remove<TResult>(ref m_delegate, newDelegate);
            }

            public void DeleteAll()
            {
                m_delegate = null;
            }

            public TResult Call()
            {
                // An empty chain yields default(TResult), e.g. 0 for int or null for a reference
                // type, which looks the same as a handler returning that value; use isEmpty to
                // tell them apart.
                if (m_delegate == null)
                    return default(TResult);

                return m_delegate();
            }

            Check<TResult> m_delegate;
        }

        /// <summary>
        /// Because Check puts the result type first, TypeCheck&lt;bool, string&gt; wraps a
        /// predicate over strings.
        /// </summary>
        public struct TypeCheck<TResult, TArg>
        {
            public bool isEmpty
            {
                get
                {
                    return m_delegate == null;
                }
            }

            // Getter & setter.
            public Check<TResult, TArg> Get()
            {
                return m_delegate;
            }

            public void Set(Check<TResult, TArg> newDelegate)
            {
                m_delegate = newDelegate;
            }

            // Event manipulation.
            public bool Add(Check<TResult, TArg> newDelegate)
            {
                return Combine<TResult, TArg>(ref m_delegate, newDelegate);
            }

            public void Delete(Check<TResult, TArg> newDelegate)
            {
                Remove<TResult, TArg>(ref m_delegate, newDelegate);
            }

            public void DeleteAll()
            {
                m_delegate = null;
            }

            public TResult Call(TArg arg)
            {
                if (m_delegate == null)
                    return default(TResult);

                // Passes arg to every handler and returns the last handler's result.
                return m_delegate(arg);
            }

            Check<TResult, TArg> m_delegate;
        }

        /// <summary>
        /// Two-argument form with the same empty-chain and last-result rules.
        /// </summary>
        public struct TypeCheck<TResult, TArg1, TArg2>
        {
            public bool isEmpty
            {
                get
                {
                    return m_delegate == null;
                }
            }

            // Getter & setter.
            public Check<TResult, TArg1, TArg2> Get()
            {
                return m_delegate;
            }

            public void Set(Check<TResult, TArg1, TArg2> newDelegate)
            {
                m_delegate = newDelegate;
            }

            // Event manipulation.
            public bool Add(Check<TResult, TArg1, TArg2> newDelegate)
            {
                return Combine<TResult, TArg1, TArg2>(ref m_delegate, newDelegate);
            }

            public void Delete(Check<TResult, TArg1, TArg2> newDelegate)
            {
                Remove<TResult, TArg1, TArg2>(ref m_delegate, newDelegate);
            }

            public void DeleteAll()
            {
                m_delegate = null;
            }

            public TResult Call(TArg1 arg1, TArg2 arg2)
            {
                if (m_delegate == null)
                    return default(TResult);

                return m_delegate(arg1, arg2);
            }

            Check<TResult, TArg1, TArg2> m_delegate;
        }

        /// <summary>
        /// Three-argument form; its Call also falls back to default(TResult) when the chain is
        /// empty.
        /// </summary>
        public struct TypeCheck<TResult, TArg1, TArg2, TArg3>
        {
            public bool isEmpty
            {
                get
                {
                    return m_delegate == null;
                }
            }

            // Getter & setter.
            public Check<TResult, TArg1, TArg2, TArg3> Get()
            {
                return m_delegate;
            }

            public void Set(Check<TResult, TArg1, TArg2, TArg3> newDelegate)
            {
                m_delegate = newDelegate;
            }

            // Event manipulation.
            public bool Add(Check<TResult, TArg1, TArg2, TArg3> newDelegate)
            {
                return Combine<TResult, TArg1, TArg2, TArg3>(ref m_delegate, newDelegate);
            }

            public void Delete(Check<TResult, TArg1, TArg2, TArg3> newDelegate)
            {
                Remove<TResult, TArg1, TArg2, TArg3>(ref m_delegate, newDelegate);
            }

            public void DeleteAll()
            {
                m_delegate = null;
            }

            public TResult Call(TArg1 arg1, TArg2 arg2, TArg3 arg3)
            {
                if (m_delegate == null)
                    return default(TResult);

                return m_delegate(arg1, arg2, arg3);
            }

            Check<TResult, TArg1, TArg2, TArg3> m_delegate;
        }
        #endregion
    }
}
