/*
 * Builds a sample XML instance from an XSD file. GenerateSampleXml compiles the schema, picks a
 * global element and builds it through Element. Element recurses through complex content by way of
 * Particle, while Value supplies text for simple-typed elements and attributes. Recursion stops at
 * ten element levels, and the document is saved beside the schema.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace IBMVSDesgnr.XML
{
    /// <summary>Works on the XML schemas of the repository.</summary>
    public static class DB2XSRControl
    {
        /// <summary>
        /// Writes a sample instance of the schema's first global element to a file beside the
        /// schema: every element of its content once (a choice by its first branch), every
        /// attribute, and a value of each simple type.
        /// </summary>
        /// <returns>The sample's file.</returns>
        public static string GenerateSampleXml(string xsdPath)
        {
            string path = xsdPath.Replace('\\', Path.DirectorySeparatorChar);
            XmlSchemaSet schemas = new XmlSchemaSet { XmlResolver = new XmlUrlResolver() };
            // The reader is disposed once its schema is added, and Compile is needed so
            // ElementSchemaType, AttributeUses and ContentTypeParticle are filled in.
            using (XmlReader reader = XmlReader.Create(path))
                schemas.Add(null, reader);
            schemas.Compile();
            XmlSchemaElement root = null;
            // The global elements table has no defined order, so the root is whichever element it
            // yields first.
            foreach (XmlSchemaElement element in schemas.GlobalElements.Values)
                if (root == null)
                    root = element;
            if (root == null)
                throw new XmlSchemaException("The schema has no global element.");
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
            doc.AppendChild(Element(doc, root, 0));
            // "orders.xsd" becomes "orders.sample.xml" in the same folder, and Save overwrites any
            // earlier sample.
            string sample = Path.ChangeExtension(path, ".sample.xml");
            doc.Save(sample);
            return sample;
        }

        private static XmlElement Element(XmlDocument doc, XmlSchemaElement element, int depth)
        {
            XmlQualifiedName name = element.QualifiedName;
            XmlElement node = doc.CreateElement(name.Name, name.Namespace);
            XmlSchemaComplexType complex = element.ElementSchemaType as XmlSchemaComplexType;
            // An element of simple type gets only text, with no attributes or children.
            if (complex == null)
            {
                node.InnerText = Value(element.ElementSchemaType);
                return node;
            }
            foreach (XmlSchemaAttribute attribute in complex.AttributeUses.Values)
                node.SetAttribute(attribute.QualifiedName.Name, attribute.QualifiedName.Namespace, Value(attribute.AttributeSchemaType));
            // Simple content is a complex type over a simple base, so the text comes from that
            // base, for example "1" for an int extended with attributes.
            if (complex.ContentType == XmlSchemaContentType.TextOnly)
                node.InnerText = Value(complex.BaseXmlSchemaType);
            else if (depth < 10)
                Particle(doc, node, complex.ContentTypeParticle, depth);
            return node;
        }

        private static void Particle(XmlDocument doc, XmlElement parent, XmlSchemaParticle particle, int depth)
        {
            // MinOccurs and maxOccurs are ignored, so each element appears once, and wildcards
            // produce nothing.
            XmlSchemaElement element = particle as XmlSchemaElement;
            if (element != null)
                parent.AppendChild(Element(doc, element, depth + 1));
            else if (particle is XmlSchemaChoice)
            {
                if (((XmlSchemaChoice)particle).Items.Count > 0)
                    Particle(doc, parent, (XmlSchemaParticle)((XmlSchemaChoice)particle).Items[0], depth);
            }
            else if (particle is XmlSchemaGroupBase)
                foreach (XmlSchemaObject item in ((XmlSchemaGroupBase)particle).Items)
                    if (item is XmlSchemaParticle)
                        Particle(doc, parent, (XmlSchemaParticle)item, depth);
        }

        /// <summary>A value of the simple type: its first enumeration value, else one of its built-in type.</summary>
        private static string Value(XmlSchemaType type)
        {
            XmlSchemaSimpleType simple = type as XmlSchemaSimpleType;
            XmlSchemaSimpleTypeRestriction restriction = simple == null ? null : simple.Content as XmlSchemaSimpleTypeRestriction;
            // An enumeration's first value is always valid, so it wins over the generic value for
            // the built-in type.
            if (restriction != null)
                foreach (XmlSchemaObject facet in restriction.Facets)
                    if (facet is XmlSchemaEnumerationFacet)
                        return ((XmlSchemaEnumerationFacet)facet).Value;
            switch (type == null || type.Datatype == null ? XmlTypeCode.String : type.Datatype.TypeCode)
            {
                case XmlTypeCode.Boolean: return "true";
                case XmlTypeCode.Date: return "2000-01-01";
                case XmlTypeCode.DateTime: return "2000-01-01T00:00:00";
                case XmlTypeCode.Time: return "00:00:00";
                case XmlTypeCode.Decimal: case XmlTypeCode.Float: case XmlTypeCode.Double: return "0.0";
                // "1" satisfies every listed integer type, positiveInteger included, while
                // unlisted types fall to "string".
                case XmlTypeCode.Integer: case XmlTypeCode.Int: case XmlTypeCode.Long: case XmlTypeCode.Short: case XmlTypeCode.Byte:
                case XmlTypeCode.NonNegativeInteger: case XmlTypeCode.PositiveInteger: case XmlTypeCode.UnsignedInt: case XmlTypeCode.UnsignedShort:
                    return "1";
                default: return "string";
            }
        }
    }
}
