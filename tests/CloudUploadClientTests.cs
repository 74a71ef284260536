using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;

namespace IXVAVIO.Tests
{
    // Cloud upload of an exported video: CloudUploadClient with a CloudUploadTask, against a local stand-in of the server
    public class CloudUploadClientTests
    {
        // Stand-in of the upload server on 127.0.0.1: answers 403 to other credentials than user/pass, 400 when a request
        // parameter, the checksum or the video part is not as the server expects, else 200
        private static HttpStatusCode serveOneUpload(HttpListener listener, byte[] video)
        {
            HttpListenerContext ctx = listener.GetContext();
            HttpListenerRequest request = ctx.Request;
            HttpStatusCode status = HttpStatusCode.OK;
            if (request.Headers["Authorization"] != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user:pass")))
            {
                status = HttpStatusCode.Forbidden;
            }
            else
            {
                string weld = request.QueryString[CloudUploadSettings.kHeaderWeldId];
                string sensor = request.QueryString[CloudUploadSettings.kHeaderSensorId];
                string taken = request.QueryString[CloudUploadSettings.kHeaderDateTakenTimestamp];
                string requested = request.QueryString[CloudUploadSettings.kHeaderRequestTimestamp];
                byte[] md5 = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("_" + weld + "_" + sensor + "_" + taken + "_" + requested + "_s3cret"));
                string body = new StreamReader(request.InputStream, Encoding.GetEncoding(28591)).ReadToEnd();
                if (!weld.StartsWith("WELD9-") || sensor != "SENSOR7" || taken != "20240506-070809123"
                    || request.QueryString[CloudUploadSettings.kHeaderChecksum] != BitConverter.ToString(md5).Replace("-", "").ToLowerInvariant()
                    || !body.Contains("name=weldVideo") || !body.Contains("filename=clip.webm")
                    || !body.Contains(Encoding.GetEncoding(28591).GetString(video)))
                {
                    status = HttpStatusCode.BadRequest;
                }
            }
            ctx.Response.StatusCode = (int)status;
            ctx.Response.Close();
            return status;
        }

        private static CloudUploadClient.State upload(string password, out string reason, out HttpStatusCode served)
        {
            TcpListener freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            int port = ((IPEndPoint)freePort.LocalEndpoint).Port;
            freePort.Stop();
            string dir = Path.Combine(Path.GetTempPath(), "upload" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/weld/api/");
            listener.Start();
            try
            {
                byte[] video = new byte[5000];
                new Random(1).NextBytes(video);
                File.WriteAllBytes(Path.Combine(dir, "clip.webm"), video);
                HttpStatusCode status = 0;
                Thread server = new Thread(() => status = serveOneUpload(listener, video));
                server.Start();

                CloudUploadSettings settings = new CloudUploadSettings();
                settings.setEnabled(true);
                settings.setServerUrl("http://127.0.0.1:" + port + "/weld/api/uploadVideo");
                settings.setUsername("user");
                settings.setPassword(password);
                settings.setSensorIdentifier("SENSOR7");
                settings.setWeldIdentifier("WELD9");
                settings.setCommonRequestSecret("s3cret");
                CloudUploadTask task = new CloudUploadTask(settings, Path.Combine(dir, "clip.webm"), DateTime.Now);
                task.setVideoTakenTime(new DateTime(2024, 5, 6, 7, 8, 9, 123));

                CloudUploadClient client = new CloudUploadClient(null);
                client.startUpload(task, null);
                Assert.True(server.Join(10000));
                for (int i = 0; i < 100 && client.getCurrentState() < CloudUploadClient.State.kCompletedOk; i++)
                    Thread.Sleep(100);
                client.waitUploaderThreadToJoin();
                reason = client.getResponseStatus().getReason();
                served = status;
                return client.getCurrentState();
            }
            finally
            {
                listener.Close();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void uploadPostsTheVideoWithTheSignedRequestParameters()
        {
            string reason;
            HttpStatusCode served;
            Assert.Equal(CloudUploadClient.State.kCompletedOk, upload("pass", out reason, out served));
            Assert.Equal(HttpStatusCode.OK, served);
            Assert.StartsWith("OK", reason);
        }

        [Fact]
        public void refusedCredentialsEndTheUploadWithAnError()
        {
            string reason;
            HttpStatusCode served;
            Assert.Equal(CloudUploadClient.State.kCompletedWithError, upload("wrong", out reason, out served));
            Assert.Equal(HttpStatusCode.Forbidden, served);
            Assert.StartsWith("FORBIDDEN", reason);
        }
    }
}
