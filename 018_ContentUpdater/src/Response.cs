/*
 * Maps the Atom XML returned by the search endpoint onto classes that XmlSerializer fills. The
 * root "feed" in the Atom namespace holds a title, id, update time, a link and a flat run of entry
 * elements. Each entry has an Atom title carrying the package id, a content element with the
 * download address, and an OData properties block. That block lives in the metadata namespace
 * while its children are in the dataservices namespace. Elements with no matching member are
 * skipped during deserialization. ParseResponseMessage turns each entry into a Package, which
 * reads the entry title, properties, the properties' Title and content without null checks, so
 * each must be present in every entry.
 */
namespace ContentUpdater
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.w3.org/2005/Atom")]
    [XmlRootAttribute(Namespace="http://www.w3.org/2005/Atom", IsNullable=false, ElementName="feed")]
    public class Feed {
        
        private feedTitle titleField;
        
        private string idField;
        
        /// <summary>
        /// Read as xsd:dateTime. A malformed value makes Deserialize throw
        /// InvalidOperationException, and a missing one leaves DateTime.MinValue.
        /// </summary>
        private System.DateTime updatedField;
        
        /// <summary>
        /// Binds one link element; the feed data taken from the response does not read it.
        /// </summary>
        private feedLink linkField;
        
        private feedEntry[] entryField;
        
        private string baseField;
        
        public feedTitle title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public System.DateTime updated {
            get {
                return this.updatedField;
            }
            set {
                this.updatedField = value;
            }
        }
        
        public feedLink link {
            get {
                return this.linkField;
            }
            set {
                this.linkField = value;
            }
        }
        
        /// <summary>
        /// Without a wrapper attribute, each entry child of feed becomes one array item.
        /// ParseResponseMessage treats a null array as a feed with no packages.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("entry")]
        public feedEntry[] entry {
            get {
                return this.entryField;
            }
            set {
                this.entryField = value;
            }
        }
        
        /// <summary>
        /// Binds the xml:base attribute. The qualified form and XML namespace are needed to match
        /// the prefixed attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.w3.org/XML/1998/namespace")]
        public string @base {
            get {
                return this.baseField;
            }
            set {
                this.baseField = value;
            }
        }
    }
    
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.w3.org/2005/Atom")]
    public class feedTitle {
        
        private string typeField;
        
        private string valueField;
        
        /// <summary>
        /// The title's type attribute; only Value is read by Package.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.w3.org/2005/Atom")]
    public class feedLink {
        
        private string relField;
        
        private string titleField;
        
        private string hrefField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string rel {
            get {
                return this.relField;
            }
            set {
                this.relField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string href {
            get {
                return this.hrefField;
            }
            set {
                this.hrefField = value;
            }
        }
    }

    /// <summary>
    /// One package version in the feed. The package id is its title; the rest of its data sits in
    /// the OData properties element.
    /// </summary>
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.w3.org/2005/Atom")]
    public class feedEntry {
        
        private feedTitle titleField;
        
        private feedEntryContent contentField;
        
        private properties propertiesField;
        
        public feedTitle title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        public feedEntryContent content {
            get {
                return this.contentField;
            }
            set {
                this.contentField = value;
            }
        }
        
        /// <summary>
        /// This namespace override is needed because the element sits outside the Atom namespace
        /// that the enclosing type uses.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public properties properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }
    }
    
    /// <summary>
    /// Content element of an entry; src is the package download address.
    /// </summary>
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.w3.org/2005/Atom")]
    public class feedEntryContent {
        
        private string typeField;
        
        private string srcField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string src {
            get {
                return this.srcField;
            }
            set {
                this.srcField = value;
            }
        }
    }
    
    /// <summary>
    /// OData properties of an entry. The element is in the metadata namespace, its children in the
    /// dataservices namespace.
    /// </summary>
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
    public class properties {
        
        private Title titleField;
        
        private string normalizedVersionField;
        
        private string descriptionField;
        
        /// <summary>
        /// Typed as a class, not a string, so XmlText can bind the text content.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/ado/2007/08/dataservices")]
        public Title Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        /// <summary>
        /// Kept as text; Package parses it with Version.Parse, so it must hold two to four numeric
        /// parts.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/ado/2007/08/dataservices")]
        public string NormalizedVersion {
            get {
                return this.normalizedVersionField;
            }
            set {
                this.normalizedVersionField = value;
            }
        }
        
        /// <summary>
        /// Stays null when the element is absent; Package(feedEntry) copies it as is.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/ado/2007/08/dataservices")]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
    }
    
    /// <summary>
    /// Title property. XmlText binds its text content.
    /// </summary>
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class Title {
        
        private string valueField;
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
