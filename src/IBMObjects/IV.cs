namespace IBM.Data.Tools.IBMObjects
{
    /// <summary>
    /// A view, as the view designer creates, opens or clones it.
    /// </summary>
    public class IV : Core
    {
        public IV()
        {
        }

        public IV(string xml)
        {
            SetXML(xml);
        }

        public IV(string xml, DesignerOpenMode mode)
        {
            SetXML(xml, mode);
        }

        /// <summary>The view's SELECT as the designer shows it.</summary>
        public string ViewShowSQL { get; set; }
    }
}
