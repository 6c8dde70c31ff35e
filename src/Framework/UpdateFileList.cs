/*
 * Data shapes for an update file list: per-file entries with relative path, MD5 and size, kept in
 * a dictionary, plus the list's file name.
 */
using System;
using System.Collections.Generic;

namespace Framework
{
    [Serializable]
    public class UpdateFileInfo
    {
        public string relaPath;
        public string md5;
        public long size;
    }

    public class UpdateFileList : SerializeJson
    {
        public const string UPDATE_FILE_NAME = "files.txt";
        public Dictionary<string, UpdateFileInfo> dict = 
            new Dictionary<string, UpdateFileInfo>();
    }
}
