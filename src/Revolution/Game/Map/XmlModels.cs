/*
 * Shapes for XmlSerializer to read a tileset document: a root tileset element holds tile elements,
 * each with an id attribute and an objectgroup element. That element's properties list holds
 * property elements with name, type and value attributes.
 */
using System.Xml.Serialization;

namespace Revolution.Game.Map
{
    [XmlRootAttribute("tileset")]
    public class XmlTilesetInfo
    {
        [XmlElement("tile")]
        public TileType[] types { get; set; }
    }

    public class TileType
    {
        [XmlAttribute("id")]
        public int id;

        [XmlElement("objectgroup")]
        public Group group;
    }

    public class Group
    {
        [XmlAttribute("name")]
        public string name;
        [XmlArray("properties")]
        [XmlArrayItem("property")]
        public Property[] properties;
    }

    public class Property
    {
        [XmlAttribute("name")]
        public string name;
        [XmlAttribute("type")]
        public string type;
        /// <summary>
        /// Value is read as an int, so a non-integer value attribute makes deserialization throw.
        /// </summary>
        [XmlAttribute("value")]
        public int value;
    }
}
