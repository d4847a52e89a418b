namespace Zaldenia.Core.GraphQl.BL.Helpers;

public class DataChangedEventArgs : EventArgs
{
    private string TypeName { get; }
    private IGraphQLInput Input { get; }
    private object Result { get; }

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
