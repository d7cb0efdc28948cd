// A plain stand-in for the host program's framework, de.oblavio_ha.config_framework, which is not
// ours and cannot be had. Written from the plug-in's calls: it holds only what the plug-in uses.
using System.Collections.Generic;
using System.Xml;

namespace de.oblavio_ha.config_framework
{
    public interface IPlugin
    {
        void Init(string _defaultLang, XmlReader _configXml, CPluginImageManager _pim);
        void LoadFromArray(byte[] _data);
        void SaveToArray(out byte[] _data);
        void GetLinks(ref List<CPluginLink> _lst);
        CPluginListItems GetChilds();
        void OnSelectChild(CPluginListItem _child, CGridFields cfg);
        CPluginListItem CreateChild();
        bool DeleteChild(CPluginListItem _child);
        void OnItemChanged(CHsBase _item, ItemChangedTypes _type);
        bool Validate(ref List<CPluginErrorItem> _lst);
        void Free();
        void MoveChildUp(CPluginListItem _child);
        void MoveChildDown(CPluginListItem _child);
        void OnSelectNode(CGridFields _fields);
        void OnGridChanged();
        bool CanAddChilds();
        bool CanDeleteChilds();
        bool CanMoveChilds();
        bool CanDrop(DragDropDestination _destination, CHsBase _item, int _fieldID);
        void DropOverGrid(CHsBase _item, int _fieldID);
        CPluginListItem DropOverList(CHsBase _item);
    }

    public class CPluginImageManager
    {
    }

    public class CPluginErrorItem
    {
    }

    public class CPluginLink
    {
        private int _id;

        public int ID
        {
            get { return _id; }
        }

        public void SetID(int _newID)
        {
            _id = _newID;
        }
    }

    public class CPluginLinkCamArchive : CPluginLink
    {
    }

    public class CPluginListItem
    {
        public int ID;
        public object Tag;

        public CPluginListItem(int _id, object _tag)
        {
            ID = _id;
            Tag = _tag;
        }
    }

    public class CPluginListItems
    {
        public bool Sort;
        public List<CPluginListItem> Items = new List<CPluginListItem>();
    }

    public class CGridFields
    {
        public string HelpTopic = "";
        public List<CGridFieldStandard> Fields = new List<CGridFieldStandard>();
    }

    // One row of the host's grid: it shows and edits the property named Property of the object Item.
    public class CGridFieldStandard
    {
        public int ID;
        public string Caption;
        public string Comment;
        public object Item;
        public string Property;

        public CGridFieldStandard(int _id, string _caption, string _comment, object _item, string _property)
        {
            ID = _id;
            Caption = _caption;
            Comment = _comment;
            Item = _item;
            Property = _property;
        }
    }

    // Its property is a CPluginLink to a message archive.
    public class CGridFieldMsgArchive : CGridFieldStandard
    {
        public CGridFieldMsgArchive(int _id, string _caption, string _comment, object _item, string _property)
            : base(_id, _caption, _comment, _item, _property)
        {
        }
    }

    public class CQConfig
    {
        public static CQConfig FW = new CQConfig();

        // The host's language texts are not ours: the key is given back.
        public string Translate(string _key)
        {
            return _key;
        }
    }

    public class CHsBase
    {
        public int ID;
        public int ItemType;

        public CHsBase(int _id, int _itemType)
        {
            ID = _id;
            ItemType = _itemType;
        }
    }

    public enum HsItemTypes
    {
        itMsgServerMessage
    }

    public enum DragDropDestination
    {
        dddList,
        dddGrid
    }

    public enum ItemChangedTypes
    {
    }
}
