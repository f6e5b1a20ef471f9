using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves scannable sprites within scanRadius of the Player-tagged object onto another sorting layer
/// for scanDuration, then puts them back.
/// </summary>
public class ScanEffectManager : MonoBehaviour
{
    [SerializeField] private LayerMask scannableLayers;         // Layers that can be scanned
    [SerializeField] private string originalSortingLayer = "Default"; // Original sorting layer when not scanned
    [SerializeField] private string scannedSortingLayer;        // Sorting layer for scanned state

    
    [SerializeField] private float scanRadius = 10f;           // Radius for scanning area
    [SerializeField] private float scanDuration = 5f;           // Duration for which background stays in scanned state
    [SerializeField] public float scanDelay = 0.5f;             // Delay before the scan effect is applied

    private Transform player;
    
    
    private Dictionary<GameObject, string> originalSortingLayers = new Dictionary<GameObject, string>();

    void Start()
    {
        // Needs an object tagged Player at startup, or this throws.
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }
    
    public void TriggerScanEffect()
    {
        // Start coroutine to apply the scan effect after a delay
        StartCoroutine(DelayedScanEffect());
    }
    
    IEnumerator DelayedScanEffect()
    {
        // WaitForSeconds uses scaled time, so under the 0.2 time scale of a scan a 0.5 s delay
        // takes about 2.5 real seconds.
        yield return new WaitForSeconds(scanDelay); // Wait for the specified delay before activating the scan

        // Detect all objects within the scan radius on the specified layers
        Collider2D[] scannedObjects = Physics2D.OverlapCircleAll(player.position, scanRadius, scannableLayers);
        foreach (Collider2D obj in scannedObjects)
        {
            SpriteRenderer spriteRenderer = obj.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                GameObject scannedObject = obj.gameObject;

                // Only modify the sorting layer if it's not already been modified
                if (!originalSortingLayers.ContainsKey(scannedObject))
                {
                    // Store the original sorting layer
                    originalSortingLayers[scannedObject] = spriteRenderer.sortingLayerName;

                    // Set the scanned sorting layer
                    spriteRenderer.sortingLayerName = scannedSortingLayer;

                    // Start a coroutine to reset the sorting layer after scanDuration
                    StartCoroutine(RestoreSortingLayerAfterDelay(spriteRenderer, scanDuration));
                }
            }
        }
    }
    

    IEnumerator RestoreSortingLayerAfterDelay(SpriteRenderer spriteRenderer, float delay)
    {
        yield return new WaitForSeconds(delay);

        // Restore the original sorting layer and remove the entry from the dictionary
        if (spriteRenderer != null && originalSortingLayers.ContainsKey(spriteRenderer.gameObject))
        {
            spriteRenderer.sortingLayerName = originalSortingLayers[spriteRenderer.gameObject];
            originalSortingLayers.Remove(spriteRenderer.gameObject);
        }
    }
    
    void OnDrawGizmosSelected()
    {
        // Draw the scan radius for easier visualization in the editor
        Gizmos.color = Color.cyan;
        if (player != null)
        {
            Gizmos.DrawWireSphere(player.position, scanRadius);
        }
    }
}
