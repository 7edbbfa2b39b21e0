/*
 * Builds a small in-memory datasource, creates or updates one project folder through
 * ProjectCreator.CreateUpdateProject from the command line, and prints what it produced. The setup
 * has to run before the call, because the template and class lookups read the datasource's
 * settings, classes and folders. The remaining arguments become the property list, and the id
 * passed by ref names the resulting folder. That folder's path, type, list item, properties,
 * documents and location box are then read back and printed.
 */
using System;
using System.Collections.Generic;
using ECComponentAssembly;
using PWApi;

namespace Example
{
    /// <summary>
    /// Creates or updates one project folder on the stand-in datasource, as a caller of the library does.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            // With fewer than three arguments the usage line is printed and nothing is set up or
            // created.
            if (args.Length < 3)
            {
                Console.WriteLine("usage: Example.exe <folder path> <project type> <template name, \"\" for none> [Name=Value ...]");
                return;
            }
            // Two classes, setting 144 naming the Templates folder with its Bridge template, an
            // existing plain folder and an existing folder of type Road
            int iBridgeId = Datasource.AddClass("Bridge");
            int iRoadId = Datasource.AddClass("Road");
            Folder templates = Datasource.AddFolder(0, "Templates");
            Datasource.SetNumericSetting(144, templates.Id);
            Datasource.AddFolder(templates.Id, "Bridge Template", iBridgeId, "General Arrangement.dgn");
            Folder projects = Datasource.AddFolder(0, "Projects");
            Datasource.AddFolder(projects.Id, "Depot");
            Datasource.AddFolder(projects.Id, "A1", iRoadId);

            SortedList<string, string> slValues = new SortedList<string, string>();
            for (int iLoop = 3; iLoop < args.Length; iLoop++)
            {
                // A count of 2 keeps any later '=' in the value, so "Note=a=b" gives key "Note"
                // and value "a=b". An argument without '=' becomes a key with an empty value, and
                // a repeated key keeps its last value.
                string[] asPair = args[iLoop].Split(new[] { '=' }, 2);
                slValues[asPair[0]] = (asPair.Length > 1) ? asPair[1] : "";
            }
            // Folder ids start at 1, so if the call leaves this at 0, GetFolder returns null and
            // Main stops after printing the result.
            int iCreatedId = 0;
            bool bDone = ProjectCreator.CreateUpdateProject(args[0], 1, 1, 0, args[1], args[2], true, slValues,
                                                            "Latitude", "Longitude", 36, ref iCreatedId);
            Console.WriteLine("Returned {0}, created id {1}", bDone, iCreatedId);
            Folder folder = Datasource.GetFolder(iCreatedId);
            if (null == folder)
            {
                return;
            }
            Console.WriteLine("Path: " + PWWrapper.GetProjectNamePath(folder.Id));
            Console.WriteLine("Type: " + ODSDataWrapper.GetClassNameFromClassId(folder.TypeId));
            // The tests show this printing as "class name - class id - instance id".
            Console.WriteLine("List item: " + new ClassIdAndInstanceId(folder.TypeId, folder.RichId));
            foreach (KeyValuePair<string, string> entry in folder.Properties)
            {
                Console.WriteLine("Property {0} = {1}", entry.Key, entry.Value);
            }
            foreach (string sDocument in folder.Documents)
            {
                Console.WriteLine("Document: " + sDocument);
            }
            double dLatitude, dLongitude, dSize;
            // The tests show no box when a coordinate is missing or not a number, or when the
            // folder has another type.
            if (Datasource.GetFolderLocation(folder.Id, out dLatitude, out dLongitude, out dSize))
            {
                Console.WriteLine("Location box: latitude {0}, longitude {1}, size {2} degrees", dLatitude, dLongitude, dSize);
            }
            else
            {
                Console.WriteLine("Location box: none");
            }
        }
    }
}
