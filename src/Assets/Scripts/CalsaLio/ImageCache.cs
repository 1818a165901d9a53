/*
 * Loads remote images as sprites, keeping one ImageCache per URL in a static dictionary.
 * Downloaded bytes are stored on disk, with the URL-to-file mapping kept in HPlayerPrefs. Load
 * either attaches callbacks to an existing entry or builds a new one, and the new entry's
 * constructor loads from the mapped file or downloads through CoroutineManager. Callbacks are
 * cleared after each dispatch, so each registration fires at most once.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalsaLio.Utils.Extensions;
using CalsaLio.Utils.PlayerPrefs;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace CalsaLio.Utils
{
	public class ImageCache
    {
        /// <summary>
        /// Keyed by URL; a failed entry stays here until Load replaces it.
        /// </summary>
        static readonly Dictionary<string, ImageCache> imageCaches = new Dictionary<string, ImageCache>();

        readonly string url;
        readonly string path;
        
        UnityAction<Sprite> onSuccess;
        UnityAction onError;

        Sprite sprite;
        /// <summary>
        /// Set by DispatchError; after that, Load builds a fresh ImageCache instead of reusing this
        /// one.
        /// </summary>
        bool failed;

        private ImageCache(string url, 
						  UnityAction<Sprite> onSuccess,
						  UnityAction onError)
        {
            this.url = url;

            // An empty url leaves path unset and registers no callbacks, so neither callback is
            // ever called.
            if(string.IsNullOrEmpty(url))
            {
                Debug.LogError("[Utils] Image url cannot be empty.");
                return;
            }

            path = Utils.GetPath(url);
            RegisterHandlers(onSuccess, onError);
            LoadAndCache();
        }

        void RegisterHandlers(UnityAction<Sprite> onSuccess,
							  UnityAction onError)
        {
            this.onSuccess += onSuccess;
            this.onError += onError;

            // A caller joining an already loaded entry receives the sprite immediately.
            if(sprite != null)
            {
                DispatchSuccess();
            }
        }

        private void LoadAndCache()
        {
            if(sprite != null)
            {
                DispatchSuccess();
            }
            else if (IsCached)
            {
                LoadFromCache();
            }
            else
            {
                Download();
            }
        }

        void Download()
        {
            Debug.LogFormat("[Utils] Downloading texture for url: '{0}'.", url);
            CoroutineManager.StartCoroutine(DownloadCor(this.url));
        }

        void LoadFromCache()
        {
            Debug.LogFormat("[Utils] Loading texture from path: '{0}'.", path);
            var texture = LoadLocalImage(path);

            // A missing file removes the stale mapping, so the next Load for this URL makes a new
            // entry that downloads again.
            if(texture == null)
            {
                HPlayerPrefs.DeleteKey(url);
                DispatchError();
                return;
            }

            sprite = Utils.GetSprite(texture);

            DispatchSuccess();
        }

        static Texture2D LoadLocalImage(string filePath)
        {
            Texture2D texture = null;

            if(File.Exists(filePath))
            {
                var bytes = File.ReadAllBytes(filePath);
                // LoadImage replaces the 2x2 size with the decoded image's dimensions.
                texture = new Texture2D(2, 2);
                texture.LoadImage(bytes);
            }

            return texture;
        }

        void SaveToCache(byte[] rawData)
        {
            Debug.LogFormat("[Utils] Saving downloaded texture to cache for url: '{0}' at path: '{1}'.", url, path);
            File.WriteAllBytes(path, rawData);
            Utils.SetCachedPath(url, path);
        }

        private IEnumerator DownloadCor(string url)
        {
            var request = UnityWebRequestTexture.GetTexture(url);
            yield return request.SendWebRequest();

            if(request.isNetworkError || request.isHttpError)
            {
                Debug.LogErrorFormat("[Utils] Error downloading image from: '{0}'. Error: {1}.", url, request.error);
                DispatchError();
            }
            else
            {
                var downloadHandler = (DownloadHandlerTexture) request.downloadHandler;
                sprite = Utils.GetSprite(downloadHandler.texture);
                // Success is dispatched before saving, and the bytes are written only when no path
                // is mapped yet.
                DispatchSuccess();

                if(!IsCached)
                {
                    SaveToCache(downloadHandler.data);
                }
            }
        }

        void DispatchSuccess()
        {
            // Dispatch skips a null or destroyed-target handler; clearing afterwards stops
            // handlers from firing again.
            onSuccess.Dispatch(sprite);
            ResetCallbacks();
        }

        void DispatchError()
        {
            failed = true;
            onError.Dispatch();
            ResetCallbacks();
        }

        void ResetCallbacks()
        {
            onSuccess = null;
            onError = null;
        }

        bool IsCached => Utils.IsCached(url);
        
        public static void Load(string url, UnityAction<Sprite> onSuccess, UnityAction onError = null)
        {
            // A live entry, whether loading or loaded, only gains the new handlers. A failed or
            // unseen URL gets a new entry, which overwrites any old one.
            if(imageCaches.ContainsKey(url) && !imageCaches[url].failed)
            {
                imageCaches[url].RegisterHandlers(onSuccess, onError);
            }
            else
            {
                imageCaches[url] = new ImageCache(url, onSuccess, onError);
            }
        }

        static class Utils
        {
            static readonly string directory = Application.persistentDataPath + "/imageCache/";

            /// <summary>
            /// The file name is a random number followed by the URL's last path segment without its
            /// query; for example, "a/b/cat.png?v=2" gives something like "123456cat.png".
            /// </summary>
            static string GenerateName(string url) => Random.Range(0, int.MaxValue) + url.Split('/').Last().Split('?')[0];

            internal static string GetPath(string url)
            {
                if(!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // A URL that is already mapped keeps its existing file path.
                if(IsCached(url))
                {
                    return GetCachedPath(url);
                }
                
                return directory + GenerateName(url);
            }

            internal static bool IsCached(string url) => !string.IsNullOrEmpty(GetCachedPath(url));

            static string GetCachedPath(string url) => HPlayerPrefs.GetString(url, string.Empty);

            internal static void SetCachedPath(string url, string path) => HPlayerPrefs.SetString(url, path);

            internal static Sprite GetSprite(Texture2D texture)
            {
                var rect = new Rect(0, 0, texture.width, texture.height);
                var pivot = new Vector2(0.5f, 0.5f);
                return Sprite.Create(texture, rect, pivot);
            }
        }
	}
}
