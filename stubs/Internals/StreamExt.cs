// Stand-in for the outside stream helper: downloads a URI's whole body into memory.
namespace Syncfusion.Maui.Core.Internals
{
    /// <summary>
    /// Stream helpers.
    /// </summary>
    public static class StreamExt
    {
        /// <summary>
        /// Downloads the whole body of a URI into a memory stream; throws when the server
        /// answers with an error.
        /// </summary>
        public static async Task<Stream> GetURIStream(Uri uri, HttpClient httpClient = null)
        {
            var client = httpClient ?? new HttpClient();
            try
            {
                using var response = await client.GetAsync(uri).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                var stream = new MemoryStream();
                await response.Content.CopyToAsync(stream).ConfigureAwait(false);
                stream.Position = 0;
                return stream;
            }
            finally
            {
                if (httpClient == null)
                {
                    client.Dispose();
                }
            }
        }
    }
}
