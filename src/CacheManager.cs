/*
 * Provides a CacheManager component that survives scene loads, reachable through a static getter
 * or registered by Awake when no instance is stored yet.
 */
using UnityEngine;

public class CacheManager : MonoBehaviour
{
    private static CacheManager m_instance;

    public static CacheManager instance
    {
        get
        {
            // The scene is searched by name on every access, so the stored field is overwritten
            // each time rather than reused.
            if (GameObject.Find("CacheManager"))
            {
                m_instance = GameObject.Find("CacheManager").GetComponent<CacheManager>();
            }
            else
            {
               m_instance = new GameObject("CacheManager").AddComponent<CacheManager>();
            }
            return m_instance;
        }
    }

    public void Init()
    {
        if (m_instance == null)
        {
            m_instance = this;
        }
    }

    // Use this for initialization
    void Awake()
    {
        Init();
        DontDestroyOnLoad(gameObject);
    }


}
