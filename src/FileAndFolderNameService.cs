using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;


namespace IXVAVIO
{
    /// <summary>
    /// Builds save folder and file names from the settings: root folder, then a timestamp folder
    /// part, then the tag and user ID, each joined by kTagSeparator.
    /// </summary>
    public class FileAndFolderNameService
    {


        public static char kTagSeparator = '_';

        public static char kInvalidCharReplacement = '_';

        /// <summary>
        /// Stays null until configureNamingPolicy runs; once set it ends with a directory separator
        /// unless the base path was empty or whitespace.
        /// </summary>
        private string _rootFolder;
        private string _tag;
        private string _userID;
        private string _pathValidUserID;
        private string _fileValidUserID;
        private string _folderTimeFormat;
        private string _fileTimeFormat;
        private bool _bCreateSubFolders;
        private bool _bTagsInFolderNames;
        private bool _bTagsInFileNames;
        private bool _bUserIdInFolderNames;
        private bool _bUserIdInFileNames;

        /// <summary>
        /// Kept as a string so the StartsWith/EndsWith calls below use the string overloads.
        /// </summary>
        private static string kDirSeparator = "" + Path.DirectorySeparatorChar;

        /// <summary>
        /// '/' is not among Path.GetInvalidPathChars(), so user IDs replace it separately after the
        /// invalid-character pass.
        /// </summary>
        public static char kInvalidPathSeparator = '/';

        /// <summary>
        /// Created only by isUserAllowedToWriteFileToFolder; its name is also stripped from error
        /// text shown to the user.
        /// </summary>
        private static string kPermissionTestFile = "readme.txt";


        public FileAndFolderNameService()
        {
            _rootFolder = null;
            _tag = "";
            _userID = "";
            _pathValidUserID = "";
            _fileValidUserID = "";
            _folderTimeFormat = "";
            _fileTimeFormat = "";
            _bCreateSubFolders = true;
            _bTagsInFolderNames = true;
            _bTagsInFileNames = false;
            _bUserIdInFolderNames = false;
            _bUserIdInFileNames = false;
        }


        /// <summary>
        /// The root gets a trailing separator here so getSaveDirectoryName can append the folder
        /// part directly. _userID must be set before the two path-valid variants are derived from
        /// it. The timestamp formats are not trimmed and go to DateTime.ToString as they are.
        /// </summary>
        public void configureNamingPolicy( VideoRecSettings settings )
        {
            // Retrieve most recent saved configuration.
            _rootFolder = withDirSeparator(trim(settings.getBasePath()));
            _tag = trim(settings.getDirTag());
            _userID = trim(settings.getUserID());
            _pathValidUserID = getPathValidUserID(_userID);
            _fileValidUserID = getFileValidUserID(_userID);
            _folderTimeFormat = settings.getDirTimestampFormat();
            _fileTimeFormat = settings.getImgTimestampFormat();
            _bCreateSubFolders = settings.createSubDirs();
            _bTagsInFolderNames = settings.includeTagInSubDirNames();
            _bTagsInFileNames = settings.includeTagInFilenames();
            _bUserIdInFolderNames = settings.includeUserIdInSubDirNames();
            _bUserIdInFileNames = settings.includeUserIdInFilenames();
        }


        /// <summary>
        /// With subfolders on, the result always ends with a separator. Example: root "D:\rec\",
        /// folder format "HH", hour 9, tag "cam" gives "D:\rec\09_cam\".
        /// </summary>
        public string getSaveDirectoryName(DateTime timeStamp)
        {
            if (!_bCreateSubFolders)
            {
                return _rootFolder;
            }
            else
            {
                return _rootFolder + getTimedAndTaggedFolderPart(timeStamp);
            }
        }


        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders, so a format that
        /// renders several levels still works.
        /// </summary>
        public string createAndGetSaveDirectory(DateTime timeStamp)
        {
            string renderedFolder = getSaveDirectoryName(timeStamp);
            if (!Directory.Exists(renderedFolder))
            {
                Directory.CreateDirectory(renderedFolder);
            }

            return renderedFolder;
        }


        /// <summary>
        /// tgtFolder must already end with a separator, as getSaveDirectoryName returns it, and
        /// fileExt must include its dot. Example: "D:\rec\09_cam\" with file format "mmss" at 12:34
        /// and ".jpg" gives "D:\rec\09_cam\1234.jpg".
        /// </summary>
        public string getNewFilename(string tgtFolder, DateTime timeStamp, string fileExt)
        {
            return tgtFolder + getTimedAndTaggedFilename(timeStamp) + fileExt;
        }


        /// <summary>
        /// Null or empty input gives "" rather than passing null to Path.GetFileName.
        /// </summary>
        public string extractFilename(string filePathName)
        {
            if (!String.IsNullOrEmpty(filePathName))
            {
                return Path.GetFileName(filePathName);
            }
            else
            {
                return "";
            }
        }


        /// <summary>
        /// Checks the file-name set first, then the path set, and returns the first offending
        /// character found. Null or empty input returns null, meaning nothing to report.
        /// </summary>
        public static char? findAnyIllegalPathOrFileNameChar(string str)
        {
            if (str == null || str.Length == 0)
            {
                return null; // This is not the function's business.
            }
            char[] illegalInFileName = Path.GetInvalidFileNameChars();
            int index = str.IndexOfAny(illegalInFileName);
            if (index < 0)
            {
                char[] illegalInPath = Path.GetInvalidPathChars();
                index = str.IndexOfAny(illegalInPath);
                if (index >= 0)
                {
                    return str[index];
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return str[index];
            }
        }


        public static char? findAnyIllegalPathNameChar(string path)
        {
            if (path != null && path.Length > 0)
            {
                char[] illegalInPath = Path.GetInvalidPathChars();
                int index = path.IndexOfAny(illegalInPath);
                if (index >= 0)
                {
                    return path[index];
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null; // This is not the function's business.
            }
        }


        public static char? findAnyIllegalFileNameChar(string fileName)
        {
            if (fileName != null && fileName.Length > 0)
            {
                char[] illegalInFilename = Path.GetInvalidFileNameChars();
                int index = fileName.IndexOfAny(illegalInFilename);
                return index >= 0 ? fileName[index] : (char?)null;
            }
            else
            {
                return null; // This is not the function's business.
            }
        }


        /// <summary>
        /// Only a filePath that starts with the separator is joined to basePath. Example: base
        /// "D:\in", file "\sub" gives "D:\in\sub\" and sets the flag. Any other non-blank filePath
        /// is returned with a trailing separator, and basePath is ignored.
        /// </summary>
        public static string buildPathByRelativePath(string basePath, string filePath, ref bool bFilePathRelative)
        {
            bFilePathRelative = false;
            basePath = withDirSeparator(basePath);

            // This covers the zero-length case, so after the prefix test filePath has at least one
            // character.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return basePath;
            }
            bool hasDirSeparatorPrefix = filePath.StartsWith( kDirSeparator );

            // If filePath starts with dir separtator, then
            // the params file series is a "/full/relative/path" and
            // needs to be appended to the selected input folder.
            if (hasDirSeparatorPrefix)
            {
                if (filePath.Length > 1)
                {
                    // e.g. "/folder" (without the quotes) when the filePath
                    // is "/folder" its the second character in the string that is the first
                    // character of the subfolder and as such we need to specify 1, which is
                    // the zero based index of the first character, e.g.
                    // "0": is the dirSeparator, "1" is the first folder name char.

                    bFilePathRelative = filePath.Length > 1;
                    return basePath + withDirSeparator(filePath.Substring( 1));
                }
                else if (filePath.Length == 1)
                {
                    // If it's only the root, then it
                    // points to the selected folder.
                    // In this case, discard any further subfolder
                    // or filename info.
                    return basePath;
                }
            }
            return withDirSeparator(filePath); 
        }


        /// <summary>
        /// extNew may come with or without a leading dot. Example: "a.b.jpg" with "png" or ".png"
        /// gives "a.b.png". A name with no dot is returned unchanged.
        /// </summary>
        public static string changeFileExt(string fileName, string extNew)
        { 
            int lastDotPos = fileName.LastIndexOf(".");
            if (lastDotPos >= 0)
            {
                // A dotless extNew keeps the old dot by cutting one character later.
                int endPos = (extNew.StartsWith(".")) ? 0 : 1;
                int truncatePos = endPos + lastDotPos;
                return fileName.Substring(0, truncatePos) + extNew;
            }
            return fileName;
        }


        /**
         * If the string does not contain a directory separtor at the end of the string,
         * from where we've been called, then build a new path including the directory
         * separator at the end of the given string.
         * 
         * @param str: The path into which to insert a proper dir separator
         * 
         */
        public static StringBuilder withDirSeparator(string str, StringBuilder builder)
        {
            // Null or whitespace appends nothing and returns the builder as it was.
            if (String.IsNullOrWhiteSpace(str) )
            {
                return builder;
            }

            if (str.EndsWith( kDirSeparator) )
            {
                 builder.Append(str);
            }
            else
            {
                builder.Append(str);
                builder.Append(kDirSeparator);
            }
            return builder;
        }


        /// <summary>
        /// Null or whitespace is returned unchanged without a separator, so an empty root stays
        /// empty and later names become relative.
        /// </summary>
        public static string withDirSeparator(string str)
        {
            if (String.IsNullOrWhiteSpace(str))
            {
                return str;
            }
            else
            {
                return ( ( str.EndsWith( kDirSeparator) ) ? str : str + kDirSeparator);
            }
        }


        /// <summary>
        /// str must not be null.
        /// </summary>
        public static bool endsWithDirSeparator(string str)
        {
            return str.EndsWith(kDirSeparator);
        }


        public static bool beginsWithDirSeparator(string str)
        {
            return str.StartsWith(kDirSeparator);
        }


        /**
         * Returns the last path segment of a path that can
         * either refer to a file or a folder.
         * 
         * Default is to remove the ending / constant
         * if the path ends with it.
         */
        public static string getLastPathSegment( string path )
        {
            if ( path.EndsWith( kDirSeparator ) )
            {
                path = path.Remove(path.Length - 1);
            }
            int lastPathSep = path.LastIndexOf( kDirSeparator );
            if (lastPathSep >= 0)
            {
                return path.Substring(lastPathSep);
            }
            return path;
        }


        public static bool validatePathSegmentOrFileName(string pathOrFileName, MessageBoxMessage errorMessage)
        {
            // The char? result is boxed, so a null here means no illegal character was found.
            ValueType foundIllegalChar = findAnyIllegalPathOrFileNameChar(pathOrFileName);
            if (foundIllegalChar != null)
            {
                if (errorMessage != null)
                {
                    // The box text is the offending character preceded by a space. errorMessage is
                    // optional, and validation still fails without it.
                    errorMessage.showErrorBox(" " + foundIllegalChar);
                }
                return false;
            }
            return true;
        }


        public static bool isUserAllowedToReadFrom(string fileFullPath)
        {
            return Module1.TryOpenFile(fileFullPath, FileAccess.Read);
        }


        public static bool isUserAllowedToWriteTo(string fileFullPath)
        {
            return Module1.TryOpenFile(fileFullPath, FileAccess.Write);
        }


        public static bool isUserAllowedToReadWriteOf(string fileFullPath)
        {
            return Module1.TryOpenFile(fileFullPath, FileAccess.ReadWrite);
        }


        /// <summary>
        /// Any exception, including a missing folder, yields false. True only means the folder's
        /// access control list could be read.
        /// </summary>
        public static bool isUserAllowedToAccessFolder(string folderPath)
        {
            try
            {
                return Directory.GetAccessControl(folderPath) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <returns>Exception if ... some error should be shown to UI or null if writing is ok.</returns>
        public static Exception isUserAllowedToWriteFileToFolder(string folderPath)
        {
            Exception excResult = null;
            // folderPath may lack a trailing separator; one is added before the test file name.
            string testWriteFullPathName = withDirSeparator(folderPath) + kPermissionTestFile;
            StreamWriter sw = null;
            bool bTestFileExisted = File.Exists(testWriteFullPathName);

            try
            {
                if (bTestFileExisted)
                {
                    // Keep the existing file untouched; only check that it can be opened for writing.
                    using (new FileStream(testWriteFullPathName, FileMode.Open, FileAccess.Write)) { }
                }
                else
                {
                    // Test whether can create files in folder, in the first place.
                    // Already supplies an error message in case that this doesn't work.
                    using (sw = new StreamWriter(new FileStream(testWriteFullPathName, FileMode.CreateNew, FileAccess.Write)))
                    {
                        sw.WriteLine("This is Capture's recording root folder for images and videos.");
                        sw.Flush(); sw.Close();
                    }
                }
            }
            catch (Exception exc)
            {
                // The test file name is removed so the message reads as a problem with the folder.
                excResult = new Exception(exc.Message.Replace(kPermissionTestFile, ""));
            }
            finally
            {
                try
                {
                    // sw is assigned only once both streams opened, so the file is deleted only
                    // when this call created it, and never when it already existed.
                    if (sw != null)
                    {
                        File.Delete(testWriteFullPathName);
                    }
                }
                catch (Exception) { }
            }

            return excResult;
        }


        public static string removePermissionTestFilename(string fullPathName)
        {
            return fullPathName.Replace(kPermissionTestFile, "");
        }

        // -------------------------------------------------------------
        private string getTimestamp(DateTime dt, string format)
        {
            return dt.ToString(format);
        }


        /**
         * Build a time stamp that includes the tag at the end,
         * if possible
         */
        private string getTimedAndTaggedFolderPart(DateTime dt)
        {
            // Order is timestamp, then tag, then user ID. Example: format "HH" at hour 9, tag
            // "cam", user "x/y" gives "09_cam_x_y\" when both flags are set.
            string timedAndTaggedFolderPart = dt.ToString(_folderTimeFormat); // Such as yyyy.MM.dd_mm.HH, that is, day + hour as folder hierarchy, or
                                                                              // only day, or day + hour + minute, etc.
            if (_bTagsInFolderNames && !String.IsNullOrEmpty(_tag))
            {
                timedAndTaggedFolderPart += kTagSeparator + _tag;
            }
            if (_bUserIdInFolderNames && !String.IsNullOrEmpty(_pathValidUserID))
            {
                timedAndTaggedFolderPart += kTagSeparator + _pathValidUserID;
            }
            return withDirSeparator(timedAndTaggedFolderPart);
        }


        /**
         * Build a time stamp that includes the tag at the end,
         * if possible
         */
        private string getTimedAndTaggedFilename( DateTime dt )
        {
            // No trailing separator here; getNewFilename appends the extension.
            string timedAndTaggedFileName = dt.ToString(_fileTimeFormat); // Such as time.mmm as standard filename excluding the folder part.
            if (_bTagsInFileNames && !String.IsNullOrEmpty(_tag))
            {
                timedAndTaggedFileName += kTagSeparator + _tag;
            }
            if (_bUserIdInFileNames && !String.IsNullOrEmpty(_fileValidUserID))
            {
                timedAndTaggedFileName += kTagSeparator + _fileValidUserID;
            }
            return timedAndTaggedFileName;
        }


        /**
         * Handle null strings that otherwise trim() wouldn't be able to grapple with.
         */
        private string trim(string str)
        {
            // Null passes through so unset settings do not throw.
            return (str != null) ? str.Trim() : str;

        }

        private string createNonExistingFolder(string folder)
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        /// <summary>
        /// Besides returning it, this also writes _pathValidUserID. A whitespace-only ID becomes
        /// "", which keeps a lone "_" out of folder names. Example: "x|y/z" gives "x_y_z".
        /// </summary>
        private string getPathValidUserID(string userID)
        {
            if (!String.IsNullOrWhiteSpace(userID))
            {
                char[] pathChars = Path.GetInvalidPathChars();

                _pathValidUserID = replaceInvalidChars(userID, pathChars, kInvalidCharReplacement);
                _pathValidUserID = _pathValidUserID.Replace(kInvalidPathSeparator, kInvalidCharReplacement);
            }
            else
            {
                _pathValidUserID = "";
            }

            return _pathValidUserID;
        }

        /// <summary>
        /// Same as getPathValidUserID but with the file-name character set, and it writes
        /// _fileValidUserID.
        /// </summary>
        private string getFileValidUserID(string userID)
        {
            if (!String.IsNullOrWhiteSpace(userID))
            {
                var fileNameChars = Path.GetInvalidFileNameChars();

                _fileValidUserID = replaceInvalidChars(userID, fileNameChars, kInvalidCharReplacement);
                _fileValidUserID = _fileValidUserID.Replace(kInvalidPathSeparator, kInvalidCharReplacement);

            }
            else
            {
                _fileValidUserID = "";
            }

            return _fileValidUserID;
        }


        private string replaceInvalidChars(string value, char[] invalidChars, char replacement)
        {
            int i = 0;
            // The guard is needed because the do-while body would otherwise index an empty array.
            if ( 0 < invalidChars.Length)
            {
                do
                {
                    char replace = invalidChars[i];
                    value = value.Replace(replace, replacement);
                    i++;
                } while (i < invalidChars.Length);
            }

            return value;
        }
    }

}
