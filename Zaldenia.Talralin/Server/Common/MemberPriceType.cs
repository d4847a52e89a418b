/*
 * Member price kind stored as a short, numbered None 0 to Free 2.
 */
namespace Zaldenia.Talralin.Server.Common
{
    public enum MemberPriceType : short
    {
        None = 0,
        Price = 1,
        Free = 2
    }
}
