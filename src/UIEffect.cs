/*
 * Keeps particle effects drawn above their UI. Each time the object is enabled, it finds the
 * nearest Canvas on itself or an ancestor and sets every child particle renderer's sorting order
 * to one above that canvas.
 */
using UnityEngine;

public class UIEffect : MonoBehaviour
{
    private void OnEnable()
    {
        Canvas rootCanvas = GetRootCanvas(gameObject);
        // Without any canvas above it, the renderers keep their current orders.
        if (rootCanvas == null)
        {
            return;
        }
        var tmpRenderers = transform.GetComponentsInChildren<ParticleSystemRenderer>();
        foreach(var render in tmpRenderers)
        {
            render.sortingOrder = rootCanvas.sortingOrder + 1;
        }
    }

    /// <summary>
    /// Walks up the parents and returns the first Canvas found, which is the closest one rather
    /// than the topmost.
    /// </summary>
    private Canvas GetRootCanvas(GameObject obj)
    {
        if (obj == null)
        {
            return null;
        }
        Canvas tmpCanvas = obj.GetComponent<Canvas>();
        if (tmpCanvas != null)
        {
            return tmpCanvas;
        }
        if (obj.transform.parent == null)
        {
            return null;
        }
        return GetRootCanvas(obj.transform.parent.gameObject);
    }
}
