using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using UnityEngine;

namespace TownOfImpostors.Queues
{
    /// <summary>
    /// Indexes custom hats from embedded resources and from a folder under the working directory.
    /// </summary>
    public static class Merchant
    {
        public class ErrorTask
        {
            public string m_ListTask;
            public bool _BaseTask;
            public bool _CollectionTask;
            public string poolTask;
            public string m_WriterTask;
        }

        public static Dictionary<string, ErrorTask> _Token = new Dictionary<string, ErrorTask>();

        public static Dictionary<string, ErrorTask> m_Specification = new Dictionary<string, ErrorTask>();

        /// <summary>
        /// Both dictionaries are rebuilt so that a second call does not hit duplicate keys left by
        /// the first.
        /// </summary>
        public static void SetTextureInformation()
        {
            _Token = new Dictionary<string, ErrorTask>();
            m_Specification = new Dictionary<string, ErrorTask>();

            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            string factoryTask = string.Format("{0}.Resources.CustomHats", currentAssembly.GetName().Name);
            // Only .png resources under "<assembly name>.Resources.CustomHats" are taken.
            var allResources = currentAssembly.GetManifestResourceNames().Where(r => r.StartsWith(factoryTask) && r.EndsWith(".png")).ToArray();
            ProcessMainCustomHat(allResources);
            
            var hatsPath = Path.Combine(Directory.GetCurrentDirectory(), "TownOfImpostors_CustomHats");
            // Does nothing if the folder exists, so the first run just leaves an empty folder.
            Directory.CreateDirectory(hatsPath);
            var files = Directory.GetFiles(hatsPath, "*.png").ToArray();
            for (int i = 0; i < files.Length; i++)
            {
                ProcessOtherCustomHat(files[i]);
            }
        }

        public static void ProcessMainCustomHat(string[] myStream)
        {
            for (int i = 0; i < myStream.Length; i++)
            {
                // Segment 3 is the file name only when the assembly name has no dots.
                // "Top-Hat_Maker_back" gives key "TopHat_Maker_back", display "Top Hat" and writer
                // "Maker".
                string tagName = myStream[i].Split('.')[3];
                string tagNameFix = tagName.Replace("-", string.Empty);
                string[] TagSplit = tagName.Split('_');
                string hatDisplayName = TagSplit[0].Replace("-", " ");
                string writerHatName = TagSplit.Length > 1 && TagSplit[1] != "back" && TagSplit[1] != "bounce" ? TagSplit[1] : String.Empty;
                writerHatName = !String.IsNullOrEmpty(writerHatName) ? writerHatName.Replace("-"," ") : String.Empty;
                bool IsBackHat = !tagName.Contains("_back") ? true : false;
                bool IsBounceHat = !tagName.Contains("_bounce") ? true : false;
                // Add throws on a duplicate key, and names that differ only in hyphens collide
                // once the hyphens are stripped.
                _Token.Add(tagNameFix, new ErrorTask { m_ListTask = myStream[i], _BaseTask = IsBackHat, _CollectionTask = IsBounceHat, poolTask = hatDisplayName, m_WriterTask = writerHatName});
            }
        }

        public static void ProcessOtherCustomHat(string myStream)
        {
            // The key keeps the ".png" extension, unlike embedded keys, so the two dictionaries
            // never share key forms.
            string tagName = myStream.Split(Path.DirectorySeparatorChar).Last();
            string tagNameFix = tagName.Replace("-", string.Empty);
            string[] TagSplit = tagName.Split('_');
            string hatDisplayName = Path.GetFileNameWithoutExtension(TagSplit[0].Replace("-", " "));
            // For "Top-Hat_Maker.png", the extension is dropped, giving writer "Maker" and display
            // "Top Hat".
            string writerHatName = TagSplit.Length > 1 ? Path.GetFileNameWithoutExtension(TagSplit[1]) : String.Empty;
            // The back and bounce check runs after the extension is removed, so "Hat_back.png"
            // gets no writer.
            string finalHatName = !String.IsNullOrEmpty(writerHatName) && writerHatName != "back" && writerHatName != "bounce" ? writerHatName : String.Empty;
            finalHatName = !String.IsNullOrEmpty(finalHatName) ? finalHatName.Replace("-"," ") : String.Empty;
            bool IsBackHat = !tagName.Contains("_back") ? true : false;
            bool IsBounceHat = !tagName.Contains("_bounce") ? true : false;
            m_Specification.Add(tagNameFix, new ErrorTask {m_ListTask = myStream, _BaseTask = IsBackHat, _CollectionTask = IsBounceHat, poolTask = hatDisplayName, m_WriterTask = finalHatName});
        }
    }
}
