/*
 * Copies a file from ~/Videos to an HTTP response in 64 KB chunks; PushStreamContent calls
 * WriteToStream when the response body is sent.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace FinalTermProject.Models
{
    public class VideoStream
    {
        private readonly string _filename;

        public VideoStream(string fileName, string ext)
        {
            // GetFileName keeps only the last path part, so a filename that contains directories
            // still resolves inside ~/Videos.
            _filename = HttpContext.Current.Server.MapPath("~/Videos/" + Path.GetFileName(fileName + "."+ext));
        }

        public async Task WriteToStream(Stream outputStream, HttpContent content, TransportContext context)
        {
            try
            {
                var buffer = new byte[65536];

                using (var video = File.Open(_filename, FileMode.Open, FileAccess.Read))
                {
                    var length = (int)video.Length;
                    var bytesRead = 1;

                    while (length > 0 && bytesRead > 0)
                    {
                        // Reads no more than the bytes still left, so a 100,000-byte file is sent
                        // as 65,536 bytes and then 34,464 bytes.
                        bytesRead = video.Read(buffer, 0, Math.Min(length, buffer.Length));
                        await outputStream.WriteAsync(buffer, 0, bytesRead);
                        length -= bytesRead;
                    }
                }
            }
            catch(HttpException)
            {
                return;
            }
            finally
            {
                // Closing the output stream is what ends the pushed response, and it runs after an
                // error too.
                outputStream.Close();
            }
        }
    }
}
