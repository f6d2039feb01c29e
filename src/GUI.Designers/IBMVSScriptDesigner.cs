namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>A designer whose object is a script that is deployed to the server.</summary>
    public class IBMVSScriptDesigner : IBMVSDesigner
    {
    }
}
