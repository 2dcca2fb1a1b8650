/*
 * Moves its game object onto the configured layer, 8 by default, at Start.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class LayerOverride : MonoBehaviour
{
    public int                  m_layer = 8;

    void Start()
    {
        gameObject.layer = m_layer;
    }
}
