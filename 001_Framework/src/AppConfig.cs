/*
 * Holds compile-time base URLs for API, config, audio and texture requests; each non-empty prefix
 * ends in a slash, so callers append a relative path.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Lean.Common;
using Lean.Touch;

public class AppConfig
{
    /// <summary>
    /// Const values are inlined into referencing code, so changes need a rebuild.
    /// </summary>
    public const string ApiUrl1Prefix = "http://nft.boxservice.example/box/";
    public const string ApiUrl2Prefix = "";
    public const string ConfigUrlPrefix = "http://update.musicapp.example/MusicBoxConfig/Prod/";
    public const string AudioUrlPrefix = "https://video.musicapp.example/sv/";
    public const string TextureUrlPrefix = "https://video.musicapp.example/image/default/";
}
