/*
 * Shows a screenshot downloaded from the CDN endpoint plus an id and keeps an AspectRatioFitter at
 * the sprite's width-to-height ratio. LoadImageFromWeb starts an async download tied to a
 * cancellation source, and OnDestroy cancels that source. On success the texture becomes a sprite,
 * the object is activated and the callback runs. Because the component runs in edit mode, enabling
 * it or resizing it also refreshes the ratio.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TellaRel;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static UnityEngine.UI.AspectRatioFitter;

[ExecuteInEditMode]
public class LaunchpadScreenshot : MonoBehaviour
{
    [SerializeField]
    private AspectRatioFitter fitter = default;
    [SerializeField]
    private Image image = default;

    private CancellationTokenSource _cancellationTokenSource;

    private void OnEnable()
    {
        // Height drives width, so the ratio fixes the width for whatever height the layout gives.
        fitter.aspectMode = AspectMode.HeightControlsWidth;
        OnRectTransformDimensionsChange();
    }

    private void OnRectTransformDimensionsChange()
    {
        UpdateAspectRatio();
    }

    public void LoadImageFromWeb(string id, Action onImageLoaded)
    {
        // OnDestroy cancels only the source created by the most recent call.
        _cancellationTokenSource = new CancellationTokenSource();
        // Forget runs the task without awaiting it, and Load handles its own exceptions.
        Load(id, onImageLoaded, _cancellationTokenSource.Token).Forget();
    }

    private async UniTask Load(string id, Action onImageLoaded, CancellationToken cancellationToken)
    {
        string endpoint = TellaRelManager.Instance.BackendSettings.CDNEndpoint + id;
        UnityWebRequest request = RequestBuilder.ExpectImageResponse(RequestBuilder.BuildRequest("GET", endpoint));

        try
        {
            await request.SendWebRequest().WithCancellation(cancellationToken);

            // This stops the work if cancellation was requested by the time the await returns.
            if (cancellationToken.IsCancellationRequested)
                return;

            Texture2D texture = DownloadHandlerTexture.GetContent(request);
            // The rect covers the whole texture, and the pivot sits at its center.
            Sprite newSprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.one*0.5f);
            SetImage(newSprite);
            
            onImageLoaded?.Invoke();
        }
        catch(OperationCanceledException) {}
        catch (Exception exception)
        {
            // Any other failure is only logged, and onImageLoaded is not called.
            Debug.LogException(exception);
        }
    }

    public void SetImage(Sprite sprite)
    {
        image.sprite = sprite;
        // Setting an image also activates the object, so a hidden screenshot appears once it has a
        // sprite.
        gameObject.SetActive(true);

        OnRectTransformDimensionsChange();
    }

    private void UpdateAspectRatio()
    {
        // This returns early until the fitter, the image and a sprite all exist, which covers
        // OnEnable before any load finishes.
        if (fitter == null || image == null || image.sprite == null)
            return;

        // For example, a 1080×1920 sprite gives 0.5625, so at height 800 the fitter makes the
        // width 450.
        float imageAspectRatio = image.sprite.rect.width / image.sprite.rect.height;
        fitter.aspectRatio = imageAspectRatio;
    }

    void OnDestroy()
    {
        if (_cancellationTokenSource != null)
        {
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();
            _cancellationTokenSource = null;
        }
    }
}
