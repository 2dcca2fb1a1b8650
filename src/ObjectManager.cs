/*
 * Keeps a placed flag, which Start sets to true and IsPlaced lets other code read or change, along
 * with the serialized bunker type string that GetBunkerType returns.
 */
using UnityEngine;

public class ObjectManager : MonoBehaviour {

    [System.Serializable]
    public class Limit
    {
        public float lowerLimit;
        public float upperLimit;
    }

    [SerializeField]
    private Limit m_xLimit;
    [SerializeField]
    private Limit m_zLimit;

    private bool isPlaced;

    private float yPos;

    [SerializeField]
    private string type;
    
    private void Start()
    {
        isPlaced = true;

        // Stores the starting height once, when Start runs.
        yPos = transform.position.y;

        string hasCollider = gameObject.collider ? "true" : "false";
    }

    private void Update()
    {
        if (isPlaced)
        {

        }
    }

    public bool IsPlaced
    {
        get
        {
            return isPlaced;
        }
        set
        {
            isPlaced = value;
        }
    }

    public string GetBunkerType()
    {
        return type;
    }

}
