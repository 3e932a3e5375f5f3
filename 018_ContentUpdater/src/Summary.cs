/*
 * XML-serializable type for a root element in the data services namespace. Its only member is a
 * boolean null attribute, qualified with the metadata namespace. XmlSerializer reads and writes
 * that attribute through the @null property and its backing field.
 */
namespace ContentUpdater
{
    [global::System.SerializableAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/ado/2007/08/dataservices")]
    [global::System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/ado/2007/08/dataservices", IsNullable=false)]
    public class Summary
    {
        private bool nullField;

        /// <summary>
        /// The @ prefix lets the C# keyword null serve as the property name, so the attribute keeps
        /// that name in XML.
        /// </summary>
        [global::System.Xml.Serialization.XmlAttributeAttribute(Form=global::System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public bool @null
        {
            get
            {
                return this.nullField;
            }
            set
            {
                this.nullField = value;
            }
        }
    }
}
