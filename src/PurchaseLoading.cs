/*
 * A component with empty Start and Update; it runs no logic of its own.
 */
using UnityEngine;

public class PurchaseLoading : MonoBehaviour
{
    void Start()
    {
        
    }
    
    void Update()
    {
    }
}
