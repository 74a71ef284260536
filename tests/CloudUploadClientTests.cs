/*
 * Runs CloudUploadClient uploads against an upload server process that each test starts on a free
 * local port and that stores received files under a temporary folder. The upload helper writes the
 * video file and builds enabled CloudUploadSettings and a CloudUploadTask. It then starts the
 * upload, polls the client's state, joins the uploader thread and returns the final state with the
 * response reason. The server writes each request it serves to its standard output, and the tests
 * read those lines to check the request parameters.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace IXVAVIO.Tests
{
    // Cloud upload of an exported video: CloudUploadClient with a CloudUploadTask, against the stand-in upload server of
    // stubs/UploadServer started as the README says (user "user", password "pass", common secret "s3cret")
    public class CloudUploadClientTests : IDisposable
    {
        private string _dir = Path.Combine(Path.GetTempPath(), "upload" + Guid.NewGuid().ToString("N"));
        private Process _server;
        private int _port;

        public CloudUploadClientTests()
        {
            Directory.CreateDirectory(_dir);
            // Binding port 0 lets the system choose a free port, which is released again so the
            // server process can listen on it.
            TcpListener freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            _port = ((IPEndPoint)freePort.LocalEndpoint).Port;
            freePort.Stop();
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(UploadServer).Assembly.Location + "\" " + _port
                + " user pass s3cret \"" + Path.Combine(_dir, "stored") + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            _server = Process.Start(start);
            _server.StandardOutput.ReadLine();  // "Listening on ..." once it listens
        }

        public void Dispose()
        {
            _server.Kill();
            _server.WaitForExit();
            Directory.Delete(_dir, true);
        }

        private CloudUploadClient.State upload(string password, byte[] video, out string reason)
        {
            File.WriteAllBytes(Path.Combine(_dir, "clip.webm"), video);
            CloudUploadSettings settings = new CloudUploadSettings();
            settings.setEnabled(true);
            settings.setServerUrl("http://localhost:" + _port + "/weld/api/uploadVideo");
            settings.setUsername("user");
            settings.setPassword(password);
            settings.setSensorIdentifier("SENSOR7");
            settings.setWeldIdentifier("WELD9");
            settings.setCommonRequestSecret("s3cret");
            CloudUploadTask task = new CloudUploadTask(settings, Path.Combine(_dir, "clip.webm"), DateTime.Now);
            task.setVideoTakenTime(new DateTime(2024, 5, 6, 7, 8, 9, 123));

            CloudUploadClient client = new CloudUploadClient(null);
            client.startUpload(task, null);
            // The loop ends at the first state ordered at or after kCompletedOk, or after 100
            // waits of 100 ms.
            for (int i = 0; i < 100 && client.getCurrentState() < CloudUploadClient.State.kCompletedOk; i++)
                Thread.Sleep(100);
            // Joined before the response status is read, so the status is read after the uploader
            // thread has ended.
            client.waitUploaderThreadToJoin();
            reason = client.getResponseStatus().getReason();
            return client.getCurrentState();
        }

        [Fact]
        public void uploadPostsTheVideoWithTheSignedRequestParameters()
        {
            byte[] video = new byte[5000];
            new Random(1).NextBytes(video);
            string reason;
            Assert.Equal(CloudUploadClient.State.kCompletedOk, upload("pass", video, out reason));
            Assert.StartsWith("OK", reason);
            Assert.Equal(video, File.ReadAllBytes(Path.Combine(_dir, "stored", "clip.webm")));

            // the request as the server received it: the sensor, the weld id tagged with the upload time, the time taken
            string served;
            // Skips the server's other output lines until the line logged for the successful POST;
            // ReadLine blocks if no such line comes.
            while (!(served = _server.StandardOutput.ReadLine()).StartsWith("200 POST")) { }
            Assert.Contains("sensorId=SENSOR7&", served);
            // Only the shape of the suffix after the weld id is checked, two groups of six digits,
            // because it depends on the time of the upload.
            Assert.Matches("weldId=WELD9-[0-9]{6}-[0-9]{6}&", served);
            Assert.Contains("dateTaken=20240506-070809123&", served);
        }

        [Fact]
        public void refusedCredentialsEndTheUploadWithAnError()
        {
            string reason;
            Assert.Equal(CloudUploadClient.State.kCompletedWithError, upload("wrong", new byte[100], out reason));
            Assert.StartsWith("FORBIDDEN", reason);
            // A refused request must leave no stored file.
            Assert.False(File.Exists(Path.Combine(_dir, "stored", "clip.webm")));
        }
    }
}
