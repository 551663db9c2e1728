using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ZenriVel.DotNetShared
{
    /// <summary>
    /// Base of the objects that are saved with an id. XmlSerializer writes and reads them through
    /// IXmlSerializable: the id as an attribute, the rest through the two collection hooks.
    /// </summary>
    public abstract class SharedObjectBase : IXmlSerializable
    {
        /// <summary>
        /// Creates the object with the given id, or with a new unique one when it is null.
        /// </summary>
        protected SharedObjectBase(string newid)
        {
            this.Id = newid ?? Guid.NewGuid().ToString();
        }

        public string Id { get; private set; }

        public virtual void WriteXmlCollections(XmlWriter writer)
        {
        }

        public virtual void ReadXmlCollections(XmlReader reader)
        {
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("id", this.Id);
            WriteXmlCollections(writer);
        }

        public void ReadXml(XmlReader reader)
        {
            this.Id = reader.GetAttribute("id") ?? this.Id;
            ReadXmlCollections(reader);
            // Moves past this object's element, as IXmlSerializable requires.
            reader.Skip();
        }
    }
}
