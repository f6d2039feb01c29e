
namespace IBM.Data.Tools.GUI.Designers
{
    public class IBMVSScriptDesigner : IBMVSDesigner
    {

    }
}
