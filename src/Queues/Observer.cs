using System;
using System.Collections.Generic;

namespace TownOfImpostors.Queues
{
    /// <summary>
    /// Indexes the embedded sprite of each sprite key under "<root>.Resources.<member>.png".
    /// </summary>
    public static class Observer
    {
        public class TestTask
        {
            public string utilsTask;
            public float m_ProductTask;
        }

        public static Dictionary<Thread, TestTask> m_Descriptor = new Dictionary<Thread, TestTask>();

        public static void SetTextureInformation()
        {
            m_Descriptor = new Dictionary<Thread, TestTask>();
            foreach (Thread imageName in Enum.GetValues(typeof(Thread)))
            {
                m_Descriptor.Add(imageName, new TestTask { utilsTask = "TownOfImpostors.Resources." + imageName + ".png", m_ProductTask = 100f });
            }
        }
    }
}
