/*
 * A MonoBehaviour component whose Unity lifecycle hooks do nothing.
 */
using UnityEngine;

public class CoinItemPurchase : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
