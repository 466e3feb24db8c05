/*
 * Loads item icons and particle prefabs from Unity Resources folders. Each file name gets a folder
 * prefix, and a coroutine run by this manager hands the loaded asset to a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class ResourceManager : MonoSingleton<ResourceManager>
{
    private const string itemIconPath = "Texture/ItemIcon/";
    private const string particlePath = "Particle/";

    public override void Init()
    {
        base.Init();
    }

    public override void Release()
    {
        base.Release();
    }

    public void ResourceLoadItemIconSprite(string fileName, Action<Sprite> callback)
    {
        ResourceLoadAsset(itemIconPath + fileName, callback);
    }

    public void ResourceLoadParticleObject(string fileName, Action<GameObject> callback)
    {
        ResourceLoadAsset(particlePath + fileName, callback);
    }

    private void ResourceLoadAsset<T>(string fileName, Action<T> callback) where T : UnityEngine.Object
    {
        StartCoroutine(AsyncLoadResource<T>(fileName, callback));
    }

    private IEnumerator AsyncLoadResource<T>(string fileName, Action<T> callback) where T : UnityEngine.Object
    {
        // The request is checked once per frame until it is done. The callback gets null if
        // nothing exists at the path or if the asset is not a T.
        ResourceRequest resourceRequest = Resources.LoadAsync<T>(fileName);
        while (!resourceRequest.isDone)
        {
            yield return null;
        }

        callback(resourceRequest.asset as T);
    }

    /// <summary>
    /// With this empty override, the base class's Awake does not run for this component.
    /// </summary>
    public override void Awake()
    {
    }
}
