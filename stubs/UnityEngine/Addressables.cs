// Stand-in for Unity's Addressables package: an address is the path of a file under the parts' Resources/ folders
// (copied to the output's Resources/), and its asset is loaded as Resources.Load loads it.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string PrimaryKey { get; }
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        string LocatorId { get; }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        sealed class ResourceLocation : IResourceLocation
        {
            public string PrimaryKey { get; init; }
        }

        /// <summary>The location of the address if a file under Resources/ has it, else none.</summary>
        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key)
        {
            var locations = new List<IResourceLocation>();
            if (Resources.FindFile(key.ToString()) != null) locations.Add(new ResourceLocation { PrimaryKey = key.ToString() });
            return Completed<IList<IResourceLocation>>(locations, null);
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(IResourceLocation location)
        {
            Object asset = Resources.Load(location.PrimaryKey, typeof(TObject));
            return Completed<TObject>(asset, asset == null ? new Exception($"Unable to load {typeof(TObject).Name} at {location.PrimaryKey}") : null);
        }

        sealed class ContentCatalog : ResourceLocators.IResourceLocator
        {
            public string LocatorId { get; init; }
        }

        /// <summary>A catalog file that exists loads; its addresses are the Resources/ files' paths as for every address.
        /// As in Unity, it is read in the player loop: the handle is done later in the frame, never at once.</summary>
        public static AsyncOperationHandle<ResourceLocators.IResourceLocator> LoadContentCatalogAsync(string catalogPath)
        {
            bool found = System.IO.File.Exists(catalogPath);
            var operation = new ResourceOperation();
            System.Threading.SynchronizationContext.Current.Post(_ => operation.Finish(found ? new ContentCatalog { LocatorId = catalogPath } : null,
                found ? null : new Exception($"Unable to load content catalog at {catalogPath}")), null);
            return new AsyncOperationHandle<ResourceLocators.IResourceLocator>(operation);
        }

        /// <summary>Assets stay in Resources' cache, as after Resources.UnloadAsset: there is nothing to free.</summary>
        public static void Release<TObject>(TObject obj) { }

        static AsyncOperationHandle<TObject> Completed<TObject>(object result, Exception error)
        {
            var operation = new ResourceOperation();
            operation.Finish(result, error);
            return new AsyncOperationHandle<TObject>(operation);
        }
    }
}
