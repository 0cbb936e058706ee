/*
 * Behaviour whose Start and Update bodies are both empty.
 */
using UnityEngine;

public class UIRankListTab : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
