// Stands in for the GameSparks SDK's responses (GameSparks.Api.Responses): the answer to a file download.
namespace GameSparks.Api.Responses
{
    public class FileResponse
    {
        public FileResponse(byte[] data)
        {
            Data = data;
        }

        /// <summary>
        /// The downloaded bytes; null when the server has no such file.
        /// </summary>
        public byte[] Data { get; private set; }
    }
}
