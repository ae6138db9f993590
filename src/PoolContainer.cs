/*
 * Caches this object's PoolManagerEx component and publishes itself as the static Instance in
 * Awake.
 */
using UnityEngine;

public class PoolContainer : MonoBehaviour
{
    public PoolManagerEx PoolManagerEx;

    public static PoolContainer Instance;

    void Awake()
    {
        PoolManagerEx = GetComponent<PoolManagerEx>();
        Instance = this;
    }
}
