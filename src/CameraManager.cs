/*
 * Creates and owns the scene's main camera. Init builds a new camera object tagged MainCamera with
 * an AudioListener, and Release destroys it; MainCamera exposes whichever camera is current.
 */
using UnityEngine;

public class CameraManager : Singleton<CameraManager>
{
    private Camera mainCamera;
    public Camera MainCamera
    {
        get
        {
            return mainCamera;
        }
    }

    public override void Init()
    {
        base.Init();
        InitMainCamera();
    }

    public override void Release()
    {
        base.Release();
        ClearMainCamera();
    }

    private void InitMainCamera()
    {
        // Destroys any camera from an earlier Init first, so repeated Init calls leave one camera.
        ClearMainCamera();
        GameObject tmpGo = new GameObject("MainCamera");
        mainCamera = tmpGo.AddComponent<Camera>();
        mainCamera.tag = "MainCamera";
        // Clears bits 9 and 5 of the culling mask so this camera does not render objects on those
        // layers.
        mainCamera.cullingMask &= (~(1 << 9));
        mainCamera.cullingMask &= (~(1 << 5));
        
        tmpGo.AddComponent<AudioListener>();
    }

    private void ClearMainCamera()
    {
        if(mainCamera != null)
        {
            Object.Destroy(mainCamera.gameObject);
        }
    }
}
