#if (UNITY_ANDROID || UNITY_IOS) && !UNITY_EDITOR
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using static ObvaTro.EventEx;
#endif

namespace ObvaTro
{
    public class UnityIAPManager
    {
    }
}
