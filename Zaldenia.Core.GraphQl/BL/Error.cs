/*
 * Models the errors list of a GraphQL error response and builds it from raw response text.
 * GetErrorResponse picks the configured error type, falling back to DefaultError when none is set
 * or when that type does not derive from Error. It then builds ErrorResponse<thatType> by
 * reflection and deserializes the content into it. If deserialization throws, it returns a
 * response holding one error with the message "Service down or unavailable" instead of passing the
 * exception on.
 */
using Newtonsoft.Json;

namespace Zaldenia.Core.GraphQl.BL
{
    public abstract class ErrorResponse
    {
        public abstract Error[] GetErrors();

        protected internal abstract void AddError(Error error);

        public static ErrorResponse? GetErrorResponse(string content)
        {
            var configErrorType = GraphQl.Configuration.ErrorType ?? typeof(DefaultError);
            if (!configErrorType.IsSubclassOf(typeof(Error)))
            {
                GraphQl.Log($"warning: {configErrorType.Name} in configuration is not a subclass of {typeof(Error).Name}, using default");
                configErrorType = typeof(DefaultError);
            }
            var type = typeof(ErrorResponse<>).MakeGenericType(configErrorType);
            try
            {
                return JsonConvert.DeserializeObject(content, type) as ErrorResponse;
            }
            catch (Exception e)
            {
                var output = Activator.CreateInstance(type) as ErrorResponse;
                var error = Activator.CreateInstance(configErrorType) as Error;
                error.Message = "Service down or unavailable";
                output.AddError(error);
                return output;
            }
        }
    }

    public class ErrorResponse<TError> : ErrorResponse
        where TError : Error
    {
        public TError[] Errors { get; set; }

        public override Error[] GetErrors() => Errors.Cast<Error>().ToArray();
        protected internal override void AddError(Error error)
        {
            var e = error as TError;
            // Errors of a different type are dropped without notice; each added error produces a
            // new array one element longer, starting from empty when Errors is null.
            if (e != null)
                Errors = (Errors ?? Array.Empty<TError>()).Concat<TError>(new[] { e }).ToArray();
        }
    }

    public abstract class Error
    {
        [JsonProperty("message")]
        public string Message { get; set; }
    }

    public class DefaultError : Error
    {
        public Dictionary<string, object> Extensions { get; set; }
    }
}
