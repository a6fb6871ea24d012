/*
 * Renders a list of extra cameras by hand right after the camera that carries this component
 * finishes rendering. It raises OnCameraRendered first. Awake can disable those cameras so Unity
 * does not also render them on its own.
 */
using System.Collections.Generic;

using UnityEngine;

namespace CasualUtilities
{

/// <summary>
/// Post rendering utilities.
/// </summary>
public class CameraPostRenderingUtilities : MonoBehaviour 
{
    public delegate void OnCameraRenderedHandler();

    public event OnCameraRenderedHandler OnCameraRendered;

	public List<Camera> m_cameraToPostRender;
	public bool m_disableCamerasToPostRender = true;
	
    private void Awake()
    {
		// Disable camaras in the pipeline if asked.
        if (m_disableCamerasToPostRender)
        {
            foreach (Camera cameraToPostRender in m_cameraToPostRender)
            {
                cameraToPostRender.enabled = false;
            }
        }
    }
	
    private void OnPostRender()
    {
        if (OnCameraRendered != null)
        {
            OnCameraRendered();
        }

        foreach (Camera cameraToPostRender in m_cameraToPostRender)
        {
            // Render works on disabled cameras, which is why they can be switched off in Awake.
            cameraToPostRender.Render();
        }
    }
}
}
