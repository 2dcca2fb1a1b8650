/*
 * Gives a pickup a short type code based on its object name. When ResetItem is called, it hides
 * the item's renderers and turns off its collider for 15 seconds, then restores both.
 */
using UnityEngine;
using System.Collections;

public class CollectableItem : MonoBehaviour {

    /// <summary>
    /// Stays empty for any object name other than the three that Awake matches.
    /// </summary>
    public string collectableItemType = string.Empty;

    void Awake()
    {
        // The match is exact and case-sensitive on the GameObject name.
        if(name.Equals("grenadeContainer")){
			collectableItemType = "GC";
		}
		else if(name.Equals("PaintBallContainer"))
		{
			collectableItemType = "PC";
		}else if(name.Equals("smokegrenadeContainer"))
		{
			collectableItemType = "SGC";
		}	
		
	}
	
    internal void ResetItem()
    {
		// Started by name, so StopCoroutine("ResetTimer") can cancel it.
		StartCoroutine("ResetTimer");
    }
	
	IEnumerator ResetTimer()
	{
		// With children, every renderer under the object, its own included, is hidden; without
		// children, only the object's own renderer is hidden.
		if (transform.childCount > 0)
        {
            SkinnedMeshRenderer[] renderers = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
            MeshRenderer[] meshRenderers = transform.GetComponentsInChildren<MeshRenderer>();
            
            
            if (renderers != null)
            {

                foreach (SkinnedMeshRenderer renderer in renderers)
                {
                    renderer.enabled = false;
                }
            }
            if (meshRenderers != null)
            {

                foreach (MeshRenderer renderer in meshRenderers)
                {
                    renderer.enabled = false;
                }
            }
        }
        else
        {
            renderer.enabled = false;
        }
        // With the collider off, the pickup cannot be touched again while it is hidden.
        collider.enabled = false;
        // After this wait the same renderers and the collider are turned back on, so the item can
        // be picked up again.
        yield return new WaitForSeconds(15.0f);
        if (transform.childCount > 0)
        {
            SkinnedMeshRenderer[] renderers = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
            MeshRenderer[] meshRenderers = transform.GetComponentsInChildren<MeshRenderer>();
            foreach (SkinnedMeshRenderer renderer in renderers)
            {
                renderer.enabled = true;
            }
            if (meshRenderers != null)
            {

                foreach (MeshRenderer renderer in meshRenderers)
                {
                    renderer.enabled = true;
                }
            }
        }
        else
        {
            renderer.enabled = true;
        }
        
        collider.enabled = true;
	}
}
