/*
 * Checks what the model-extension classes do with no UI, using the shared connection from
 * Explorer: the folder rows WebService and WebMethod enumerate, that column classes validate, and
 * which features SignUpFeatureList records. The last test walks the extension assembly by
 * reflection and runs SignUpFeatureList for each concrete extension class through
 * DbExplorer.Program.Run, so a new class is covered without being listed here.
 */
using System.Collections.Generic;
using System.Data;
using IBM.Data.Tools.Extension.Common;
using IBM.Data.Tools.ModelExtension.Common;
using IBM.Data.Tools.ModelExtension.DbExtension;
using IBM.Data.Tools.Provider.Common;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace DbExtension.Tests
{
    public class ExtensionBaseTests
    {
        [Fact]
        public void WebServiceEnumerateListsTheServices()
        {
            // The empty restriction array asks for every service; the three names must already
            // exist in the database the connection string names, and are expected in this order.
            DataReader reader = new WebService().Enumerate("WebService", Explorer.Connect(), "WebService", new object[0], null);
            Assert.Equal(new[] { "DepartmentTableService", "GetEmployees", "UpdateEmployeeService" }, Explorer.Rows(reader));
        }

        [Fact]
        public void WebMethodEnumerateListsTheMethodsOfEachService()
        {
            VSConnection vsConn = Explorer.Connect();
            // Each row is the method name and its service joined by a blank; the first restriction
            // picks the service, e.g. DepartmentTableService gives four rows and GetEmployees one.
            Assert.Equal(new[] { "Select DepartmentTableService", "Insert DepartmentTableService",
                "Update DepartmentTableService", "Delete DepartmentTableService" },
                Explorer.Rows(new WebMethod().Enumerate("WebMethod", vsConn, "WebMethod", new object[] { "DepartmentTableService" }, null)));
            Assert.Equal(new[] { "Select GetEmployees" }, Explorer.Rows(new WebMethod().Enumerate("WebMethod", vsConn, "WebMethod", new object[] { "GetEmployees" }, null)));
            Assert.Equal(new[] { "Update UpdateEmployeeService" }, Explorer.Rows(new WebMethod().Enumerate("WebMethod", vsConn, "WebMethod", new object[] { "UpdateEmployeeService" }, null)));
        }

        [Fact]
        public void WebMethodEnumerateWithoutAServiceNameFails()
        {
            // An empty restriction array leaves no service name, which must surface as a
            // VSConnectionException.
            Assert.Throws<VSConnectionException>(() => new WebMethod().Enumerate("WebMethod", Explorer.Connect(), "WebMethod", new object[0], null));
        }

        [Fact]
        public void ColumnsAlwaysValidate()
        {
            // Validate is called on fresh instances with no node or connection given, so it must
            // pass with nothing set up.
            foreach (MExtensionBase column in new MExtensionBase[] { new TableColumn(), new ViewColumn(), new ProcedureColumn(), new FunctionColumn(), new FunctionRSet() })
                Assert.True(column.Validate());
        }

        [Fact]
        public void SignUpFeatureListStartsFromTheCommonFeaturesAndAppliesTheClassesOwn()
        {
            Functions functions = new Functions();
            // Each instance's lists are read only after its own SignUpFeatureList call.
            functions.SignUpFeatureList();
            Assert.Equal(SupportEnum.NotSupported, functions.ListOfFeatures[ModelFeature.Delete]);
            Assert.Equal(SupportEnum.Supported, functions.ListOfFeatures[ModelFeature.Refresh]);

            WebService webService = new WebService();
            webService.SignUpFeatureList();
            Assert.Equal(SupportEnum.NotSupported, webService.ListOfFeatures[ModelFeature.RunWebService]);
            Assert.Equal(SupportEnum.Supported, webService.ListOfFeatures[ModelFeature.Delete]);

            Procedures procedures = new Procedures();
            procedures.SignUpFeatureList();
            Assert.Equal(SupportEnum.Supported, procedures.ListOfFeatures[ModelFeature.NewProc]);

            Tables tables = new Tables();
            tables.SignUpFeatureList();
            // Tables also records provider features, in the separate ListOfProviderFeatures keyed
            // by ProviderFeature.
            Assert.Equal(SupportEnum.NotSupported, tables.ListOfProviderFeatures[ProviderFeature.TABLEDESIGNER]);

            ProcedureRSet resultSet = new ProcedureRSet();
            resultSet.SignUpFeatureList();
            // Signing up a second time must not throw, e.g. on a duplicate key, and Refresh must
            // still be NotSupported afterwards.
            resultSet.SignUpFeatureList();
            Assert.Equal(SupportEnum.NotSupported, resultSet.ListOfFeatures[ModelFeature.Refresh]);
        }

        [Fact]
        public void EveryExtensionClassSignsUpFromTheStart()
        {
            foreach (System.Type type in typeof(Table).Assembly.GetTypes())
            {
                // Skips abstract types and any type that derives from neither MExtension nor
                // MExtensionBase.
                if (type.IsAbstract || !(typeof(MExtension).IsAssignableFrom(type) || typeof(MExtensionBase).IsAssignableFrom(type)))
                    continue;
                // Program.Run gets the type's bare Name and an empty property dictionary; its
                // result is the feature dictionary, which must hold Help for every class.
                IDictionary<ModelFeature, SupportEnum> features = (IDictionary<ModelFeature, SupportEnum>)DbExplorer.Program.Run(
                    Explorer.ConnectionString, type.Name, "SignUpFeatureList", new Dictionary<string, string>());
                Assert.Contains(ModelFeature.Help, features.Keys);
            }
        }
    }
}
