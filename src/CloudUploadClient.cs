using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Text;  // StringBuilder
using System.Security.Cryptography; // needed for MD5 checksums


namespace IXVAVIO
{
  /// <summary>
  /// This class handles uploading to single selected weld to the Valvilor cloud API server.
  /// It uses its own worker thread in order not to stall the main application.
  /// </summary>
  public class CloudUploadClient
  {
    /// <summary>
    /// Lifecycle of one upload as read by getCurrentState. The worker moves it from kPending to
    /// kUploading and then to one of the completed states.
    /// </summary>
    public enum State : int
    {
      kPending,               // Waiting for starting the upload...
      kUploading,             // Started, but not completed
      kCompletedOk,           // Completed and response status is OK
      kCompletedWithError,    // Completed, but response status indicates an error.
      kAborted                // Aborted upload
    }

    /// <summary>
    /// Starts pending with no answer yet. HttpStatusCode.Unused stands for "no HTTP response",
    /// which is also what an exception leaves behind.
    /// </summary>
    public CloudUploadClient(LogWindow pLogWindow)
    {
      _logger = pLogWindow;
      _state  = State.kPending;
      _responseStatus = HttpStatusCode.Unused;
      _responseReason = string.Empty;
      _uploadException = null;
    }

    /// <summary>
    /// Only one upload per instance. A second call throws until waitUploaderThreadToJoin has
    /// cleared _uploader, even if the first upload has already finished.
    /// </summary>
    public void startUpload(CloudUploadTask pTask, ICloudUploadProgress progressHandler)
    {
      if( _uploader != null )
      {
        throw new InvalidOperationException();
      }

      // We use another upload task because the thread program accesses it in different thread
      CloudUploadTask lCloneOfTask = pTask.clone();

      // Create and launch the worker thread
      _uploader = new Thread(uploadThreadProgram);  // Populate with stamdard thread program
      // ParameterizedThreadStart takes a single object. The order task, logger, handler must match
      // the casts in uploadThreadProgram.
      _uploader.Start(new object[]{lCloneOfTask, _logger, progressHandler});
    }

    /// <summary>
    /// Blocks the caller until the worker ends. Only after this may startUpload be called again.
    /// </summary>
    public void waitUploaderThreadToJoin()
    {
      if( _uploader != null )
      {
        _uploader.Join();
        _uploader = null;
        logMsg("Thread was successfully joined!");
      }
    }

    public State getCurrentState()
    {
      lock( _mutex )
      {
        return _state;
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool cancelUploadTask()
    {
      // Returns true only while a token source is registered, that is during the POST. Clearing it
      // makes repeated calls return false.
      lock( _mutex )
      {
        if( _cancelTokenSrc != null )
        {
          _cancelTokenSrc.Cancel();
          _cancelTokenSrc = null;
          return true;
        }
        else
        {
          return false;
        }
      }
    }

    /// <summary>
    /// Built under the lock, so status, reason and exception all come from the same
    /// setResponseStatus call.
    /// </summary>
    public CloudUploadStatus getResponseStatus()
    {
      lock( _mutex )
      {
        return new CloudUploadStatus(_responseStatus, _responseReason, _uploadException);
      }
    }

    /// <summary>
    /// The server rebuilds this same string, so the field order, the underscores and UTF-8 must
    /// stay exactly as they are. The builder is used as scratch and cleared twice, so anything the
    /// caller left in it is lost.
    /// </summary>
    public static string computeTaskHeadersChecksum(CloudUploadSettings settings,
      string dataTakenTimeStamp, string requestTimeStamp, StringBuilder builder)
    {
      // Format of the request as MD5 hash of the following string:
      //
      // _<TaggedWeldID>_<SensorID>_<DataTIme>_<RequestTimeMillis>_<CommonSecret>
      //
      // Where _ denotes underscore character.
      //
      // Example:
      //           _WELD001_SENSOR001_20210821-214809_1636573689537_<secret>
      //
      // Do not use any cushion characters to the above text strings -they are consumed by MD5

      // Store authentication related parameters
      builder.Clear();
      builder.Append(kUnderScore);
      builder.Append(settings.getTaggedWeldIdentifier());
      builder.Append(kUnderScore);
      builder.Append(settings.getSensorIdentifier());
      builder.Append(kUnderScore);
      builder.Append(dataTakenTimeStamp);
      builder.Append(kUnderScore);
      builder.Append(requestTimeStamp);
      builder.Append(kUnderScore);
      builder.Append(settings.getCommonRequestSecret());

      // Compute
      var utf8Bytes = System.Text.Encoding.UTF8.GetBytes(builder.ToString()); // MUST BE UTF-8, not UTF-16!! -> wrong checksum.
      var md5       = MD5.Create();
      var hashBytes = md5.ComputeHash(utf8Bytes);

      // Convert into hex bytes string.
      builder.Clear();
      // Each of the 16 MD5 bytes becomes two lowercase hex digits (for example 11 becomes "0b"),
      // so the result is always 32 characters.
      for (int idx = 0;  idx < hashBytes.Length; idx++)
      {
        byte aByte = hashBytes[idx];
        builder.Append( aByte.ToString("x2") );
      }
      md5.Dispose();

      return builder.ToString();
    }

    /// <summary>
    /// Self-check against a fixed expected hash for these inputs. An empty postfix tag makes the
    /// tagged weld ID just "Test3". Any change to field order, separators or encoding makes the
    /// assert fire. Debug.Assert is compiled only into DEBUG builds.
    /// </summary>
    public static void testHeadersChecksumCompute()
    {
      var builder = new StringBuilder(256);
      var settings = new CloudUploadSettings();
      settings.setSensorIdentifier(CloudUploadSettings.kDefaultSensorId);
      settings.setWeldIdentifier("Test3");
      settings.setWeldIdentifierPostfixTag( string.Empty );
      settings.setCommonRequestSecret(CloudUploadSettings.kDefaultCommonSecret);

      var dataIdentifier = "20211110-214809529";
      var currentTimestampAsString = "1636573689537";

      var expectedChecksumHexStr = "0bef96299de44b7142324e6d2329d165";
      var actualChecksumHexStr = computeTaskHeadersChecksum(settings, dataIdentifier,
        currentTimestampAsString, builder);
      bool isOk = expectedChecksumHexStr.CompareTo(actualChecksumHexStr) == 0;
      System.Diagnostics.Debug.Assert( isOk,  "Cloud upload logic error: Checksum computation mismatch!");
    }

    //===================================================================================
    // PRIVATE METHODS AND VARIABLES (begin)
    //===================================================================================

    // Starting point for the upload thread
    private void uploadThreadProgram(object objectParams)
    {
      var  threadParams = (object [])objectParams;
      CloudUploadTask pTask = (CloudUploadTask)(threadParams[0]);
      LogWindow       logger = ((LogWindow)(threadParams[1]));
      ICloudUploadProgress progressHandler = ((ICloudUploadProgress)(threadParams[2])) ;
      LogWindow.logMsg(logger, "Initializing...");
      var builder = new StringBuilder(256);
      var settings = pTask.getSettings();
      string requestTimeStamp = null;
      string baseUrl = null;
      string dataTimestamp = null;

      string checksum = null;
      Uri requestUrl = null;
      HttpClient client = null;
      CancellationTokenSource cancelTokenSrc = null;

      Task<HttpResponseMessage> transmitTask = null;
      HttpResponseMessage serverResponse = null;

      FileStreamWithProgress fileStreamWithProgress = null;
      MultipartFormDataContent multipartData = null;
      StreamContent contentStream = null;
      string serverResponseStatus = null;

      try
      {
        // The file must stay open until the POST completes, because the content streams from it.
        // The usings dispose in reverse order.
        using (var fileInputStream = File.OpenRead(pTask.getFileFullPathFileName()) )
        {
          fileStreamWithProgress = new FileStreamWithProgress(fileInputStream, progressHandler);
          using ( multipartData = new MultipartFormDataContent() )
          {
            // The video is sent as attribute weldVideo.
            using ( contentStream = new StreamContent(fileStreamWithProgress) )
            {
              contentStream.Headers.ContentType = new MediaTypeHeaderValue("video/webm");
              // The form field name "weldVideo" and the WebM content type are what the server
              // reads the video from.
              multipartData.Add(contentStream, "weldVideo", pTask.getOnlyFileName() );
              logMsg($"Transmitting {pTask.getOnlyFileName()}");

              // It is important to compute the request timestamp after the Video is encoded!!
              // Otherwise server will deny the request with timestamp error!!!
              DateTimeOffset now = DateTimeOffset.Now;
              // Unix milliseconds as decimal text, for example "1636573689537". The same string
              // goes into the checksum and the URL.
              requestTimeStamp = now.ToUnixTimeMilliseconds().ToString();

              // For logical clarity: For weld ID's calculation we use here
              // NOW. We cannot reference to last video date time as it is file creation
              // time, which may be hours off from the actual capture time.
              var localNow = DateTime.Now;
              // The tag is local time with a two-digit year, for example "-211110-214809", which
              // turns "WELD001" into "WELD001-211110-214809". It must be set before the checksum
              // and the URL are built, because both use the tagged weld ID.
              var dataIdentifier = kMinus + localNow.ToString("yyMMdd-HHmmss");
              settings.setWeldIdentifierPostfixTag(dataIdentifier);

              // The server address comes from the settings (use https)
              baseUrl = settings.getServerUrl();

              // Capture can be slower than one millisecond: take creation time of the video file
              // and use its original timestamp in computing the identification string.
              // Example:_WELD001_SENSOR001_20210821-214809_1636573689537_<secret>
              dataTimestamp = pTask.getVideoTakenTimeAsString();

              // The checksum and the query string must be built from the same weld ID and the same
              // two timestamps, or the server's recomputed hash will not match.
              checksum = computeTaskHeadersChecksum(settings,
                dataTimestamp, requestTimeStamp, builder);

              // Append params to the URL and as whole parameter string in path
              baseUrl = appendRequestUrlParams(settings, dataTimestamp,
                requestTimeStamp, checksum, baseUrl);

              logMsg( $"Server URL: {baseUrl}" );

              if( baseUrl.StartsWith( "https:" )  )
              {
                logMsg($"Configuring TLS...");
                // This ORs the protocols into the process-wide ServicePointManager setting. It
                // affects every later connection in the process and is never reset here.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls
                                                     |  SecurityProtocolType.Tls11
                                                     |  SecurityProtocolType.Tls12;
              }
              // An empty or malformed URL throws here, before the kUploading state. The catch
              // below then takes the state straight from kPending to kCompletedWithError.
              requestUrl = new Uri(baseUrl);
              using ( client = new HttpClient(  ) )
              {
                // Only the user agent and Basic authorization go in the headers. The signed
                // parameters travel in the query string.
                client.DefaultRequestHeaders.Clear();
                addOnlyAuthenticationHeaders(settings, client.DefaultRequestHeaders);

                // Once in this point, we are in uploading state
                setInternalState(State.kUploading);

                // Registering the source lets cancelUploadTask, called from another thread, cancel
                // the running PostAsync. An already registered source is reused.
                cancelTokenSrc   = createNewCancelTokenSrc(     );
                var cancelToken  = cancelTokenSrc.Token;

                transmitTask = client.PostAsync(requestUrl, multipartData, cancelToken);
                // Blocks the worker thread. Cancellation or a network failure surfaces here as an
                // AggregateException, which lands in the catch below.
                transmitTask.Wait(    );
                serverResponse = transmitTask.Result;

                // Store response data for further evaluation by the application
                serverResponseStatus = setResponseStatus(serverResponse.StatusCode,
                  serverResponse.ReasonPhrase, null);

                var serverResponseStatusCode = System.Convert.ToUInt32( serverResponse.StatusCode );

                // If something failed -request cancel!
                if( serverResponse.StatusCode != HttpStatusCode.OK )
                {
                  cancelUploadTask(  );
                }
                // Cleared before the final state is set, so from then on cancelUploadTask returns
                // false.
                removeCancelTokenSrc();
                LogWindow.logMsg(logger, 
                "Server POST response: " + serverResponseStatus
                + " (" + serverResponseStatusCode + ")");
                // Only 200 counts as success. Any other code, including other 2xx codes, ends in
                // kCompletedWithError.
                if(serverResponse.StatusCode == HttpStatusCode.OK)
                {
                  setInternalState(State.kCompletedOk);
                }
                else
                {
                  setInternalState(State.kCompletedWithError);
                }
              }  // using HttpClient
            } // using StreamContent
          } // using MultipartFormDataContent
        } // using FileInputStream
      }  // try block
      catch( Exception ex )
      {
        // Every failure ends here, including cancellation and a missing file. It stores status
        // Unused with the exception, and the state becomes kCompletedWithError.
        removeCancelTokenSrc();
        setResponseStatus(HttpStatusCode.Unused, string.Empty, ex);
        LogWindow.logMsg(logger, "Terminating FAILURE (Got exception)...");
        LogWindow.logMsg(logger, "Exception msg: " + ex.Message);
        setInternalState(State.kCompletedWithError);
      }
    } // uploadThreadProgram()

    // Inner helper methods (just shorter names to follow existing code style)
    private void setInternalState(State theState)
    {
      lock( _mutex )
      {
        _state = theState;
      }
    }

    private void logMsg(string msg)
    {
      // A null logger or message is dropped without logging.
      if( _logger != null && msg != null )
      {
        _logger.logMsg("Upload: " + msg);
      }
    }

    private Thread _uploader;
    private LogWindow   _logger;

    /// <summary>
    /// Guards _cancelTokenSrc, _state and the three response fields. Both the worker thread and the
    /// callers' thread touch these fields.
    /// </summary>
    private string _mutex                // Use for serializing the shared messages
      = "CloudUploadClient thread mutex";
    private CancellationTokenSource _cancelTokenSrc;
    private State  _state;               // must be accessed always in locked mutex mode!
    private HttpStatusCode  _responseStatus;
    private string          _responseReason;
    private Exception       _uploadException;

    // Must use locked-alloc synchronization -this is a lock strategy.
    private CancellationTokenSource createNewCancelTokenSrc()
    {
      lock( _mutex )
      {
        if( _cancelTokenSrc == null )
        {
          _cancelTokenSrc = new CancellationTokenSource();
        }
        return _cancelTokenSrc;
      }
    }

    // Never remove objects without lock..
    private void removeCancelTokenSrc()
    {
      lock( _mutex )
      {
        _cancelTokenSrc = null;
      }
    }


    private string getCaptureUserAgentString( )
    {
      return Module1.ReplaceCaptureBrandName(".NET/4.7.2 DranoRio-H/4.1 (http://www.vendor.example)");
    }

    private void addRequestHeaders(CloudUploadSettings settings,
      string dataTakenTimeStamp, string requestTimeStamp, string checksum,
      HttpRequestHeaders headers)
    {
      var userAgent = getCaptureUserAgentString(  );
      headers.Add("User-Agent", userAgent );
      headers.ExpectContinue = false;

      var encodedAuthStr = getBase64EncodedAuthenticationString(settings);
      headers.Authorization = new AuthenticationHeaderValue("Basic", encodedAuthStr);
      headers.Add(CloudUploadSettings.kHeaderSensorId, settings.getSensorIdentifier());
      headers.Add(CloudUploadSettings.kHeaderWeldId, settings.getTaggedWeldIdentifier());
      headers.Add(CloudUploadSettings.kHeaderDateTakenTimestamp, dataTakenTimeStamp);
      headers.Add(CloudUploadSettings.kHeaderRequestTimestamp, requestTimeStamp);
      headers.Add(CloudUploadSettings.kHeaderChecksum, checksum);
    }

    private void addOnlyAuthenticationHeaders(CloudUploadSettings settings,
      HttpRequestHeaders headers)
    {
      var userAgent = getCaptureUserAgentString(  );
      headers.Add("User-Agent", userAgent );

      // The body is sent at once instead of waiting for a 100-Continue reply.
      headers.ExpectContinue = false;

      var encodedAuthStr = getBase64EncodedAuthenticationString(settings);
      headers.Authorization = new AuthenticationHeaderValue("Basic", encodedAuthStr);
    }

    private string appendRequestUrlParams(CloudUploadSettings settings,
      string dataTakenTimeStamp, string requestTimeStamp, string checksum,
      string baseUrl)
    {
      // Values are appended unescaped and a '?' is always added. The base URL must carry no query,
      // and the IDs must not contain '&', '=' or '#'. Example:
      // <server>?sensorId=SENSOR001&weldId=WELD001-211110-214809&dateTaken=...&requestTimestamp=...&checksum=...
      string resultUrlString = baseUrl
        + kQMark + CloudUploadSettings.kHeaderSensorId + kEq + settings.getSensorIdentifier()
        + kAmp + CloudUploadSettings.kHeaderWeldId + kEq + settings.getTaggedWeldIdentifier()
        + kAmp + CloudUploadSettings.kHeaderDateTakenTimestamp + kEq + dataTakenTimeStamp
        + kAmp + CloudUploadSettings.kHeaderRequestTimestamp + kEq + requestTimeStamp
        + kAmp + CloudUploadSettings.kHeaderChecksum + kEq + checksum;
      return resultUrlString;
    }

    private string getBase64EncodedAuthenticationString(
      CloudUploadSettings settings)
    {
      string user = settings.getUsername();
      string passw = settings.getPassword();
      // Basic authentication: "user:password" as UTF-8, then Base64. A colon inside the user name
      // would move the split point. Only the user name is logged.
      string authStr = user + ":" + passw;
      logMsg( $"Authentication: {user}" );
      var authStrBytes = System.Text.Encoding.UTF8.GetBytes(authStr);
      return Convert.ToBase64String(authStrBytes);
    }

    //===================================================================================
    // PRIVATE METHODS AND VARIABLES (end)
    //===================================================================================
    private static char kUnderScore = '_';
    private static char kQMark = '?';
    private static char kAmp = '&';
    private static char kEq = '=';
    private static char kMinus = '-';

    // ============================================================================
    // Stores the response status and returns an informative text of it.
    // ============================================================================
    private string setResponseStatus(
        HttpStatusCode httpCode,
        string         reason,
        Exception      ex
    )
    {
      // Sets the status =informative strings to the message stored in _responseStatus.
      string reasonOrEx = null;

      // An exception takes precedence over the HTTP code. The code is stored as given, which is
      // Unused on the exception path. The returned text is the same text the worker logs.
      if( ex == null)
      {
        switch( httpCode )
        {
          case HttpStatusCode.OK:
            reasonOrEx = "OK. The upload of the video succeeded.";
            break;
          case HttpStatusCode.BadRequest:
            reasonOrEx = $"ERROR: The webm video file is broken or"
              + " some request parameters are missing!";
            break;
          case HttpStatusCode.Forbidden:
            reasonOrEx = $"FORBIDDEN: Server denied the upload request!"
              + " Check username/password.";
            break;
          case HttpStatusCode.NotFound:
            reasonOrEx = $"ERROR: Cloud server not found (404). Check URL, network and firewall.";
            break;
          case HttpStatusCode.InternalServerError:
            reasonOrEx = $"ERROR: Internal cloud server error.";
            break;
          default:
            var resultUint = System.Convert.ToUInt32(httpCode);   // enum to long value..
            reasonOrEx = $"ERROR: Upload failed with HTTP response code {resultUint}.";
            break;
        }
      }
      else
      {
        // E.g. if url scheme = https and server offers only unencrypted access:
        reasonOrEx = string.Copy(ex.Message) + " Check server URL and network settings.";
      }

      lock( _mutex )
      {
        _responseStatus  = httpCode;
        _responseReason  = reasonOrEx;
        _uploadException = ex;
      }
      return reasonOrEx;
    }
  } // CloudUploadClient

  // ============================================================================
  // This decorator stream adds progress reporting to
  // Standard Stream class. Motivation is to be able to analyze the progress
  // of the upload and to react aysynchronously to progress by separate
  // handler task. For example it is possible not only to report the info
  // of the progress by the task but also stop the upload prematurely.
  // ============================================================================
  public class FileStreamWithProgress: Stream
  {
    public FileStreamWithProgress(FileStream theFileStream,
      ICloudUploadProgress progressHandler)
    {
      _progressHandler = progressHandler;
      _fileStream      = theFileStream;
      // The length is captured once, so progress is reported against the size at construction
      // time.
      _fileByteSize    = theFileStream.Length;
      _position        = 0;
    }

    public override void Flush()
    {
      _fileStream.Flush(); // Write changes of the buffer to the file/socket etc
    }

    public override long Seek(long offset, SeekOrigin seekOrigin)
    {
      return _fileStream.Seek(offset, seekOrigin);
    }

    public override void Close()
    {
      _fileStream.Close();
    }


    public override void SetLength(long theFileLength)
    {
      _fileStream.SetLength(theFileLength);
    }

    // ============================================================================
    // This is the primary motivation to create this class.
    // The progress handler is invoked for each block read, which means
    // thousands of calls for large videos.
    // ============================================================================
    public override int Read(byte[] bytes, int offset, int numOfBytesToRead)
    {
      int numOfBytesRead;
      long absolutePos;
      ICloudUploadProgress logRefOnHeap;

      numOfBytesRead = _fileStream.Read( bytes,  offset, numOfBytesToRead);
      absolutePos = _position + numOfBytesRead;
      // Advances by the bytes actually read. On the final zero-byte read the handler still gets
      // called, with a position equal to the total.
      _position = absolutePos;  // Store when used, because numOfBytes need not be EXACTLY same as returned value!

      // The null check and the call use one copy of the reference. An exception thrown by the
      // handler propagates out of Read and fails the upload.
      logRefOnHeap = _progressHandler;  // Local stack pointer to heap based registered event listener
      if( logRefOnHeap != null)
      {
        logRefOnHeap.onCloudUploadProgressEvent(absolutePos, _fileByteSize);
      }

      return numOfBytesRead;
    }

    public override void Write(byte[] bytes, int offset, int numOfBytesToWrite)
    {
      _fileStream.Write(bytes,  offset, numOfBytesToWrite);
      // Store after write because numOfBytes is supposed be EXACTLY same as requested to write.
      _position += numOfBytesToWrite;
    }

    public override bool CanRead
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get => _fileStream.CanRead;
    }

    public override bool CanWrite
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get => _fileStream.CanWrite;
    }


    public override bool CanSeek
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get => _fileStream.CanSeek;
    }

    public override long Length
    {
      get => _fileStream.Length;
    }

    public override long Position
    {
      get => _fileStream.Position;
      set => _fileStream.Position = value;
    }
#region Helper member variables
    private ICloudUploadProgress  _progressHandler;
    private FileStream  _fileStream;
    private long          _fileByteSize;
    /// <summary>
    /// Counts only bytes passed through Read and Write. Position and Seek go to the file stream and
    /// do not change it.
    /// </summary>
    private long          _position; // Current FileStream pointer/offset
#endregion Helper member variables
  } // FileStreamWithProgress
} // namespace IXVAVIO
