namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>
    /// Code generation settings shared by the designers.
    /// </summary>
    public static class IBMVSCodeGenerator
    {
        /// <summary>
        /// What a designer is opened for. Spellings that mean the same are aliases.
        /// </summary>
        public enum CodeGeneratorMode
        {
            NEW,
            Create = NEW,
            Design = NEW,
            MODE_VS_NEWDBOBJECT = NEW,
            OPEN,
            ReadOnly,
            CLONE,
            Clone = CLONE,
            ClonePackage,
            CreateVersion,
            WritePrivate,
            CODEGENMODE_EXEC,
            CODEGENMODE_INSERT,
            ClassicFramework,
            GenerateCode,
            CODE_GENERATION = GenerateCode
        }
    }
}
