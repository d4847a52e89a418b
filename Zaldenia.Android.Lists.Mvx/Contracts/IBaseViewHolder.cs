/*
 * Lets the adapter pass each bound item, with its position and the total count, to a holder.
 */
namespace Zaldenia.Android.Lists.Mvx.Contracts;

    public interface IBaseViewHolder
    {
        BaseRecyclerView ParentRecyclerView { get; set; }

        void Update(object data, int position, int total);
    }
