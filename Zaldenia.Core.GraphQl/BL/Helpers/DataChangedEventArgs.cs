/*
 * Event data for a data-changed notification: a type name, the input that was sent and the result
 * object.
 */
namespace Zaldenia.Core.GraphQl.BL.Helpers;

public class DataChangedEventArgs : EventArgs
{
    public string TypeName { get; }
    public IGraphQLInput Input { get; }
    public object Result { get; }

    public DataChangedEventArgs(
        string typeName,
        IGraphQLInput input,
        object result)
    {
        TypeName = typeName;
        Input = input;
        Result = result;
    }
}
