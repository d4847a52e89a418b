/*
 * Checks ToSection, which turns an object into a Section with one item per SectionItem-marked
 * property, in declaration order. The attribute's SectionItemType picks the item class, and the
 * class-level attribute supplies the section title and settings such as the radio group name.
 * Validate runs per item and over the whole section, and Save writes item values back to the
 * properties. The private methods on the forms are never called from the tests. Yet the assertions
 * show FetchClubs filling a dropdown, the Validation methods adding rules and JoinsTapped
 * receiving the button's parameter.
 */
using Zaldenia.Core;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL.List;
using Zaldenia.Core.BL.Sections;
using Zaldenia.Core.BL.Sections.Contracts;
using Zaldenia.Core.BL.Sections.Extensions;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Interactions;
using Zaldenia.Core.ViewModels;
using Xunit;

namespace Zaldenia.Tests.CoreServices;

/// <summary>
/// Backs an enum dropdown whose entries follow this order: the last entry saves back as Mountain,
/// and the default shows as the member name "Gravel".
/// </summary>
public enum RideKind { Road, Gravel, Mountain }

/// <summary>
/// The title key comes back translated as "Hallo", and the "GroupName:Ride" setting reaches the
/// radio item as its GroupName.
/// </summary>
[SectionItem(SectionItemType.Input, "GroupName:Ride", Title = "Common_Hello")]
public class RideFormViewModel : ViewModel
{
    /// <summary>
    /// The item's own Title wins over the class Title and is shown translated as "Sluiten"; only
    /// this property is required among the strings.
    /// </summary>
    [SectionItem(SectionItemType.Input, IsRequired = true, IsEnabled = true, Title = "Common_Close")]
    public string Name { get; set; }

    [SectionItem(SectionItemType.EmailInput, InputSectionItem.EmailKeyboardType)]
    public string Email { get; set; }

    /// <summary>
    /// The section still builds with the "Unknown:1" setting present, while NumberOfLines reads 4.
    /// </summary>
    [SectionItem(SectionItemType.MultilineInput, "Unknown:1", "NumberOfLines:4")]
    public string Notes { get; set; }

    [SectionItem(SectionItemType.DateTime, IsRequired = true)]
    public DateTime? Start { get; set; }

    [SectionItem(SectionItemType.DateTime)]
    public DateTime? End { get; set; }

    [SectionItem(SectionItemType.Switch)]
    public bool Public { get; set; } = true;

    [SectionItem(SectionItemType.Checkbox)]
    public bool Lights { get; set; }

    [SectionItem(SectionItemType.Radio)]
    public bool Fast { get; set; }

    [SectionItem(SectionItemType.Dropdown)]
    public RideKind Kind { get; set; } = RideKind.Gravel;

    [SectionItem(SectionItemType.Dropdown)]
    public string Club { get; set; }

    /// <summary>
    /// The button item's Value is this same command object, but executing the item's Command passes
    /// its parameter on to JoinsTapped.
    /// </summary>
    [SectionItem(SectionItemType.Button)]
    public ZaldeniaCommand Join { get; set; } = new(p => { });

    /// <summary>
    /// Not marked with SectionItem, so it gets no item; that is why the section has 11 items for 12
    /// properties.
    /// </summary>
    public object Tapped { get; private set; }

    /// <summary>
    /// Returns a completed task, so the club list is already filled when the test takes its first
    /// entry.
    /// </summary>
    private Task<IEnumerable<string>> FetchClubs() => Task.FromResult<IEnumerable<string>>(["Talralin", "Velo"]);
    private void JoinsTapped(object parameter) => Tapped = parameter;
    /// <summary>
    /// The rule sees the item and the new value: with four lines a value of up to 10 characters
    /// passes, and null counts as length 0.
    /// </summary>
    private bool NotesValidation(MultiLineSectionItem item, string value) => item.NumberOfLines == 4 && (value?.Length ?? 0) <= 10;
}

public class RideNoteForm
{
    /// <summary>
    /// An int? behind a text input: the text "80" cannot be stored, so Save throws
    /// ArgumentException and Distance stays null.
    /// </summary>
    [SectionItem(SectionItemType.Input)]
    public int? Distance { get; set; }

    [SectionItem(SectionItemType.Input)]
    public string Note { get; set; }

    [SectionItem(SectionItemType.Dropdown)]
    public string Club { get; set; }

    /// <summary>
    /// Takes the base item type rather than InputSectionItem, and the rule still runs for Note.
    /// </summary>
    private bool NoteValidation(BaseSectionItem item, string value) => value != "rain";

    /// <summary>
    /// Yields and then builds the list through MainThread. The last test builds this form on the
    /// main thread and still gets the list, so the fetch does not block the thread it needs.
    /// </summary>
    private async Task<IEnumerable<string>> FetchClubs()
    {
        await Task.Delay(10);
        return await MainThread.InvokeOnMainThreadAsync(() => new[] { "Talralin" });
    }
}

public class FormTests
{
    /// <summary>
    /// Asserts the item at the index has type T and returns it, so a wrong index or type fails at
    /// the lookup.
    /// </summary>
    private static T Item<T>(Section section, int index) => Assert.IsAssignableFrom<T>(section.ListItems[index]);

    [Fact]
    public async Task A_form_is_built_from_its_view_model_validated_and_saved_back()
    {
        await TestSetup.Start();
        var form = new RideFormViewModel();

        var section = form.ToSection();

        // 11 items, one per marked property; the Join button ends the list at index 10.
        Assert.Equal(("Hallo", 11), (section.Title, section.ListItems.Count));
        Assert.Equal(new[] { typeof(InputSectionItem), typeof(InputSectionItem), typeof(MultiLineSectionItem), typeof(DateTimeSectionItem), typeof(DateTimeSectionItem),
                      typeof(SwitchSectionItem), typeof(CheckboxSectionItem), typeof(RadioSectionItem), typeof(SelectSectionItem<BaseListItem>),
                      typeof(SelectSectionItem<string>), typeof(ButtonSectionItem) }, section.ListItems.Select(i => i.GetType()));
        // Fails before any input because the required Name and Start are empty.
        Assert.False(section.Validate());

        Item<InputSectionItem>(section, 0).Value = "Sunday ride";
        Item<InputSectionItem>(section, 1).Value = "rider@club.example";
        Item<DateTimeSectionItem>(section, 3).Value = new DateTime(2026, 5, 3, 9, 0, 0);
        Item<SwitchSectionItem>(section, 5).Value = false;
        var kind = Item<SelectSectionItem<BaseListItem>>(section, 8);
        kind.Value = kind.ListItems.Last();
        var club = Item<SelectSectionItem<string>>(section, 9);
        club.Value = club.ListItems.First();
        Assert.True(section.Validate());
        // Save writes every item's value back, including the unchanged defaults.
        section.Save();

        Assert.Equal(("Sunday ride", "rider@club.example", new DateTime(2026, 5, 3, 9, 0, 0), false, RideKind.Mountain, "Talralin"),
                     (form.Name, form.Email, form.Start, form.Public, form.Kind, form.Club));
        Item<ButtonSectionItem>(section, 10).Command.Execute("join");
        Assert.Equal("join", form.Tapped);
        Assert.Same(form.Join, Item<ButtonSectionItem>(section, 10).Value);
    }

    [Fact]
    public async Task Item_settings_win_over_the_class_and_each_rule_checks_its_own_value()
    {
        await TestSetup.Start();
        // Name and Start are set before building, so the required items start valid and the
        // section validates.
        var section = new RideFormViewModel { Name = "Ride", Start = DateTime.Today }.ToSection();
        var (name, email, notes, end) = (Item<InputSectionItem>(section, 0), Item<InputSectionItem>(section, 1), Item<MultiLineSectionItem>(section, 2), Item<DateTimeSectionItem>(section, 4));

        Assert.Equal(("Sluiten", true, true, false), (name.Title, name.IsRequired, name.IsEnabled, email.IsRequired));
        Assert.Equal((KeyboardType.Email, 4, "Ride"), (email.KeyboardType, notes.NumberOfLines, Item<RadioSectionItem>(section, 7).GroupName));
        Assert.Equal("Gravel", Item<SelectSectionItem<BaseListItem>>(section, 8).DefaultValue.Title);
        Assert.True(section.Validate());
        // End is optional, so its null value passes.
        Assert.True(end.Validate());

        email.Value = "not an address";
        Assert.False(email.Validate());
        Assert.Equal("Error_InvalidEmail", email.ErrorText);
        // An empty email passes again: the address check does not apply to an empty value.
        email.Value = "";
        Assert.True(email.Validate());

        // This value is 25 characters, over the 10 that NotesValidation allows.
        notes.Value = "far too long for the rule";
        Assert.False(notes.Validate());
        // A whitespace-only value fails the required check.
        name.Value = " ";
        Assert.False(name.Validate());
    }

    [Fact]
    public async Task A_rule_that_takes_the_plain_item_checks_its_value()
    {
        await TestSetup.Start();
        var note = Item<InputSectionItem>(new RideNoteForm().ToSection(), 1);

        note.Value = "rain";
        Assert.False(note.Validate());
    }

    [Fact]
    public async Task A_value_that_does_not_fit_its_property_fails_the_save()
    {
        await TestSetup.Start();
        var form = new RideNoteForm();
        var section = form.ToSection();

        Item<InputSectionItem>(section, 0).Value = "80";
        Assert.Throws<ArgumentException>(() => section.Save());
        // The failed save leaves the property untouched.
        Assert.Null(form.Distance);
    }

    [Fact]
    public async Task A_form_built_on_the_main_thread_gets_the_list_its_fetch_finishes_there()
    {
        await TestSetup.Start();
        // The form is built on the main thread with a five-second cap, so a fetch stuck waiting on
        // that thread fails the test instead of hanging it.
        var section = await MainThread.InvokeOnMainThreadAsync(() => new RideNoteForm().ToSection()).WaitAsync(TimeSpan.FromSeconds(5));

        var club = Item<SelectSectionItem<string>>(section, 2);
        // Wait.For is given a lambda that yields null until the list arrives.
        Assert.Equal(["Talralin"], await Wait.For(() => club.ListItems));
    }
}
