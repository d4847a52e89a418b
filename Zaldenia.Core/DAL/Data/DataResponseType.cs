namespace Zaldenia.Core.DAL.Data
{
    // Summary:
    //     Describes if it's success or failure response
    public enum DataResponseType
    {
        //
        // Summary:
        //     Success response
        Succes,
        //
        // Summary:
        //     Error response
        Error,
        //
        // Summary:
        //     Message returned from server
        Message,
    }
}
