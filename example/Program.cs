// Does the host program's part: makes the plug-in, hands it FILE, runs the commands on it, saves FILE.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using de.oblavio_ha.config_framework;
using kameraarchive_config;

class Program
{
    /// <summary>
    /// The one plug-in instance for the whole run; every command works on the state it holds
    /// between loading and saving FILE.
    /// </summary>
    static IPlugin plugin = new CKameraarchive();
    static string[] args;
    /// <summary>
    /// Cursor into args, starting after FILE in args[0]; Run takes the command and Arg or Child
    /// take its operands, each advancing next, so commands and operands are read from one sequence.
    /// </summary>
    static int next = 1;

    static void Main(string[] _args)
    {
        args = _args;
        // Init comes before LoadFromArray; without an existing FILE the plug-in starts empty and
        // FILE is created by the save below.
        plugin.Init("de", null, new CPluginImageManager());
        if (File.Exists(args[0])) plugin.LoadFromArray(File.ReadAllBytes(args[0]));
        // Each Run call advances next past its command and whatever operands it read, so the loop
        // ends once all arguments are used.
        while (next < args.Length)
        {
            Run(args[next++]);
        }
        byte[] data;
        // The save and write happen even when no command ran, so FILE is always rewritten with the
        // plug-in's serialized form.
        plugin.SaveToArray(out data);
        File.WriteAllBytes(args[0], data);
        plugin.Free();
    }

    static void Run(string _command)
    {
        // A fresh, empty field set per command, filled by OnSelectNode or OnSelectChild before it
        // is read.
        CGridFields fields = new CGridFields();
        CPluginListItem child;
        switch (_command)
        {
            case "list":
                plugin.OnSelectNode(fields);
                Console.WriteLine(fields.HelpTopic);
                List<CPluginListItem> items = plugin.GetChilds().Items;
                for (int i = 0; i < items.Count; i++)
                {
                    // Positions are printed from 1, matching what Child expects as an operand.
                    Console.WriteLine((i + 1) + " " + items[i].ID + " " + items[i].Tag);
                }
                break;
            case "add":
                if (Allowed(plugin.CanAddChilds(), _command)) plugin.CreateChild();
                break;
            case "delete":
                // Child has already read its operand when it returns null, so a bad position skips
                // the command without shifting the next one.
                child = Child();
                if (child != null && Allowed(plugin.CanDeleteChilds(), _command)) plugin.DeleteChild(child);
                break;
            case "up":
                child = Child();
                if (child != null && Allowed(plugin.CanMoveChilds(), _command)) plugin.MoveChildUp(child);
                break;
            case "down":
                child = Child();
                if (child != null && Allowed(plugin.CanMoveChilds(), _command)) plugin.MoveChildDown(child);
                break;
            case "drop":
                // The operand is a message ID; a missing or non-numeric one makes int.Parse throw,
                // ending the run before FILE is saved.
                CHsBase message = new CHsBase(int.Parse(Arg()), (int)HsItemTypes.itMsgServerMessage);
                if (Allowed(plugin.CanDrop(DragDropDestination.dddList, message, 0), _command)) plugin.DropOverList(message);
                break;
            case "show":
                child = Child();
                if (child == null) break;
                plugin.OnSelectChild(child, fields);
                Console.WriteLine(fields.HelpTopic);
                foreach (CGridFieldStandard field in fields.Fields)
                {
                    // The value is read by reflection, the way the grid finds it from Item and the
                    // property name.
                    object value = Property(field).GetValue(field.Item, null);
                    // A message-archive field holds a CPluginLink, so its linked ID is printed
                    // instead of the object.
                    if (field is CGridFieldMsgArchive) value = ((CPluginLink)value).ID;
                    Console.WriteLine(field.ID + " " + field.Caption + " (" + field.Comment + "): " + value);
                }
                break;
            case "set":
                // Both Arg calls run before the null check so that, for a bad position, the field
                // ID and text are still consumed and the following command stays aligned.
                child = Child();
                string fieldID = Arg();
                string text = Arg();
                if (child == null) break;
                plugin.OnSelectChild(child, fields);
                foreach (CGridFieldStandard field in fields.Fields)
                {
                    if (field.ID.ToString() != fieldID) continue;
                    PropertyInfo property = Property(field);
                    // A link is changed in place with SetID; other fields get the text converted
                    // to the property's type, e.g. "Garage" for a string property, and text that
                    // cannot convert throws.
                    if (field is CGridFieldMsgArchive)
                        ((CPluginLink)property.GetValue(field.Item, null)).SetID(int.Parse(text));
                    else
                        property.SetValue(field.Item, Convert.ChangeType(text, property.PropertyType), null);
                    // The plug-in is told of the edit, and return skips the "no field" message
                    // printed when no ID matched.
                    plugin.OnGridChanged();
                    return;
                }
                Console.WriteLine("no field " + fieldID);
                break;
            case "links":
                List<CPluginLink> links = new List<CPluginLink>();
                plugin.GetLinks(ref links);
                foreach (CPluginLink link in links)
                {
                    Console.WriteLine(link.ID);
                }
                break;
            default:
                Console.WriteLine("unknown command " + _command);
                break;
        }
    }

    static string Arg()
    {
        // Once arguments run out this gives "" without advancing, so next never passes args.Length
        // and Child reports no archive at position "".
        return next < args.Length ? args[next++] : "";
    }

    // The archive at the position that the next argument gives, from 1; where there is none, it says so.
    static CPluginListItem Child()
    {
        string arg = Arg();
        List<CPluginListItem> items = plugin.GetChilds().Items;
        int position;
        if (int.TryParse(arg, out position) && position >= 1 && position <= items.Count) return items[position - 1];
        Console.WriteLine("no archive at position " + arg);
        return null;
    }

    static bool Allowed(bool _allowed, string _command)
    {
        if (!_allowed) Console.WriteLine(_command + " is not allowed here");
        return _allowed;
    }

    // The property that a grid field shows and edits.
    static PropertyInfo Property(CGridFieldStandard _field)
    {
        return _field.Item.GetType().GetProperty(_field.Property);
    }
}
