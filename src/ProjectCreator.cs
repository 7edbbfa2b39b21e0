/*
 * Finds or creates a folder at a backslash path, makes it a rich project of a named class, then
 * writes its properties and optionally a geographic location. CreateUpdateProject drives the flow:
 * an existing folder at the path is reused as is. Otherwise a template, found by
 * GetTemplateProjectId and checked by IsCorrectProjectType, is copied by CopyProject under the
 * built parent path. If that yields nothing, the path is built as a plain folder. Many wrapper
 * reads index into the result set filled by the last select call, so each select must come right
 * before the property reads that depend on it.
 */
using System;
using System.Collections.Generic;
using PWApi;
using System.Windows.Forms;

namespace ECComponentAssembly
{
    public class ProjectCreator
    {
        /// <summary>
        /// Number of the numeric setting that holds the id of the folder whose children are
        /// searched for templates.
        /// </summary>
        private const int TemplateParentIdSetting = 144;

        /// <summary>
        /// Scans the children of the configured template parent and accepts only rich projects
        /// (rich id above 0) whose name matches case-insensitively. The loop has no break, so with
        /// duplicate names the last matching row wins; 0 means no template was found.
        /// </summary>
        public static int GetTemplateProjectId(string sTemplateName)
        {
            int iParentOfAll = PWWrapper.GetPWNumericSetting(TemplateParentIdSetting);
            int iNbRootProject = PWWrapper.aaApi_SelectChildProjects(iParentOfAll);
            int iProjectId = 0;
            for (int iLoop = 0; iLoop < iNbRootProject; iLoop++)
            {
                // Both sides are lowered before comparing, e.g. "Bridge" matches "BRIDGE".
                if (sTemplateName.ToLower() == PWWrapper.aaApi_GetProjectStringProperty(PWWrapper.ProjectProperty.Name, iLoop).ToLower() &&
                    PWWrapper.aaApi_GetProjectNumericProperty(PWWrapper.ProjectProperty.RichId, iLoop)>0)
                {
                    iProjectId = PWWrapper.aaApi_GetProjectNumericProperty(PWWrapper.ProjectProperty.Id, iLoop);
                }
            }
            return iProjectId;
        }

        /// <summary>
        /// True only when the select returns exactly one row and that row's type id equals
        /// iProjectTypeId; a missing template or any other row count gives false.
        /// </summary>
        private static bool IsCorrectProjectType(int iTemplateProjectId, int iProjectTypeId)
        {
            if (1 == PWWrapper.aaApi_SelectProject(iTemplateProjectId))
            {
                return (iProjectTypeId == PWWrapper.aaApi_GetProjectNumericProperty(PWWrapper.ProjectProperty.TypeId, 0));
            }
            return false;
        }

        /// <summary>
        /// The copy keeps the template's name, so the new folder is found again under the parent by
        /// that name, among the folders that were not there before the copy, and then renamed.
        /// </summary>
        private static bool CopyProject(int lSourceProjectId, string sSourceName, int lParentProjectId, string szProjectNameP, ref int lCreatedProjectIdP,
                                        bool bCopyDocuments, int iEnvId, int iStorageId, int iWorkflowId)
        {
            int iModifiersFlags = 0;
            // Folders already under the parent, so that one named like the template is not taken
            // for the copy
            List<int> listExistingProjectIds = new List<int>();
            int iNbExistingProjects = PWWrapper.aaApi_SelectChildProjects(lParentProjectId);
            for (int iLoop = 0; iLoop < iNbExistingProjects; iLoop++)
            {
                listExistingProjectIds.Add(PWWrapper.aaApi_GetProjectNumericProperty(PWWrapper.ProjectProperty.Id, iLoop));
            }
            // Securities are removed and properties and attributes are copied. Documents come
            // along unless bCopyDocuments is false, in which case the remove-documents flag is
            // added; otherwise the ternary adds 0.
            if (true == PWWrapper.aaApi_CopyProject(lSourceProjectId, lParentProjectId,
            
                                                    PWWrapper.ProjectCopyDeleteAndExportFlags.REMOVE_EXISITING_SECURITIES |
                                                    PWWrapper.ProjectCopyDeleteAndExportFlags.UPDATE_PROPERTIES |
                                                    PWWrapper.ProjectCopyDeleteAndExportFlags.ALL_ATTRIBUTES |
                                                    (bCopyDocuments ? 0 : PWWrapper.ProjectCopyDeleteAndExportFlags.REMOVE_EXISTING_DOCUMENTS),
                                                    IntPtr.Zero,
                                                    IntPtr.Zero,
                                                    ref iModifiersFlags))
            {


                // The child list is selected again because the copy has changed it, and the
                // earlier result set does not include the new folder.
                int iNbChildProjects = PWWrapper.aaApi_SelectChildProjects(lParentProjectId);
                for (int iLoop = 0; iLoop < iNbChildProjects; iLoop++)
                {
                    // A child counts as the copy only if its name matches the template
                    // case-insensitively and its id was not in the snapshot taken before the copy.
                    if (sSourceName.ToLower() == PWWrapper.aaApi_GetProjectStringProperty(PWWrapper.ProjectProperty.Name,iLoop).ToLower() &&
                        false == listExistingProjectIds.Contains(PWWrapper.aaApi_GetProjectNumericProperty(PWWrapper.ProjectProperty.Id, iLoop)))
                    {
                        lCreatedProjectIdP = PWWrapper.aaApi_GetProjectNumericProperty(PWWrapper.ProjectProperty.Id, iLoop);
                        // The new name is passed for both string arguments. A rename failure is
                        // only logged, and the method still returns true because the copy exists
                        // and its id is already set.
                        if (false == PWWrapper.aaApi_ModifyProject(lCreatedProjectIdP, -1, -1, -1, szProjectNameP, szProjectNameP))
                        {
                            BPSUtilities.WriteLog(String.Format("Error renaming project '{0}' to '{1}'. {2}.", PWWrapper.GetProjectNamePath(lCreatedProjectIdP), szProjectNameP, PWWrapper.aaApi_GetLastErrorId()));
                        }
                        return true;
                    }
                }
            }
            // False when the copy call fails or no new child with the template name appears;
            // lCreatedProjectIdP is then left unchanged.
            return false;
        }

        /// <summary>
        /// Returns the new folder's id, or 0 when the template is missing, has the wrong type, or
        /// the copy yields no folder. CopyProject's bool result is not checked, only whether it set
        /// the id.
        /// </summary>
        private static int CreateProjectFromTemplate(string sProjectPath, string sTemplateName, int iProjectTypeId,
                                                    int iEnvId, int iStorageId, int iWorkflow, bool bCopyDocuments)
        {
            int lCreatedProjectId = 0;
            int lTemplateProjectId = GetTemplateProjectId(sTemplateName);
            if (lTemplateProjectId > 0)
            {
                if(IsCorrectProjectType(lTemplateProjectId,iProjectTypeId))
                {

                    int lCreationSubTreeId = 0;
                    // Removing empty entries ignores leading, trailing and doubled backslashes,
                    // e.g. \A\\B\C\ gives A, B, C.
                    string[] spath = sProjectPath.Split("\\".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                    string sNewSubProjectName = "";
                    string sNewParentName = "";
                    // With several segments, the last one is the new folder name and the rest are
                    // rejoined with backslashes as the parent, e.g. A\B\C gives parent A\B and
                    // name C.
                    if (spath.Length > 1)
                    {
                        sNewSubProjectName = spath[spath.Length - 1];
                        for (int iLoop = 0; iLoop < spath.Length - 1; iLoop++)
                        {
                            if (iLoop > 0)
                            {
                                sNewParentName += "\\";
                                sNewParentName += spath[iLoop];
                            }
                            else
                            {
                                sNewParentName = spath[iLoop];
                            }
                        }
                    }
                    else if (spath.Length == 1)
                    {
                        sNewSubProjectName = spath[0];
                    }
                    if (false == String.IsNullOrEmpty(sNewParentName))
                    {
                        // A workflow of 0 selects the overload without a workflow argument;
                        // CreateUpdateProject makes the same choice when it builds a folder
                        // directly.
                        if (0 == iWorkflow)
                            lCreationSubTreeId = PWWrapper.BuildPathWithBackslashesOnly(sNewParentName, -1, iEnvId, iStorageId);
                        else
                            lCreationSubTreeId = PWWrapper.BuildPathWithBackslashesOnly(sNewParentName, -1, iEnvId, iStorageId, iWorkflow);
                    }

                    CopyProject(lTemplateProjectId, sTemplateName, lCreationSubTreeId, sNewSubProjectName, ref lCreatedProjectId, bCopyDocuments, iEnvId, iStorageId, iWorkflow);
                    
                }
                else
                {
                    BPSUtilities.WriteLog(string.Format("Template project '{0}' is not project of type '{1}'", sTemplateName, ODSDataWrapper.GetClassNameFromClassId(iProjectTypeId)));
                    
                }
            }
            else
            {
                BPSUtilities.WriteLog(string.Format("Template project '{0}' not found", sTemplateName));
                
            }
            return lCreatedProjectId;
        }

        /// <summary>
        /// Returns true and sets iCreatedProjectId whenever a folder id above 0 is found or made,
        /// even if the later upgrade or property writes fail. Returns false if the class name does
        /// not resolve or no folder results.
        /// </summary>
        public static bool CreateUpdateProject(string sNewFolderPath, int iStorageId, int iEnvId, int iWorkflowId,
                                             string sProjectType, string sTemplateName, bool bCopyDocuments,
                                             SortedList<string, string> slPropertyValuesByName, string sLatitudeProperty, string sLongigudeProperty, double dBoxSizeInSeconds, ref int iCreatedProjectId)
        {
            bool bProjectCreated = false;
            int iProjectTypeId = PWWrapper.GetClassIdFromClassName(sProjectType);
            if (iProjectTypeId > 0)
            {
                // A folder already at the path is reused as is; only when none exists (0) is a
                // template copy or a plain build attempted.
                int lProjectId = PWWrapper.GetProjectNoFromPath(sNewFolderPath);
                if (0 == lProjectId)
                {
                    if (false == String.IsNullOrEmpty(sTemplateName))
                    {
                        lProjectId = CreateProjectFromTemplate(sNewFolderPath, sTemplateName, iProjectTypeId, iEnvId, iStorageId, iWorkflowId, bCopyDocuments);
                    }
                    // Also reached when the template route returns 0, so a missing or mismatched
                    // template falls back to a plain folder without the template's contents.
                    if (0 == lProjectId)
                    {
                        //Create normal project
                        if (0 == iWorkflowId)
                            lProjectId = PWWrapper.BuildPathWithBackslashesOnly(sNewFolderPath, -1, iEnvId, iStorageId);
                        else
                            lProjectId = PWWrapper.BuildPathWithBackslashesOnly(sNewFolderPath, -1, iEnvId, iStorageId, iWorkflowId);
                    }
                }
                
                if (lProjectId>0)
                {
                    iCreatedProjectId = lProjectId;
                    bProjectCreated = true;
                    //Upgrade project if necessary
                    if (1 == PWWrapper.aaApi_SelectProject(lProjectId))
                    {
                        int lCurrentProjectTypeId = PWWrapper.aaApi_GetProjectNumericProperty(PWWrapper.ProjectProperty.TypeId, 0);
                        int lCurrentRpId = PWWrapper.aaApi_GetProjectNumericProperty(PWWrapper.ProjectProperty.RichId, 0);
                        bool bCanUpdateProperties = false;
                        // A type id and rich id of 0 mark a plain folder, which is upgraded to the
                        // requested class. A folder already of another class is left alone and
                        // gets no properties.
                        if (0 == lCurrentProjectTypeId && 0 == lCurrentRpId)
                        {
                            bCanUpdateProperties = ODSDataWrapper.UpgradeFolderToRichProject(lProjectId, sProjectType);

                            if (false == bCanUpdateProperties)
                            {
                                BPSUtilities.WriteLog(String.Format("Error upgrading '{0}' to rich project type '{1}'", PWWrapper.GetProjectNamePath(lProjectId), sProjectType));
                            }
                        }
                        else
                        {
                            if (lCurrentProjectTypeId != iProjectTypeId)
                            {
                                BPSUtilities.WriteLog("Project is not of target type.  Can't update properties.");
                            }
                            else
                            {
                                bCanUpdateProperties = true;
                            }
                        }

                        if (true == bCanUpdateProperties)
                        {
                            // Properties are written before the location, from the same list that
                            // supplies the latitude and longitude values.
                            PWWrapper.SetRichProjectProperties(lProjectId, slPropertyValuesByName);

                            // The location is set only when both property names are given, both
                            // keys are in the list, both values are non-empty and both parse as
                            // doubles in the current culture; otherwise it is skipped without a
                            // log entry.
                            if (false == String.IsNullOrEmpty(sLatitudeProperty) && false == String.IsNullOrEmpty(sLongigudeProperty))
                            {
                                if(true == slPropertyValuesByName.ContainsKey(sLongigudeProperty) && 
                                    true == slPropertyValuesByName.ContainsKey(sLatitudeProperty))
                                {
                                    string sLat =  slPropertyValuesByName[sLatitudeProperty];//Latitude
                                    string sLong = slPropertyValuesByName[sLongigudeProperty];//Longitude
                                    if (false == String.IsNullOrEmpty(sLat) && false == String.IsNullOrEmpty(sLong))
                                    {
                                        double dLat = 0.0;
                                        double dLong = 0.0;
                                        if (true == double.TryParse(sLat, out dLat) && true == double.TryParse(sLong, out dLong))
                                        {
                                            // The result of AddLocation is ignored, so a false
                                            // return leaves this method's true result unchanged.
                                            AddGeoSpatialLocation.AddLocation(lProjectId, dLat, dLong,dBoxSizeInSeconds);
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
            return bProjectCreated;
        }
    }
}
