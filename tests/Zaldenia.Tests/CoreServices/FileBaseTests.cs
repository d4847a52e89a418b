/*
 * Checks that the file store works as the app's database. Entities saved with Save() after the
 * test start are read back through a second FileBase, so they must have been written out and not
 * kept in the saving instance. The configuration class below carries the attribute that makes the
 * store the database and sets its encryption key. TryLoad against the test assembly must then pick
 * that up.
 */
using System.Text;
using Zaldenia.Core;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL;
using Zaldenia.Core.Controllers.Contracts;
using Zaldenia.Core.DL;
using Xunit;

namespace Zaldenia.Tests.CoreServices;

/// <summary>The app's file-store configuration: the store is also the database, and its files are encrypted.</summary>
[FileBaseConfiguration(SetAsDatabase = true, EncryptKey = "talralin-test")]
public class FileStoreConfiguration;

public class FileBaseTests
{
    [Fact]
    public async Task Saved_entities_are_read_back_after_a_new_start_of_the_store()
    {
        await TestSetup.Start(typeof(FileBase));
        var update = new Update { Table = "Ride", EditDate = new DateTime(2026, 5, 3) };
        var device = new UpdateDevice { Table = "Device" };
        var response = new AuthenticateResponse { ClientId = Guid.NewGuid(), PublicKey = "public-key" };
        var calendar = new CalendarRequest { Title = "Sunday ride" };
        update.Save();
        device.Save();
        response.Save();
        calendar.Save();

        // Reading through a new instance rather than the one behind the saves shows the data
        // survived a fresh start of the store.
        var store = new FileBase();
        // TryLoad is declared on IModule, hence the cast; it must succeed and leave a
        // FileBaseDatabase as Modules.Database, as SetAsDatabase in the configuration asks.
        Assert.True(await ((IModule)store).TryLoad(typeof(TestApp).Assembly, Modules.DependencyResolver));
        Assert.IsType<FileBaseDatabase>(Modules.Database);
        Assert.Equal(("Ride", update.EditDate), (store.GetItem<Update>(update.Id).Table, store.GetItem<Update>(update.Id).EditDate));
        Assert.Equal("Device", store.GetItem<UpdateDevice>(device.Id).Table);
        Assert.Equal("public-key", store.GetItems<AuthenticateResponse>().Single(r => r.ClientId == response.ClientId).PublicKey);
        Assert.Equal("Sunday ride", store.GetItem<CalendarRequest>(calendar.Id).Title);
        // The calendar request was created without an id, so a non-zero id here means Save
        // assigned one.
        Assert.NotEqual(0, calendar.Id);
    }

    [Fact]
    public async Task New_entities_whose_guid_key_is_blank_each_get_their_own_file()
    {
        await TestSetup.Start(typeof(FileBase));
        var first = new AuthenticateResponse { PublicKey = "first" };
        var second = new AuthenticateResponse { PublicKey = "second" };
        // Both responses leave ClientId at its default when saved.
        first.Save();
        second.Save();

        var store = new FileBase();
        // Each reads back its own key by its own ClientId, so Save gave each a distinct Guid and
        // not one shared file.
        Assert.Equal("first", store.GetItem<AuthenticateResponse>(first.ClientId).PublicKey);
        Assert.Equal("second", store.GetItem<AuthenticateResponse>(second.ClientId).PublicKey);
    }
}
