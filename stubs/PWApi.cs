// Stand-in for the document server's client API (PWWrapper, BPSUtilities, ODSDataWrapper): an
// in-memory datasource that does the work the library asks of the server. It is not the server.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PWApi
{
    /// <summary>
    /// A folder of the datasource; a type id and rich id of 0 mean a plain folder.
    /// </summary>
    public class Folder
    {
        public int Id, ParentId, TypeId, RichId, EnvironmentId, StorageId, WorkflowId;
        public string Name, Description = "";
        public SortedList<string, string> Properties = new SortedList<string, string>();
        public List<string> Documents = new List<string>();
    }

    /// <summary>
    /// Sets the datasource up and reads it back, for the tests and the example.
    /// </summary>
    public static class Datasource
    {
        internal static Dictionary<int, int> m_NumericSettings = new Dictionary<int, int>();
        internal static Dictionary<int, string> m_ClassNames = new Dictionary<int, string>();
        internal static List<Folder> m_Folders = new List<Folder>();
        // The rows of the last aaApi_Select... call
        internal static List<Folder> m_Selection = new List<Folder>();
        internal static int m_iLastErrorId = 0;
        // Ids are never reused, so a box that the spatial stand-in keeps belongs to one folder only
        static int m_iLastId = 0;
        static int m_iLastRichId = 0;

        public static void Clear()
        {
            m_NumericSettings.Clear();
            m_ClassNames.Clear();
            m_Folders.Clear();
            m_Selection.Clear();
            m_iLastErrorId = 0;
        }

        public static int AddClass(string sName)
        {
            m_ClassNames[++m_iLastId] = sName;
            return m_iLastId;
        }

        public static void SetNumericSetting(int iSettingId, int iValue)
        {
            m_NumericSettings[iSettingId] = iValue;
        }

        /// <summary>
        /// Adds a folder under the parent (0 is the top); a folder with a type gets a new rich id.
        /// </summary>
        public static Folder AddFolder(int iParentId, string sName, int iTypeId = 0, params string[] asDocuments)
        {
            Folder folder = new Folder { Id = ++m_iLastId, ParentId = iParentId, Name = sName, TypeId = iTypeId };
            folder.RichId = (0 == iTypeId) ? 0 : NewRichId();
            folder.Documents.AddRange(asDocuments);
            m_Folders.Add(folder);
            return folder;
        }

        /// <summary>
        /// The folder with that id, or null.
        /// </summary>
        public static Folder GetFolder(int iFolderId)
        {
            return m_Folders.Find(f => iFolderId == f.Id);
        }

        /// <summary>
        /// Reads the location box that the spatial stand-in keeps for the folder; false when none.
        /// </summary>
        [DllImport("PWSpatialWrapper.dll")]
        public static extern bool GetFolderLocation(int iFolderId, out double dLatitude, out double dLongitude, out double dSize);

        internal static int NewRichId()
        {
            return ++m_iLastRichId;
        }

        internal static bool Fail(int iErrorId)
        {
            m_iLastErrorId = iErrorId;
            return false;
        }
    }

    public static class PWWrapper
    {
        public enum ProjectProperty { Id, Name, TypeId, RichId }

        [Flags]
        public enum ProjectCopyDeleteAndExportFlags
        {
            REMOVE_EXISITING_SECURITIES = 1,
            UPDATE_PROPERTIES = 2,
            ALL_ATTRIBUTES = 4,
            REMOVE_EXISTING_DOCUMENTS = 8
        }

        // Error ids that a refused call leaves
        const int ErrorNotFound = 1;
        const int ErrorNameTaken = 2;

        public static int GetPWNumericSetting(int iSettingId)
        {
            int iValue = 0;
            Datasource.m_NumericSettings.TryGetValue(iSettingId, out iValue);
            return iValue;
        }

        public static int aaApi_SelectChildProjects(int iParentId)
        {
            Datasource.m_Selection = Datasource.m_Folders.FindAll(f => iParentId == f.ParentId);
            return Datasource.m_Selection.Count;
        }

        public static int aaApi_SelectProject(int iProjectId)
        {
            Datasource.m_Selection = Datasource.m_Folders.FindAll(f => iProjectId == f.Id);
            return Datasource.m_Selection.Count;
        }

        public static string aaApi_GetProjectStringProperty(ProjectProperty property, int iRow)
        {
            // The name is the only string property that the library reads
            return Datasource.m_Selection[iRow].Name;
        }

        public static int aaApi_GetProjectNumericProperty(ProjectProperty property, int iRow)
        {
            Folder folder = Datasource.m_Selection[iRow];
            if (ProjectProperty.TypeId == property)
            {
                return folder.TypeId;
            }
            return (ProjectProperty.RichId == property) ? folder.RichId : folder.Id;
        }

        /// <summary>
        /// Copies the source folder, with the folders below it, under the parent (0 is the top).
        /// </summary>
        public static bool aaApi_CopyProject(int iSourceId, int iParentId, ProjectCopyDeleteAndExportFlags flags,
                                             IntPtr pCallback, IntPtr pUserData, ref int iModifiers)
        {
            Folder source = Datasource.GetFolder(iSourceId);
            if (null == source || (0 != iParentId && null == Datasource.GetFolder(iParentId)))
            {
                return Datasource.Fail(ErrorNotFound);
            }
            CopyTree(source, iParentId, 0 == (flags & ProjectCopyDeleteAndExportFlags.REMOVE_EXISTING_DOCUMENTS));
            return true;
        }

        static void CopyTree(Folder source, int iParentId, bool bKeepDocuments)
        {
            List<Folder> children = Datasource.m_Folders.FindAll(f => source.Id == f.ParentId);
            Folder copy = Datasource.AddFolder(iParentId, source.Name, source.TypeId, bKeepDocuments ? source.Documents.ToArray() : new string[0]);
            copy.Description = source.Description;
            copy.Properties = new SortedList<string, string>(source.Properties);
            foreach (Folder child in children)
            {
                CopyTree(child, copy.Id, bKeepDocuments);
            }
        }

        /// <summary>
        /// Renames the folder and sets its description; an id of -1 leaves that field as it is.
        /// </summary>
        public static bool aaApi_ModifyProject(int iProjectId, int iEnvironmentId, int iStorageId, int iWorkflowId, string sName, string sDescription)
        {
            Folder folder = Datasource.GetFolder(iProjectId);
            if (null == folder)
            {
                return Datasource.Fail(ErrorNotFound);
            }
            if (null != FindChild(folder.ParentId, sName, folder))
            {
                return Datasource.Fail(ErrorNameTaken);
            }
            folder.EnvironmentId = (-1 == iEnvironmentId) ? folder.EnvironmentId : iEnvironmentId;
            folder.StorageId = (-1 == iStorageId) ? folder.StorageId : iStorageId;
            folder.WorkflowId = (-1 == iWorkflowId) ? folder.WorkflowId : iWorkflowId;
            folder.Name = sName;
            folder.Description = sDescription;
            return true;
        }

        public static int aaApi_GetLastErrorId()
        {
            return Datasource.m_iLastErrorId;
        }

        public static string GetProjectNamePath(int iProjectId)
        {
            Folder folder = Datasource.GetFolder(iProjectId);
            if (null == folder)
            {
                return "";
            }
            string sParentPath = GetProjectNamePath(folder.ParentId);
            return (0 == sParentPath.Length) ? folder.Name : sParentPath + "\\" + folder.Name;
        }

        public static int GetProjectNoFromPath(string sPath)
        {
            return WalkPath(sPath, (iParentId, sName) => null);
        }

        /// <summary>
        /// Walks the path from the top, creating each missing folder as a plain folder with those
        /// ids; the owner id is not kept by the stand-in.
        /// </summary>
        public static int BuildPathWithBackslashesOnly(string sPath, int iOwnerId, int iEnvironmentId, int iStorageId, int iWorkflowId = 0)
        {
            return WalkPath(sPath, (iParentId, sName) =>
            {
                Folder child = Datasource.AddFolder(iParentId, sName);
                child.EnvironmentId = iEnvironmentId;
                child.StorageId = iStorageId;
                child.WorkflowId = iWorkflowId;
                return child;
            });
        }

        // Walks a backslash path from the top, empty segments dropped; a missing folder comes from
        // makeMissing, and where that gives none the walk ends with 0
        static int WalkPath(string sPath, Func<int, string, Folder> makeMissing)
        {
            int iProjectId = 0;
            foreach (string sName in sPath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Folder child = FindChild(iProjectId, sName, null) ?? makeMissing(iProjectId, sName);
                if (null == child)
                {
                    return 0;
                }
                iProjectId = child.Id;
            }
            return iProjectId;
        }

        public static int GetClassIdFromClassName(string sClassName)
        {
            foreach (KeyValuePair<int, string> entry in Datasource.m_ClassNames)
            {
                if (sClassName == entry.Value)
                {
                    return entry.Key;
                }
            }
            return 0;
        }

        public static void SetRichProjectProperties(int iProjectId, SortedList<string, string> slPropertyValuesByName)
        {
            Folder folder = Datasource.GetFolder(iProjectId);
            foreach (KeyValuePair<string, string> entry in slPropertyValuesByName)
            {
                folder.Properties[entry.Key] = entry.Value;
            }
        }

        // The first child of the parent with that name, ignoring case, other than the folder passed over
        static Folder FindChild(int iParentId, string sName, Folder passedOver)
        {
            return Datasource.m_Folders.Find(f => iParentId == f.ParentId && f != passedOver &&
                                                  string.Equals(sName, f.Name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public static class BPSUtilities
    {
        public static void WriteLog(string sMessage)
        {
            Console.Error.WriteLine(sMessage);
        }
    }
}

namespace ECComponentAssembly
{
    public static class ODSDataWrapper
    {
        public static string GetClassNameFromClassId(int iClassId)
        {
            string sName;
            return PWApi.Datasource.m_ClassNames.TryGetValue(iClassId, out sName) ? sName : "";
        }

        /// <summary>
        /// Gives the folder the class as its type and a new rich id; false when either is unknown.
        /// </summary>
        public static bool UpgradeFolderToRichProject(int iProjectId, string sClassName)
        {
            PWApi.Folder folder = PWApi.Datasource.GetFolder(iProjectId);
            int iClassId = PWApi.PWWrapper.GetClassIdFromClassName(sClassName);
            if (null == folder || 0 == iClassId)
            {
                return false;
            }
            folder.TypeId = iClassId;
            folder.RichId = PWApi.Datasource.NewRichId();
            return true;
        }
    }
}
