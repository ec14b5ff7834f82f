/*
 * Loads the speech Addressables catalog from
 * StreamingAssets/NumberSentenceToSpeech/VoiceBundleCatalogs/<platform>/catalog.json and reports
 * whether it loaded. The platform folder is the RuntimePlatform name, such as Android or
 * WindowsPlayer. A failed load logs the path and returns false, while a successful one releases
 * the load handle and returns true.
 */
using System.IO;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class NumberSenteceToSpeechCatalogLoader
{
    public async UniTask<bool> LoadNumberSentenceToSpeechAddressablesCatalog()
    {
        string catalogPath = "";
        catalogPath = System.IO.Path.Combine(Application.streamingAssetsPath, "NumberSentenceToSpeech");
        catalogPath = System.IO.Path.Combine(catalogPath, "VoiceBundleCatalogs");
        catalogPath = System.IO.Path.Combine(catalogPath, Application.platform.ToString());
        catalogPath = System.IO.Path.Combine(catalogPath, "catalog.json");

        AsyncOperationHandle<UnityEngine.AddressableAssets.ResourceLocators.IResourceLocator> catalogFileLoadHandle = Addressables.LoadContentCatalogAsync(catalogPath);

        // Awaiting the handle's Task means Status is read only once loading has finished.
        await catalogFileLoadHandle.Task;

        if (catalogFileLoadHandle.Status == AsyncOperationStatus.Succeeded)
        {
            Debug.Log("success loading external catalog");
        }
        else
        {
            Debug.LogError("error loading external catalog at path:" + catalogPath);
            return false;
        }

        Addressables.Release(catalogFileLoadHandle);
        return true;
    }
}
