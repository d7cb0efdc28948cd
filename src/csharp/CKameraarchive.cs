/*
 * Keeps an ordered list of camera-archive entries and lets the host load, save, list, edit,
 * reorder and delete them. Each entry pairs a caption and numeric id with a link to a message
 * archive. LoadFromArray parses XML bytes into the list and SaveToArray writes it back as
 * project/archive/camarchiv elements. GetChilds, CreateChild, DeleteChild, the move methods and
 * DropOverList all work on that same list. New ids come from a static counter shared by every
 * entry, and loading pushes that counter past the largest id it reads.
 */
using System;
using System.IO;
using System.Xml;
using de.oblavio_ha.config_framework;
using System.Collections.Generic;

namespace kameraarchive_config
{
    public class CKameraarchive : IPlugin
    {
        /// <summary>
        /// The single store for all entries; its order is the order saved, listed and moved,
        /// because GetChilds turns sorting off.
        /// </summary>
        private List<CKamArchiv> archList = new List<CKamArchiv>();

        #region IPlugin Members

        public void Init(string _defaultLang, XmlReader _configXml, CPluginImageManager _pim)
        {
            
        }


        public void LoadFromArray(byte[] _data)
        {
            // Loaded entries are appended to whatever the list already holds. Null data does
            // nothing, and any exception is swallowed, leaving entries parsed before the failure
            // in place.
            if (_data != null)
            {
                try
                {
                    XmlReader rdr = XmlReader.Create(new MemoryStream(_data));
                    rdr.MoveToContent();
                    // A self-closing root such as <project/> yields no entries but still closes
                    // the reader.
                    if (!rdr.IsEmptyElement)
                    {

                        // Every element at any depth is visited, so a camarchiv element is picked
                        // up wherever it sits.
                        while (rdr.Read())
                        {
                            if (rdr.NodeType == XmlNodeType.Element)
                            {
                                switch (rdr.Name)
                                {
                                    case "camarchiv":
                                        // The constructor takes the next counter value, but the
                                        // next line overwrites it; a missing or non-numeric id
                                        // attribute makes TryParse store 0.
                                        CKamArchiv item = new CKamArchiv();
                                        item.caption = rdr.GetAttribute("title");
                                        int.TryParse(rdr.GetAttribute("id"), out item.id);
                                        int id = 0;
                                        // A missing or invalid archid links the entry to id 0.
                                        int.TryParse(rdr.GetAttribute("archid"), out id);
                                        item.archiv.SetID(id);
                                        archList.Add(item);
                                        break;
                                }
                            }
                        }
                    }
                    rdr.Close();
                    foreach (CKamArchiv it in archList)
                    {
                        // Example: loaded ids 3 and 7 leave idCount at 8, so the next CreateChild
                        // gets 8.
                        if (CKamArchiv.idCount <= it.id) CKamArchiv.idCount = it.id + 1;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// On any exception the message goes to the console and _data is null.
        /// </summary>
        public void SaveToArray(out byte[] _data)
        {
            MemoryStream ms = new MemoryStream();
            XmlWriter wrt = XmlWriter.Create(ms);
            try
            {
                wrt.WriteStartElement("project");
                wrt.WriteStartElement("archive");
                foreach (CKamArchiv item in archList)
                {
                    wrt.WriteStartElement("camarchiv");
                    wrt.WriteAttributeString("id", item.id.ToString());
                    wrt.WriteAttributeString("title", item.caption);
                    wrt.WriteAttributeString("archid", item.archiv.ID.ToString());
                    wrt.WriteEndElement();
                }
                wrt.WriteEndElement();
                wrt.WriteEndElement();
                // Flush and Close must come before ToArray, or buffered XML could be missing from
                // the bytes.
                wrt.Flush();
                wrt.Close();

                _data = ms.ToArray();
            }
            catch (Exception e)
            {
                Console.WriteLine("SaveToArray() " + e.Message);
                _data = null;
            }
        }

        /// <summary>
        /// Appends each entry's archive link to the caller's list without clearing it first.
        /// </summary>
        public void GetLinks(ref List<CPluginLink> _lst)
        {
            foreach (CKamArchiv item in archList)
            {
                _lst.Add(item.archiv);
            }
        }

        public CPluginListItems GetChilds()
        {
            CPluginListItems childs = new CPluginListItems();
            childs.Sort = false;
            foreach (CKamArchiv item in archList)
            {
                // The key is the entry id and the Tag is the entry itself; DeleteChild and the
                // move methods find entries through that Tag.
                childs.Items.Add(new CPluginListItem(item.id, item));
            }
            return childs;
        }

        public void OnSelectChild(CPluginListItem _child, CGridFields cfg)
        {
            cfg.HelpTopic = "/html/lines.html";
            CKamArchiv ka = _child.Tag as CKamArchiv;
            if (ka != null)
            {
                // The last argument names the bound property as a string, so renaming caption or
                // archiv breaks these grid fields.
                cfg.Fields.Add(new CGridFieldStandard(0, CQConfig.FW.Translate("#0-7_camarch_caption"), CQConfig.FW.Translate("#0-7_camarch_caption_comment"), ka, "caption"));
                cfg.Fields.Add(new CGridFieldMsgArchive(1, CQConfig.FW.Translate("#0-7_camarch_msgarchiv"), CQConfig.FW.Translate("#0-7_camarch_msgarchiv_comment"), ka, "archiv"));
            }
        }

        public CPluginListItem CreateChild()
        {
            // A new entry gets the next counter id and an empty caption, and is added at the end
            // of the list.
            CKamArchiv item = new CKamArchiv();
            archList.Add(item);
            return new CPluginListItem(item.id,item);
        }

        public bool DeleteChild(CPluginListItem _child)
        {
            if (_child != null && _child.Tag != null)
            {
                CKamArchiv item = _child.Tag as CKamArchiv;
                // Returns false if the Tag is not a CKamArchiv or is no longer in the list.
                return archList.Remove(item);
            }
            return false;
        }

        public void OnItemChanged(CHsBase _item, ItemChangedTypes _type)
        {
        }

        public bool Validate(ref List<CPluginErrorItem> _lst)
        {
            return true;
        }

        public void Free()
        {
        }

        public void MoveChildUp(CPluginListItem _child)
        {
            CKamArchiv item = _child.Tag as CKamArchiv;
            if (archList.Contains(item))
            {
                int index = archList.IndexOf(item);
                // The first entry stays put; an entry at index 2 is removed and reinserted at 1.
                if (index > 0)
                {
                    archList.Remove(item);
                    archList.Insert(index - 1, item);
                }
            }            
        }

        public void MoveChildDown(CPluginListItem _child)
        {
            CKamArchiv item = _child.Tag as CKamArchiv;
            if (archList.Contains(item))
            {
                int index = archList.IndexOf(item);
                // The last entry stays put; with three entries, the one at 0 is removed and
                // reinserted at 1, which is its new position.
                if ((index + 1) < archList.Count)
                {
                    archList.Remove(item);
                    archList.Insert(index + 1, item);
                }
            }            
        }

        public void OnSelectNode(CGridFields _fields)
        {
            _fields.HelpTopic = "/html/index.html";
        }

        public void OnGridChanged()
        {
        }

        public bool CanAddChilds()
        {
            return true;
        }

        public bool CanDeleteChilds()
        {
            // Deleting is offered only while at least one entry exists.
            return archList.Count > 0;
        }

        public bool CanMoveChilds()
        {
            return true;
        }

        public bool CanDrop(DragDropDestination _destination, CHsBase _item, int _fieldID)
        {
            // Only message-server items dropped on the list are accepted; drops on the grid are
            // refused.
            if (_destination == DragDropDestination.dddList && _item != null &&
                _item.ItemType == (int)HsItemTypes.itMsgServerMessage)
                return true;
            return false;
        }

        public void DropOverGrid(CHsBase _item, int _fieldID)
        {
        }

        public CPluginListItem DropOverList(CHsBase _item)
        {
            if (_item != null && _item.ItemType == (int)HsItemTypes.itMsgServerMessage)
            {
                // The dropped item's ID becomes the archive link, and the caption is left empty.
                CKamArchiv item = new CKamArchiv();
                item.archiv.SetID(_item.ID);
                archList.Add(item);
                return new CPluginListItem(item.id, item);
            }
            return null;
        }

        #endregion
    }
    internal class CKamArchiv
    {
        /// <summary>
        /// Shared by every instance; each constructor call consumes one value, including entries
        /// that are loaded and then given an id from XML.
        /// </summary>
        public static int idCount = 1;
        public int id = 0;
        private CPluginLinkCamArchive _archiv = new CPluginLinkCamArchive();
        private string _caption = "";
        private string _archid = "";
        private string _path = "";
        private int _span = 0;

        public CKamArchiv()
        {
            id = idCount++;
        }

        public CPluginLinkCamArchive archiv
        {
            get { return _archiv; }
            set { _archiv = value; }
        }

        public string caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        public string archid
        {
            get { return _archid; }
            set { _archid = value; }
        }

        public string path
        {
            get { return _path; }
            set { _path = value; }
        }

        public int span
        {
            get { return _span; }
            set { _span = value; }
        }

        public override string ToString()
        {
            // List views show the caption text, which is empty for entries created by CreateChild
            // or a drop.
            return caption;
        }
    }
}
