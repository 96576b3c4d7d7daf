/*
 * Loads encoded image bytes into an existing Texture2D by calling Unity's
 * ImageConversion.LoadImage internal call directly through IL2CPP, passing native pointers for
 * both the texture and the data.
 */
using Hazel;
using System;
using UnityEngine;
using TownOfImpostors.Common;

namespace TownOfImpostors.Queues
{
    public static class ImageLoader
    {
        internal static ImageLoader.LoadImageDelegate LoadImageICall;

        public static bool LoadImage(UnityEngine.Texture2D tex, byte[] data, bool markNonReadable)
        {
            // The internal call is resolved on first use and cached in LoadImageICall, so later
            // calls skip the lookup.
            if (LoadImageICall == null) LoadImageICall = UnhollowerBaseLib.IL2CPP.ResolveICall<ImageLoader.LoadImageDelegate>("UnityEngine.ImageConversion::LoadImage");
            UnhollowerBaseLib.Il2CppStructArray<byte> il2CppData = data;
            return LoadImageICall.Invoke(tex.Pointer, il2CppData.Pointer, markNonReadable);
        }

        internal delegate bool LoadImageDelegate(nint tex, nint data, bool markNonReadable);
    }
}
