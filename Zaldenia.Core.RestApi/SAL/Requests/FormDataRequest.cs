/*
 * Builds HTTP bodies from string form fields. The base request sends FormData URL-encoded. The
 * multipart subclass sends each field as a string part and can add one file part built from a byte
 * array.
 */
using System.Net.Http.Headers;
using Zaldenia.Core.ApiBase.BL;
using Zaldenia.Core.ApiBase.BL.Contracts;

namespace Zaldenia.Core.RestApi.SAL.Requests
{
    public class MultiPartFormRequest : FormDataRequest
    {
        public MultiPartFormRequest(byte[] bytes, string filename)
        {
            Bytes = bytes;
            Filename = filename;
        }

        public byte[] Bytes { get; }
        public string Filename { get; }
        
        /// <summary>
        /// Form field name given to the file part; subclasses may override it.
        /// </summary>
        public virtual string FileFormName { get; set; } = "file";

        public override HttpContent GetContent()
        {
            var multiForm = new MultipartFormDataContent();

            // A null FormData is skipped, so the form can hold only the file; each entry becomes a
            // part named by its key.
            if (FormData is not null)
                foreach (var i in FormData)
                    multiForm.Add(new StringContent(i.Value), i.Key);

            // The file part is added only when Bytes is not null, and its content type is declared
            // as image/jpeg.
            if (Bytes is not null)
            {
                var byteArrayContent = new ByteArrayContent(Bytes);
                byteArrayContent.Headers.ContentType = MediaTypeHeaderValue.Parse("image/jpeg");
                multiForm.Add(byteArrayContent, FileFormName, Filename);
            }

            return multiForm;
        }
    }

    public class FormDataRequest : IRequest
    {
        public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
        public string Parameters { get; set; }
        public string Endpoint { get; set; }
        public bool RaiseDataChangedEvent { get; set; }
        public CacheSettings CacheSettings { get; set; }
        public Dictionary<string, string> FormData { get; set; }


        public virtual HttpContent GetContent()
        {
            // Sends every FormData pair URL-encoded as the whole body, with no file part.
            return new FormUrlEncodedContent(FormData);
        }

        public virtual Dictionary<string, string> GetContentHeaders()
        {
            return new Dictionary<string, string>();
        }

        public virtual Dictionary<string, string> GetHeaders()
        {
            // Returns the settable Headers dictionary itself, so changes made through the result
            // affect the request.
            return Headers;
        }

        /// <summary>
        /// Does nothing, so data-change notifications for form requests reach no callback or
        /// client.
        /// </summary>
        public void OnDataChanged<TResult>(TResult result) where TResult : IResponse, new()
        {
        }
    }
}
