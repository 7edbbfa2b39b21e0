/*
 * Tests ProjectCreator against a fresh datasource. Each test gets Bridge and Road classes and a
 * Templates folder named by setting 144. That folder holds a Bridge template with one document and
 * a Span property. Standard error is redirected so that logged messages can be checked. Create
 * wraps CreateUpdateProject with fixed owner and coordinate values and resolves the returned id to
 * a folder, and AssertBox reads back the location box. The tests cover creation with and without a
 * template, fallback when the template is unfit, updates of existing folders by type, skipped
 * locations, template lookup, AddLocation limits and list-item text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PWApi;
using Xunit;

namespace ECComponentAssembly.Tests
{
    public class ProjectCreatorTests
    {
        readonly int m_iBridgeId;
        readonly int m_iRoadId;
        readonly Folder m_Template;
        readonly StringWriter m_Log = new StringWriter();

        public ProjectCreatorTests()
        {
            // Clear does not reset the id counters, so ids keep growing from test to test. The
            // tests compare against stored ids, never fixed numbers.
            Datasource.Clear();
            m_iBridgeId = Datasource.AddClass("Bridge");
            m_iRoadId = Datasource.AddClass("Road");
            Folder templates = Datasource.AddFolder(0, "Templates");
            Datasource.SetNumericSetting(144, templates.Id);
            m_Template = Datasource.AddFolder(templates.Id, "Bridge Template", m_iBridgeId, "plan.dgn");
            m_Template.Properties["Span"] = "40";
            // BPSUtilities.WriteLog writes to Console.Error, so its messages land in m_Log for the
            // Assert.Contains checks.
            Console.SetError(m_Log);
        }

        /// <summary>
        /// Owner and Latitude are always present, even when Latitude is empty. A null longitude
        /// leaves the key out, so a missing property can be tested.
        /// </summary>
        static SortedList<string, string> Values(string sLatitude, string sLongitude)
        {
            SortedList<string, string> slValues = new SortedList<string, string> { { "Owner", "City" }, { "Latitude", sLatitude } };
            if (null != sLongitude)
            {
                slValues["Longitude"] = sLongitude;
            }
            return slValues;
        }

        static bool Create(string sPath, string sType, string sTemplate, out Folder folder, bool bCopyDocuments = true,
                           int iWorkflowId = 0, string sLatitude = "51.5", string sLongitude = "-0.12")
        {
            int iCreatedId = 0;
            // CreatesProjectWithoutTemplate shows that the 1 and the 2 end up as the new folder's
            // StorageId and EnvironmentId.
            bool bCreated = ProjectCreator.CreateUpdateProject(sPath, 1, 2, iWorkflowId, sType, sTemplate, bCopyDocuments,
                                                               Values(sLatitude, sLongitude), "Latitude", "Longitude", 36, ref iCreatedId);
            // A failed call leaves iCreatedId at 0, and since no folder has id 0 the out folder is
            // then null.
            folder = Datasource.GetFolder(iCreatedId);
            return bCreated;
        }

        static void AssertBox(int iFolderId, double dLatitude, double dLongitude)
        {
            double dLat, dLong, dSize;
            Assert.True(Datasource.GetFolderLocation(iFolderId, out dLat, out dLong, out dSize));
            // The size is rounded to ten places so that floating error does not break the exact
            // comparison with 0.01. Comparing as one array shows all three values on a failure.
            Assert.Equal(new[] { dLatitude, dLongitude, 0.01 }, new[] { dLat, dLong, Math.Round(dSize, 10) });
        }

        [Fact]
        public void CreatesProjectFromTemplate()
        {
            Folder folder;
            // The verbatim path holds an empty segment, and the next assertion shows it is
            // dropped. The lower-case template name still finds "Bridge Template".
            Assert.True(Create(@"Projects\\Bridges\B-101", "Bridge", "bridge template", out folder));
            Assert.Equal(@"Projects\Bridges\B-101", PWWrapper.GetProjectNamePath(folder.Id));
            Assert.Equal("Bridge Template", m_Template.Name);
            Assert.Equal(m_iBridgeId, folder.TypeId);
            // The copy gets a new rich id instead of sharing the template's.
            Assert.NotEqual(m_Template.RichId, folder.RichId);
            Assert.Equal(new[] { "plan.dgn" }, folder.Documents);
            // Span comes from the template, and the other three values come from the supplied
            // list.
            Assert.Equal(new[] { "40", "51.5", "-0.12", "City" }, new[] { folder.Properties["Span"], folder.Properties["Latitude"], folder.Properties["Longitude"], folder.Properties["Owner"] });
            AssertBox(folder.Id, 51.5, -0.12);

            // A copy made beside its template leaves the template as it is
            Assert.True(Create(@"Templates\B-102", "Bridge", "Bridge Template", out folder));
            Assert.NotEqual(m_Template.Id, folder.Id);
            Assert.Equal(new[] { "Bridge Template", "B-102" }, new[] { m_Template.Name, folder.Name });
        }

        [Fact]
        public void CopiesTemplateUnderTopWithoutDocuments()
        {
            Folder folder;
            // A path without a backslash lands at the top. With documents not copied, the
            // template's properties still come across.
            Assert.True(Create("B-7", "Bridge", "Bridge Template", out folder, false));
            Assert.Equal(0, folder.ParentId);
            Assert.Equal("B-7", folder.Name);
            Assert.Empty(folder.Documents);
            Assert.Equal("40", folder.Properties["Span"]);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(7)]
        public void CreatesProjectWithoutTemplate(int iWorkflowId)
        {
            Folder folder;
            Assert.True(Create(@"Projects\Roads\R-1", "Road", "", out folder, true, iWorkflowId));
            Assert.Equal(@"Projects\Roads\R-1", PWWrapper.GetProjectNamePath(folder.Id));
            // Workflow ids 0 and 7 both pass through unchanged.
            Assert.Equal(new[] { m_iRoadId, 2, 1, iWorkflowId }, new[] { folder.TypeId, folder.EnvironmentId, folder.StorageId, folder.WorkflowId });
            // A rich id above 0 shows the new folder was upgraded to the Road class.
            Assert.True(folder.RichId > 0);
            Assert.Equal("City", folder.Properties["Owner"]);
            AssertBox(folder.Id, 51.5, -0.12);
        }

        [Theory]
        [InlineData("Culvert Template", "Template project 'Culvert Template' not found")]
        [InlineData("Bridge Template", "Template project 'Bridge Template' is not project of type 'Road'")]
        public void FallsBackToPlainFolderWhenTemplateIsUnfit(string sTemplate, string sLogged)
        {
            Folder folder;
            // Both unfit cases, a missing template and a Bridge template for a Road project, still
            // return true. They give a Road folder without documents and log the reason.
            Assert.True(Create(@"Projects\R-2", "Road", sTemplate, out folder));
            Assert.Equal("R-2", folder.Name);
            Assert.Equal(m_iRoadId, folder.TypeId);
            Assert.Empty(folder.Documents);
            Assert.Contains(sLogged, m_Log.ToString());
        }

        [Fact]
        public void UpdatesExistingFolderByItsType()
        {
            Folder projects = Datasource.AddFolder(0, "Projects");
            Folder plain = Datasource.AddFolder(projects.Id, "Plain");
            Folder road = Datasource.AddFolder(projects.Id, "Road", m_iRoadId);
            int iRoadRichId = road.RichId;
            Folder bridge = Datasource.AddFolder(projects.Id, "Bridge", m_iBridgeId);
            Folder folder;

            // A plain folder is upgraded and gets the properties, never a copy of the template
            Assert.True(Create(@"projects\plain", "Road", "Bridge Template", out folder));
            Assert.Same(plain, folder);
            Assert.Equal(m_iRoadId, plain.TypeId);
            Assert.True(plain.RichId > 0);
            Assert.Equal("City", plain.Properties["Owner"]);
            Assert.Empty(plain.Documents);

            // A folder of the same type keeps its rich id and gets the properties
            Assert.True(Create(@"Projects\Road", "Road", "", out folder));
            Assert.Equal(iRoadRichId, road.RichId);
            Assert.Equal("City", road.Properties["Owner"]);

            // A folder of another type is left alone and logged, though the call returns true
            Assert.True(Create(@"Projects\Bridge", "Road", "", out folder));
            Assert.Equal(m_iBridgeId, bridge.TypeId);
            Assert.Empty(bridge.Properties);
            Assert.False(Datasource.GetFolderLocation(bridge.Id, out _, out _, out _));
            Assert.Contains("Project is not of target type.", m_Log.ToString());

            // An unknown project type returns false and creates nothing
            Assert.False(Create(@"Projects\New", "Tunnel", "Bridge Template", out folder));
            Assert.Null(folder);
            Assert.Equal(0, PWWrapper.GetProjectNoFromPath(@"Projects\New"));
        }

        [Theory]
        [InlineData("51.5", null)]
        [InlineData("", "-0.12")]
        [InlineData("51.5", "west")]
        public void SkipsLocationWithoutTwoNumbers(string sLatitude, string sLongitude)
        {
            Folder folder;
            // In each case the properties are still written, but no location box is added.
            Assert.True(Create("R-3", "Road", "", out folder, true, 0, sLatitude, sLongitude));
            Assert.Equal("City", folder.Properties["Owner"]);
            Assert.False(Datasource.GetFolderLocation(folder.Id, out _, out _, out _));
        }

        [Fact]
        public void FindsTemplateByName()
        {
            // The plain folder beside the template shares its parent. Lookup is by
            // case-insensitive name, yet this plain folder, like a missing name, gives 0.
            Datasource.AddFolder(m_Template.ParentId, "Culvert Template");
            Assert.Equal(m_Template.Id, ProjectCreator.GetTemplateProjectId("BRIDGE template"));
            Assert.Equal(0, ProjectCreator.GetTemplateProjectId("Culvert Template"));
            Assert.Equal(0, ProjectCreator.GetTemplateProjectId("Tunnel Template"));
        }

        [Fact]
        public void AddsLocationInDegrees()
        {
            Assert.True(AddGeoSpatialLocation.AddLocation(m_Template.Id, 10, 20, 36));
            AssertBox(m_Template.Id, 10, 20);
            // A latitude of 100 is refused, and so is folder id 0.
            Assert.False(AddGeoSpatialLocation.AddLocation(m_Template.Id, 100, 20, 36));
            Assert.False(AddGeoSpatialLocation.AddLocation(0, 10, 20, 36));
        }

        [Fact]
        public void ShowsListItems()
        {
            int iValveId = Datasource.AddClass("Valve");
            // The class id changes from run to run, so the expected text is built from iValveId.
            Assert.Equal("Valve - " + iValveId + " - 345", new ClassIdAndInstanceId(iValveId, 345).ToString());
            Assert.Equal("Pipe - Elbow90", new ClassTypeAndCellName("Pipe", "Elbow90").ToString());
            // The document ids do not appear in the text, only the class type.
            Assert.Equal("Pipe", new ClassTypeAndDocIds("Pipe", "12;13").ToString());
        }
    }
}
