/*
 * Builds two tables of hat data: one from png resources embedded in the assembly, and one from png
 * files in a TownOfImpostors_CustomHats folder under the working directory. Each name is split
 * into a display name, an author and two flags, and stored under that name with its hyphens
 * removed. SetTextureInformation replaces both tables before filling them, so each call starts
 * from empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using UnityEngine;

namespace TownOfImpostors.Queues
{
    public static class CustomHats
    {
        public class HatInfo
        {
            public string ImagePath;
            public bool InFront;
            public bool NoBounce;
            public string DisplayName;
            public string Author;
        }

        public static Dictionary<string, HatInfo> MainHats = new Dictionary<string, HatInfo>();

        public static Dictionary<string, HatInfo> OtherHats = new Dictionary<string, HatInfo>();

        public static void SetTextureInformation()
        {
            MainHats = new Dictionary<string, HatInfo>();
            OtherHats = new Dictionary<string, HatInfo>();

            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            string resourcePrefix = string.Format("{0}.Resources.CustomHats", currentAssembly.GetName().Name);
            var allResources = currentAssembly.GetManifestResourceNames().Where(r => r.StartsWith(resourcePrefix) && r.EndsWith(".png")).ToArray();
            ProcessMainCustomHat(allResources);
            
            var hatsPath = Path.Combine(Directory.GetCurrentDirectory(), "TownOfImpostors_CustomHats");
            // Creates the folder when it is missing, so GetFiles always has a folder to list. An
            // empty folder leaves OtherHats empty.
            Directory.CreateDirectory(hatsPath);
            var files = Directory.GetFiles(hatsPath, "*.png").ToArray();
            for (int i = 0; i < files.Length; i++)
            {
                ProcessOtherCustomHat(files[i]);
            }
        }

        public static void ProcessMainCustomHat(string[] resourceNames)
        {
            for (int i = 0; i < resourceNames.Length; i++)
            {
                // Index 3 is the hat's name when the assembly name has no dots. For
                // Asm.Resources.CustomHats.Top-Hat_Some-One_back.png, that name gives the key
                // TopHat_SomeOne_back, the display name Top Hat and the author Some One, with
                // InFront false and NoBounce true. Add throws when two names share a key.
                string tagName = resourceNames[i].Split('.')[3];
                string tagNameFix = tagName.Replace("-", string.Empty);
                string[] tagParts = tagName.Split('_');
                string hatDisplayName = tagParts[0].Replace("-", " ");
                // A second part equal to back or bounce is a flag, not an author.
                string writerHatName = tagParts.Length > 1 && tagParts[1] != "back" && tagParts[1] != "bounce" ? tagParts[1] : String.Empty;
                writerHatName = !String.IsNullOrEmpty(writerHatName) ? writerHatName.Replace("-"," ") : String.Empty;
                bool inFront = !tagName.Contains("_back") ? true : false;
                bool noBounce = !tagName.Contains("_bounce") ? true : false;
                MainHats.Add(tagNameFix, new HatInfo { ImagePath = resourceNames[i], InFront = inFront, NoBounce = noBounce, DisplayName = hatDisplayName, Author = writerHatName});
            }
        }

        public static void ProcessOtherCustomHat(string filePath)
        {
            // The name here keeps its .png, so the key and the last underscore part carry the
            // extension. GetFileNameWithoutExtension strips it from the display name and the
            // author. For Cap_back.png the author part becomes back and is dropped.
            string tagName = filePath.Split(Path.DirectorySeparatorChar).Last();
            string tagNameFix = tagName.Replace("-", string.Empty);
            string[] tagParts = tagName.Split('_');
            string hatDisplayName = Path.GetFileNameWithoutExtension(tagParts[0].Replace("-", " "));
            string writerHatName = tagParts.Length > 1 ? Path.GetFileNameWithoutExtension(tagParts[1]) : String.Empty;
            string finalWriterName = !String.IsNullOrEmpty(writerHatName) && writerHatName != "back" && writerHatName != "bounce" ? writerHatName : String.Empty;
            finalWriterName = !String.IsNullOrEmpty(finalWriterName) ? finalWriterName.Replace("-"," ") : String.Empty;
            bool inFront = !tagName.Contains("_back") ? true : false;
            bool noBounce = !tagName.Contains("_bounce") ? true : false;
            OtherHats.Add(tagNameFix, new HatInfo {ImagePath = filePath, InFront = inFront, NoBounce = noBounce, DisplayName = hatDisplayName, Author = finalWriterName});
        }
    }
}
