using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// Logs at startup whether the camera has a PostProcessLayer and whether the assigned volume is
/// global.
/// </summary>
public class PostProcessingDebugger : MonoBehaviour
{
    public Camera mainCamera; // Assign your main camera here
    public PostProcessVolume postProcessVolume; // Assign your Post Processing Volume here

    void Start()
    {
        // Check if the main camera is assigned
        if (mainCamera == null)
        {
            // Falls back to the camera tagged MainCamera. If there is none, the GetComponent call
            // below throws.
            mainCamera = Camera.main;
        }

        // Check if the camera has a PostProcessLayer component
        PostProcessLayer postProcessLayer = mainCamera.GetComponent<PostProcessLayer>();
        if (postProcessLayer == null)
        {
            Debug.LogError("PostProcessLayer is missing on the Main Camera!");
        }
        else
        {
            Debug.Log("PostProcessLayer is present on the Main Camera.");
        }

        // Check if the PostProcessVolume is assigned
        if (postProcessVolume == null)
        {
            Debug.LogError("PostProcessVolume is not assigned or missing in the scene!");
        }
        else
        {
            // Check if the volume is global
            if (!postProcessVolume.isGlobal)
            {
                Debug.LogWarning("PostProcessVolume is not set to Global. Make sure it covers the area you want.");
            }
            else
            {
                Debug.Log("PostProcessVolume is correctly assigned and global.");
            }
        }
    }
}
