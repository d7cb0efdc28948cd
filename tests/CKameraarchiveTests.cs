/*
 * Each test loads XML into a fresh CKameraarchive through Load, which calls Init and then
 * LoadFromArray, and then drives it only through IPlugin, the way the host does. Results are
 * compared as text: Listed renders the child list as "id:caption " entries and Links renders the
 * linked message-archive IDs. Grid edits go through Bound, which finds the bound property by
 * reflection as the host grid does. Stored holds two archives, 1003 "Hof" with archive 4 and 1000
 * "Tor" with archive 5, in that order.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using de.oblavio_ha.config_framework;
using kameraarchive_config;
using Xunit;

public class CKameraarchiveTests
{
    /// <summary>
    /// The IDs are stored out of numeric order, so the tests can tell stored order apart from
    /// sorting by ID.
    /// </summary>
    private const string Stored = "<project><archive><camarchiv id=\"1003\" title=\"Hof\" archid=\"4\"/>"
        + "<camarchiv id=\"1000\" title=\"Tor\" archid=\"5\"/></archive></project>";
    /// <summary>
    /// A server message with ID 12, used as the drop source; its ID becomes the link of the archive
    /// the drop creates.
    /// </summary>
    private static CHsBase message = new CHsBase(12, (int)HsItemTypes.itMsgServerMessage);

    private static IPlugin Load(string _xml)
    {
        IPlugin plugin = new CKameraarchive();
        plugin.Init("de", null, new CPluginImageManager());
        plugin.LoadFromArray(Encoding.UTF8.GetBytes(_xml));
        return plugin;
    }

    // The list as the host shows it: id and caption of each archive.
    private static string Listed(IPlugin _plugin)
    {
        string listed = "";
        foreach (CPluginListItem child in _plugin.GetChilds().Items)
        {
            // Every entry ends with a space, giving "1003:Hof 1000:Tor " for Stored and "" for an
            // empty list.
            listed += child.ID + ":" + child.Tag + " ";
        }
        return listed;
    }

    private static string Links(IPlugin _plugin)
    {
        List<CPluginLink> links = new List<CPluginLink>();
        _plugin.GetLinks(ref links);
        string ids = "";
        foreach (CPluginLink link in links)
        {
            ids += link.ID + " ";
        }
        return ids;
    }

    private static CPluginListItem Child(IPlugin _plugin, int _index)
    {
        // _index counts from 0, unlike the 1-based positions the example program takes.
        return _plugin.GetChilds().Items[_index];
    }

    private static CGridFields Select(IPlugin _plugin, CPluginListItem _child)
    {
        CGridFields fields = new CGridFields();
        _plugin.OnSelectChild(_child, fields);
        return fields;
    }

    // The property that a grid field names, as the host's grid finds it.
    private static PropertyInfo Bound(CGridFieldStandard _field)
    {
        return _field.Item.GetType().GetProperty(_field.Property);
    }

    [Fact]
    public void LoadListsArchivesInStoredOrderAndNewOneTakesNextId()
    {
        IPlugin plugin = Load(Stored);
        Assert.Equal("1003:Hof 1000:Tor ", Listed(plugin));
        // 1004 is one above 1003, the highest stored ID, although 1000 is listed last.
        Assert.Equal(1004, plugin.CreateChild().ID);
    }

    [Fact]
    public void SavedArchivesLoadBackIntoFreshPlugin()
    {
        IPlugin plugin = Load("<project/>");
        CPluginListItem created = plugin.CreateChild();
        // The created archive is titled through its first grid field; the dropped one that follows
        // keeps an empty title.
        Bound(Select(plugin, created).Fields[0]).SetValue(created.Tag, "Garage", null);
        plugin.DropOverList(message);
        byte[] data;
        plugin.SaveToArray(out data);

        // The fresh plug-in gets no Init, so this round trip rests on LoadFromArray alone.
        IPlugin loaded = new CKameraarchive();
        loaded.LoadFromArray(data);
        // The dropped archive's caption is empty, hence nothing after its colon.
        Assert.Equal(created.ID + ":Garage " + Child(plugin, 1).ID + ": ", Listed(loaded));
        // The created archive's link was never set and reads 0; the dropped one links to 12.
        Assert.Equal("0 12 ", Links(loaded));
    }

    [Fact]
    public void AddAndDelete()
    {
        IPlugin plugin = Load("<project/>");
        Assert.False(plugin.CanDeleteChilds());
        Assert.True(plugin.CanAddChilds());
        CPluginListItem created = plugin.CreateChild();
        // Same checks that the list holds the very object returned, not a copy.
        Assert.Same(created.Tag, Child(plugin, 0).Tag);
        Assert.True(plugin.CanDeleteChilds());
        Assert.True(plugin.DeleteChild(created));
        Assert.Equal("", Listed(plugin));
        // Deleting an item already removed, or null, returns false instead of throwing.
        Assert.False(plugin.DeleteChild(created));
        Assert.False(plugin.DeleteChild(null));
    }

    [Fact]
    public void MoveUpAndDownStopAtTheEnds()
    {
        IPlugin plugin = Load(Stored);
        Assert.True(plugin.CanMoveChilds());
        // Moving the first item up and the last one down leaves the order unchanged.
        plugin.MoveChildUp(Child(plugin, 0));
        plugin.MoveChildDown(Child(plugin, 1));
        Assert.Equal("1003:Hof 1000:Tor ", Listed(plugin));
        plugin.MoveChildUp(Child(plugin, 1));
        Assert.Equal("1000:Tor 1003:Hof ", Listed(plugin));
        plugin.MoveChildDown(Child(plugin, 0));
        Assert.Equal("1003:Hof 1000:Tor ", Listed(plugin));
    }

    [Fact]
    public void SelectedArchiveShowsCaptionAndMessageArchive()
    {
        IPlugin plugin = Load(Stored);
        CGridFields fields = Select(plugin, Child(plugin, 0));
        Assert.Equal("/html/lines.html", fields.HelpTopic);
        Assert.Equal(2, fields.Fields.Count);
        Assert.IsType<CGridFieldStandard>(fields.Fields[0]);
        Assert.Equal("Hof", Bound(fields.Fields[0]).GetValue(fields.Fields[0].Item, null));
        Assert.IsType<CGridFieldMsgArchive>(fields.Fields[1]);
        Assert.Equal(4, ((CPluginLink)Bound(fields.Fields[1]).GetValue(fields.Fields[1].Item, null)).ID);
    }

    [Fact]
    public void DroppedMessageMakesLinkedArchiveAndOtherItemsAreRefused()
    {
        IPlugin plugin = Load("<project/>");
        // One past the message type, so a drop of any type other than a server message is refused.
        CHsBase other = new CHsBase(13, (int)HsItemTypes.itMsgServerMessage + 1);
        Assert.True(plugin.CanDrop(DragDropDestination.dddList, message, 0));
        // Even a server message is refused over the grid; only the list accepts it.
        Assert.False(plugin.CanDrop(DragDropDestination.dddGrid, message, 0));
        Assert.False(plugin.CanDrop(DragDropDestination.dddList, other, 0));
        // A refused drop returns null and adds no archive, so only link 12 is listed afterwards.
        Assert.Null(plugin.DropOverList(other));
        Assert.NotNull(plugin.DropOverList(message));
        Assert.Equal("12 ", Links(plugin));
    }

    [Fact]
    public void LinksNameEachMessageArchive()
    {
        Assert.Equal("4 5 ", Links(Load(Stored)));
    }

    [Fact]
    public void BrokenDataDoesNotThrowAndKeepsWhatWasRead()
    {
        // The input is cut off inside the second element: the complete first archive is kept and
        // no exception reaches the caller.
        Assert.Equal("7:A ", Listed(Load("<project><archive><camarchiv id=\"7\" title=\"A\" archid=\"1\"/><camarchiv")));
    }
}
