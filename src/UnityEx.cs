/*
 * Static helpers that instantiate a prefab at a position, with the given rotation or identity
 * otherwise. Some overloads also schedule the copy's destruction after destroyIn seconds, and each
 * returns the new instance.
 */
using UnityEngine;

public static class UnityEx
{
    public static GameObject GameObjectAtPoint(GameObject prefab, Vector3 position)
    {
        GameObject result = (GameObject) Object.Instantiate(prefab,position, Quaternion.identity);
        return result;
    }
    public static GameObject GameObjectAtPoint(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        GameObject result = (GameObject) Object.Instantiate(prefab,position, rotation);
        return result;
    }
    public static GameObject GameObjectAtPoint(GameObject prefab, Vector3 position, float destroyIn)
    {
        GameObject result = (GameObject) Object.Instantiate(prefab,position, Quaternion.identity);
        // A delayed Destroy only queues the removal, so the returned object stays usable until the
        // time passes.
        Object.Destroy(result,destroyIn);
        return result;
    }
    public static GameObject GameObjectAtPoint(GameObject prefab, Vector3 position, Quaternion rotation, float destroyIn)
    {
        GameObject result = (GameObject) Object.Instantiate(prefab,position, rotation);
        Object.Destroy(result,destroyIn);
        return result;
    }
}
