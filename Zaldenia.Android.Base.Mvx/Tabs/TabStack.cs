/*
 * Keeps a history of visited tab ids for back navigation.
 */
namespace Zaldenia.Android.Base.Mvx.Tabs;

public class TabStack
{
    public void Push(int tab)
    {
        // Pushing the tab that is already on top does nothing.
        if (_tabs.Count > 0 && _tabs[^1] == tab)
        {
            return;
        }

        // A repeat is moved to the top. The first entry is excluded from the search, so it stays
        // as the root. For example, pushing 2 onto [1,2,3] gives [1,3,2].
        if (_tabs.Skip(1).Contains(tab))
        {
            int index = _tabs.Skip(1).ToList().IndexOf(tab);
            _tabs.RemoveAt(index + 1);
        }

        _tabs.Add(tab);
    }

    public bool TryBack(out int tab)
    {
        tab = 0;

        // Drops the current tab and returns the one below it. This returns false when fewer than
        // two entries remain.
        return TryPop(out _) && TryPeek(out tab);
    }

    public bool TryPop(out int tab)
    {
        if (_tabs.Count > 0)
        {
            tab = _tabs[^1];
            _tabs.RemoveAt(_tabs.Count - 1);
            return true;
        }

        tab = 0;
        return false;
    }

    public bool TryPeek(out int tab)
    {
        tab = 0;

        if (_tabs.Count == 0)
        {
            return false;
        }

        tab = _tabs[^1];
        return true;
    }

    private readonly List<int> _tabs = [];
}
