/*
 * Fills a static renderer list shared by all instances. At Start, each instance adds the renderers
 * under its own object plus those under every Player-tagged object, then removes itself.
 * ClearInternalList empties the list. With several receivers, the Player renderers appear once for
 * each of them.
 */
using UnityEngine;
using System.Collections.Generic;

public class DacalReceiver : MonoBehaviour
{
    static List<MeshRenderer> m_renderers = new List<MeshRenderer>();

    public static List<MeshRenderer> renderers
    {
        get
        {
            return m_renderers;
        }
    }

    public static void ClearInternalList()
    {
        m_renderers.Clear();
    }


    void Start()
    {
        MeshRenderer[] meshRends = gameObject.GetComponentsInChildren<MeshRenderer>();

        GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Player");

        List<MeshRenderer> meshRendsObjects = new List<MeshRenderer>();

        for (int i = 0; i < gameObjects.Length; i++)
        {
            var Renders = gameObjects[i].GetComponentsInChildren<MeshRenderer>();

            foreach (MeshRenderer Render in Renders)
            {
                meshRendsObjects.Add(Render);
            }

        }

        // When this object has no renderers, nothing is added, not even the Player ones, and the
        // component is not removed.
        if (meshRends.Length == 0)
        {
            return;
        }

        for (int i = 0; i < meshRends.Length; i++)
            m_renderers.Add(meshRends[i]);

        for (int i = 0; i < meshRendsObjects.Count; i++)
            m_renderers.Add(meshRendsObjects[i]);

        Destroy(this);
    }
}
