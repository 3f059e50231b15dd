/*
 * Loads a resource assembly named ZwSybleRes.dll from the directory of the assembly holding this
 * object's runtime type, and serves strings, objects, icons and streams from it for one chosen
 * culture. LoadResource creates the shared instance, and Instance returns it; Instance returns
 * null until LoadResource has been called with a non-null culture. The instance holds a
 * ResourceManager and the ResourceSet for the current culture. GetString, GetObject and the
 * indexer read that set, while GetIco and GetStream query the manager directly with the current
 * culture. Switching culture releases cached resources, then fetches a new set.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Drawing;

namespace ZwSybleResManager
{
    public class Manager
    {
        /// <summary>
        /// Builds the path as the assembly directory, a separator and ZwSybleRes.dll. A missing
        /// file and any exception during loading both end in the same "Assembly error!" exception.
        /// </summary>
        protected Manager(CultureInfo reqCul)
        {
            Assembly assembly = null;
            string strResDLL = CS_RESOURCE_PROJ_BASENAME;

            #region Load Assembly
            string strAssembly = string.Empty;
            try
            {
                Type t = this.GetType();
                if (null != t &&
                    null != t.Assembly &&
                    !string.IsNullOrEmpty(t.Assembly.Location))
                {
                    strAssembly = Path.GetDirectoryName(t.Assembly.Location);
                    strAssembly.Trim();
                }
                // Adds a backslash only when the directory does not already end with a separator,
                // so the file name is not glued onto the folder name.
                if (!string.IsNullOrEmpty(strAssembly) && (!strAssembly.EndsWith("\\")) && (!strAssembly.EndsWith("//")))
                {
                    strAssembly += "\\";
                }
                if (!string.IsNullOrEmpty(strAssembly))
                {
                    strAssembly = strAssembly + strResDLL + ".dll";
                    if (File.Exists(strAssembly))
                    {
                        assembly = Assembly.LoadFile(strAssembly);
                    }
                }
            }
            catch (Exception)
            {
                throw new Exception("Assembly error!");
            }
            if (null == assembly)
            {
                throw new Exception("Assembly error!");
            }
            #endregion

            #region Ignition
            try
            {
                // Resources are looked up under the base name ZwSybleRes.Properties.ZwSybleRes
                // inside the loaded assembly.
                string resBaseName = strResDLL + ".Properties." + CS_RESOURCE_FILE_BASE;
                m_resMgr = new ResourceManager(resBaseName, assembly);
            }
            catch (Exception)
            {
                throw new Exception("Fail to construct resource manager");
            }

            if (null == m_resMgr)
            {
                throw new Exception("Fail to construct resource manager");
            }

            if (null == reqCul)
            {
                // A null culture falls back to the UI culture that was captured when the class was
                // first initialized.
                reqCul = sDefaultCulture;
            }

            if (null == reqCul)
            {
                throw new Exception("null CultureInfo");
            }

            m_usedCul = reqCul;

            // With tryParents true, a culture that has no resources of its own falls back through
            // its parent cultures to the neutral resources, so null means no match was found at
            // any level.
            m_curResSet = m_resMgr.GetResourceSet(m_usedCul, true, true);
            if (null == m_curResSet)
            {
                throw new Exception(string.Format("Language of culture \"{0}\" was not found!", m_usedCul.Name));
            }

            #endregion
        }

        public static Manager Instance()
        {
            return sResManager;
        }
        /// <summary>
        /// A null culture returns the existing instance unchanged, which may still be null. The
        /// first non-null call constructs the instance, and later calls switch only when the
        /// culture differs by Equals.
        /// </summary>
        public static Manager LoadResource(CultureInfo destCul)
        {
            if (null == destCul)
            {
                return sResManager;
            }

            // 未构造则构造.
            if (null == sResManager)
            {
                sResManager = new Manager(destCul);
            }
            // 已构造 && 与当前语言不一致则切换至目标语言文化
            else if (!(sResManager.CurrentCulture.Equals(destCul)))
            {
                sResManager.SwitchCulture(destCul);
            }

            return sResManager;
        }

        public string BaseName
        {
            get
            {
                return m_resMgr.BaseName;
            }
        }

        public CultureInfo CurrentCulture
        {
            set
            {
                // Goes through SwitchCulture, so assigning null selects the default culture and
                // releases cached resources.
                SwitchCulture(value);
            }
            get
            {
                return m_usedCul;
            }
        }

        #region Function Methods
        /// <summary>Select culture.
        /// <para>Close the old culture and retrive a new one.</para>
        /// </summary>
        /// <param name="newCul"></param>
        public void SwitchCulture(CultureInfo newCul)
        {
            if (null == newCul) // invalid culture value, then select default.
            {
                newCul = sDefaultCulture;
            }

            // The old set is closed, and dropped from the resource manager's cache, before the new
            // one is fetched; if the fetch throws, m_curResSet keeps the closed set.
            if (null != m_curResSet)
            {
                m_resMgr.ReleaseAllResources();
            }
            if (null != newCul)
            {
                m_usedCul = newCul;
            }
            m_curResSet = m_resMgr.GetResourceSet(m_usedCul, true, true);
            if (null == m_curResSet)
            {
                throw new Exception(string.Format("Language of culture \"{0}\" was not found!", m_usedCul.Name));
            }
        }

        /// <summary>
        /// Needs a current set: after ReleaseAllResources, call SwitchCulture or set CurrentCulture
        /// before reading. A key that is absent from the set yields null, not an empty string.
        /// </summary>
        public string GetString(string resName)
        {
            if (string.IsNullOrEmpty(resName))
            {
                return string.Empty;
            }
            return m_curResSet.GetString(resName);
        }

        public object this[string resName]
        {
            get
            {
                return GetObject(resName);
            }
        }

        public object GetObject(string resName)
        {
            if (string.IsNullOrEmpty(resName))
            {
                return null;
            }
            return m_curResSet.GetObject(resName);
        }

        /// <summary>
        /// Returns null both for an absent resource and for a resource that is not an Icon, because
        /// of the as cast.
        /// </summary>
        public System.Drawing.Icon GetIco(string icoName)
        {
            if (string.IsNullOrEmpty(icoName))
            {
                return null;
            }
            // Looks up the resource manager with m_usedCul, like GetStream.
            object obj = m_resMgr.GetObject(icoName, m_usedCul);
            if (null == obj)
            {
                return null;
            }
            return obj as Icon;
        }

        public UnmanagedMemoryStream GetStream(string resName)
        {
            if (string.IsNullOrEmpty(resName))
            {
                return null;
            }
            return m_resMgr.GetStream(resName, m_usedCul);
        }

        public void ReleaseAllResources()
        {
            m_resMgr.ReleaseAllResources();
            // Clearing the set makes the next SwitchCulture skip its own release step, since there
            // is nothing left to close.
            m_curResSet = null;
        }

        #endregion

        #region private fields
        private const string CS_RESOURCE_PROJ_BASENAME = "ZwSybleRes";
        private const string CS_RESOURCE_FILE_BASE = "ZwSybleRes";

        private ResourceManager m_resMgr;
        /// <summary>
        /// Read once at type initialization, so later changes to the thread's UI culture do not
        /// change this default.
        /// </summary>
        private static readonly CultureInfo sDefaultCulture = CultureInfo.CurrentUICulture;
        /// <summary>
        /// Set only by LoadResource, and shared by every caller of Instance.
        /// </summary>
        private static Manager sResManager = null;

        private CultureInfo m_usedCul;
        private ResourceSet m_curResSet;

        #endregion
    }
}
