// Stands in for the cloud API server that receives the exported WebM videos (CloudUploadClient): an HTTP server on
// localhost, started as  mono UploadServer.exe <port> <user> <password> <common secret> <folder>
// It answers a POST as the program expects from the server: 403 when the Basic credentials or the request checksum
// (MD5 of _<weldId>_<sensorId>_<dateTaken>_<requestTimestamp>_<common secret>) are not right, 400 when a request
// parameter or the multipart part weldVideo is missing, else it stores the video in the folder and answers 200.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;

namespace IXVAVIO
{
    public static class UploadServer
    {
        private static string _credentials;
        private static string _secret;
        private static string _folder;

        public static int Main(string[] args)
        {
            if (args.Length != 5)
            {
                Console.WriteLine("Usage: mono UploadServer.exe <port> <user> <password> <common secret> <folder>");
                return 1;
            }
            _credentials = args[1] + ":" + args[2];
            _secret = args[3];
            _folder = Directory.CreateDirectory(args[4]).FullName;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Listening on http://localhost:" + args[0] + "/, storing the videos in " + _folder);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                HttpStatusCode status;
                try
                {
                    status = serve(ctx.Request);
                }
                catch (FormatException)
                {
                    status = HttpStatusCode.BadRequest;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    status = HttpStatusCode.InternalServerError;
                }
                Console.WriteLine((int)status + " " + ctx.Request.HttpMethod + " " + ctx.Request.Url);
                ctx.Response.StatusCode = (int)status;
                ctx.Response.Close();
            }
        }

        private static HttpStatusCode serve(HttpListenerRequest request)
        {
            AuthenticationHeaderValue auth;
            if (!AuthenticationHeaderValue.TryParse(request.Headers["Authorization"], out auth)
                || !auth.Scheme.Equals("Basic", StringComparison.OrdinalIgnoreCase) || auth.Parameter == null
                || Encoding.UTF8.GetString(Convert.FromBase64String(auth.Parameter)) != _credentials)
            {
                return HttpStatusCode.Forbidden;
            }
            string[] names = { "weldId", "sensorId", "dateTaken", "requestTimestamp", "checksum" };
            string[] values = names.Select(name => request.QueryString[name]).ToArray();
            if (request.HttpMethod != "POST" || values.Contains(null) || request.ContentType == null)
            {
                return HttpStatusCode.BadRequest;
            }
            byte[] hash;
            using (MD5 md5 = MD5.Create())
            {
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes("_" + string.Join("_", values.Take(4)) + "_" + _secret));
            }
            if (string.Concat(hash.Select(b => b.ToString("x2"))) != values[4])
            {
                return HttpStatusCode.Forbidden;
            }

            // multipart/form-data: the parts between the boundary lines, each its headers, an empty line and its content
            MediaTypeHeaderValue type = MediaTypeHeaderValue.Parse(request.ContentType);
            NameValueHeaderValue boundary = type.Parameters.FirstOrDefault(p => p.Name.Equals("boundary", StringComparison.OrdinalIgnoreCase));
            if (type.MediaType != "multipart/form-data" || boundary == null)
            {
                return HttpStatusCode.BadRequest;
            }
            Encoding bytes = Encoding.GetEncoding(28591);  // one char per byte, both ways
            MemoryStream body = new MemoryStream();
            request.InputStream.CopyTo(body);
            string[] parts = ("\r\n" + bytes.GetString(body.ToArray())).Split(new[] { "\r\n--" + boundary.Value.Trim('"') }, StringSplitOptions.None);
            foreach (string part in parts.Skip(1))
            {
                int end = part.IndexOf("\r\n\r\n");
                if (end < 0)
                {
                    continue;
                }
                string disposition = part.Substring(0, end).Split(new[] { "\r\n" }, StringSplitOptions.None)
                    .Where(line => line.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase))
                    .Select(line => line.Substring(line.IndexOf(':') + 1)).FirstOrDefault();
                ContentDispositionHeaderValue field = ContentDispositionHeaderValue.Parse(disposition ?? "");
                if (field.Name?.Trim('"') == "weldVideo" && !string.IsNullOrEmpty(field.FileName?.Trim('"')))
                {
                    string path = Path.Combine(_folder, Path.GetFileName(field.FileName.Trim('"')));
                    File.WriteAllBytes(path, bytes.GetBytes(part.Substring(end + 4)));
                    Console.WriteLine("Stored " + path);
                    return HttpStatusCode.OK;
                }
            }
            return HttpStatusCode.BadRequest;
        }
    }
}
