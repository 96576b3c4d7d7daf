using Hazel;
using System;
using UnityEngine;
using TownOfImpostors.Common;

namespace TownOfImpostors.Queues
{
    public static class SchemaPredicateQueue
    {
        internal static SchemaPredicateQueue.StatusIssuer _ExporterPredicate;

        public static bool LoadImage(UnityEngine.Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (_ExporterPredicate == null) _ExporterPredicate = UnhollowerBaseLib.IL2CPP.ResolveICall<SchemaPredicateQueue.StatusIssuer>("UnityEngine.ImageConversion::LoadImage");
            UnhollowerBaseLib.Il2CppStructArray<byte> il2CppData = data;
            return _ExporterPredicate.Invoke(tex.Pointer, il2CppData.Pointer, markNonReadable);
        }

        internal delegate bool StatusIssuer(nint tex, nint data, bool markNonReadable);
    }
}
