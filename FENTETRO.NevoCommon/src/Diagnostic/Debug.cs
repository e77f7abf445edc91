/*
 * Keeps one lazily created log writer per process. Each message goes to an attached IDebugger, to
 * the Android log under DebugTag, and to a timestamped text file. The static write methods fetch
 * the instance through the singleton getter, which builds it under a lock from the current path
 * and flush interval; SetLogFilePath and Close drop it, so the next write builds a new one. The
 * file is opened for append on the first write, flushed every FlushInterval writes, and rotated
 * into numbered copies once a flush finds it at the size limit. File errors are caught and
 * reported to the Android log instead of being thrown.
 */
using System;
using System.Text;
using System.IO;

using Android.Util;

namespace FENTETRO.NevoCommon.Diagnostic
{
    public class Debug
    {
        /// <summary>
        /// Initial value of DebugTag, the tag every Android log entry uses until the DebugTag
        /// setter replaces it.
        /// </summary>
        public const string DEBUGTAG = "FENTETRO.NevoSmart";
        public const int DefaultFlushInterval = 10;
        public const string DefaultLogFileDirectory = ".";
        public const string DefaultLogFileName = "FentetroLog.txt";
        /// <summary>
        /// 1024 × 1024 = 1,048,576 bytes. A file that reaches this size is rotated at the next size
        /// check, so it can grow past the limit by up to one flush interval of writes.
        /// </summary>
        public const int DefaultMaximumFileSize = 1024 * 1024;

        /// <summary>
        /// Sets the highest numbered suffix that archiveIfTooLarge works with when renaming old
        /// logs.
        /// </summary>
        const int MaxLogFiles = 10;

        /// <summary>
        /// Hex digit strings indexed by nibble value: the byte 0x3C gives "3" from its high nibble
        /// and "C" from its low nibble.
        /// </summary>
        static readonly string[] HEXDATA = {"0", "1", "2", "3", "4", "5", "6", "7", 
                                      "8", "9", "A", "B", "C", "D", "E", "F"};

        static Debug _singleton;
        static object _singletonConstructionLock = new object();
        static int _invalidSingletonIncurredCount;
        static string _singletonLogFilePath;
        static int _staticFlushInterval;

        /// <summary>
        /// Optional extra sink set through AttachDebugger. It receives the raw message, without the
        /// timestamp prefix.
        /// </summary>
        static FENTETRO.NevoCommon.Interfaces.IDebugger _debugger = null;	
        static string _DebugTag = DEBUGTAG;

        /// <summary>
        /// Set by close(). While it is true, writeLine returns at once; archiveIfTooLarge clears it
        /// again after its own close so logging continues into the fresh file.
        /// </summary>
        bool _disposed;
        FileStream _fileStream;
        int _flushInterval;
        bool _isValid;
        long _maximumFileSize = DefaultMaximumFileSize;
        string _logFilePath;
        StreamWriter _streamWriter;
        int _writeCount;
        int _writeCountAtLastFlush;
        
        /// <summary>
        /// Guards the stream fields. writeLine calls open and archiveIfTooLarge while holding it,
        /// and this works because a C# lock can be re-entered by the thread that holds it.
        /// </summary>
        object _writeLock = new object();

        /// <summary>
        /// The default log path is FentetroLog.txt in the user's Personal folder, flushed every 10
        /// writes.
        /// </summary>
        static Debug()
        {
            _singletonLogFilePath = Path.Combine(System.Environment.GetFolderPath
                                          (Environment.SpecialFolder.Personal), DefaultLogFileName);
            _staticFlushInterval = DefaultFlushInterval;
        }

        /// <summary>
        /// Does not open the file, but first rotates an existing file that is already over the size
        /// limit. An exception leaves _isValid false, so the singleton getter discards this
        /// instance.
        /// </summary>
        Debug(string logFilePath, int flushInterval)
        {
            try
            {
                _logFilePath = logFilePath;
                archiveIfTooLarge(_maximumFileSize);
                _flushInterval = flushInterval;
                _isValid = true;
            }
            catch (Exception)
            {
                try
                {
                // dispose
                    if (_streamWriter != null)
                        _streamWriter.Close();

                    if (_fileStream != null)
                        _fileStream.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        int FlushInterval
        {
            get
            {
                return _flushInterval;
            }
            set
            {
                _flushInterval = value;
            }
        }

        bool IsValid
        {
            get
            {
                return _isValid;
            }
        }

        /// <summary>
        /// Creates the instance on first use when a log path is set. It returns null when no path
        /// is set or when the instance is invalid.
        /// </summary>
        static Debug singleton
        {
            get
            {
                Debug inst = null;
                lock (_singletonConstructionLock)
                {
                    if (_singleton == null)
                    {
                        if (_singletonLogFilePath != null)
                            _singleton = new Debug(_singletonLogFilePath, _staticFlushInterval);
                    }

                    if (_singleton != null)
                    {
                        if (_singleton.IsValid)
                        {
                            inst = _singleton;
                        }
                        else
                        {
                            // The invalid instance is dropped and null is returned this time, so
                            // the next call tries to construct a new one.
                            if (++_invalidSingletonIncurredCount >= 0)
                            {
                                _singleton = null;
                                _invalidSingletonIncurredCount = 0;
                            }
                        }
                    }
                }
                return inst;
            }
        }

		public static FENTETRO.NevoCommon.Interfaces.IDebugger AttachDebugger
		{
			set
			{
                _debugger = value;
			}
		}
		
		public static string DebugTag 
		{
			get
			{
				return _DebugTag;
			}
			set
			{
				_DebugTag = value;
			}
		}
		
        /// <summary>
        /// Rotates the numbered copies up by one and renames the live file to name_1. For example,
        /// FentetroLog_3.txt becomes FentetroLog_4.txt. Any failure here is swallowed and logging
        /// carries on with the current file.
        /// </summary>
        void archiveIfTooLarge(long maxSize)
        {
            lock (_writeLock)
            {
                if (File.Exists(_logFilePath))
                {
                    FileInfo fileInfo = new FileInfo(_logFilePath);

                    // Files below the limit, and a missing file, are left untouched.
                    if (fileInfo.Length >= maxSize)
                    {
                        // The streams must be closed before the file can be moved. close() sets
                        // _disposed, which would stop writeLine, so it is reset at once.
                        close();
                        _disposed = false;

                        try
                        {
                            string dir = Path.GetDirectoryName(_logFilePath);
                            string name = Path.GetFileNameWithoutExtension(_logFilePath);
                            string ext = Path.GetExtension(_logFilePath);
                            string target = Path.Combine(dir, name + "_" + (MaxLogFiles - 1).ToString() + ext);

                            if (File.Exists(target))
                                File.Delete(target);

                            // move the rest back
                            for (int i = MaxLogFiles; i >= 1; i--)
                            {
                                target = Path.Combine(dir, name + "_" + i.ToString() + ext);
                                if (File.Exists(target))
                                {
                                    File.Move(target, Path.Combine(dir, name + "_" + (i + 1).ToString() + ext));
                                }
                            }

                            target = Path.Combine(dir, name + "_1" + ext);
                            // After the move, _streamWriter is null, so the next writeLine opens a
                            // new empty file at the original path.
                            fileInfo.MoveTo(target);
                            return;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Nulls both streams after closing them, so a later write reopens the file through open().
        /// Errors while closing are ignored.
        /// </summary>
        void close()
        {
            lock (_writeLock)
            {
                _disposed = true;
                try
                {
                    if (_streamWriter != null)
                    {
                        _streamWriter.Close();
                        _streamWriter = null;
                    }

                    if (_fileStream != null)
                    {
                        _fileStream.Close();
                        _fileStream = null;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        void open()
        {
            lock (_writeLock)
            {
                try
                {	
					string tempPath = Path.GetFullPath(_logFilePath);
                    // Appends to the existing content. FileShare.Read lets other readers open the
                    // log while it is being written.
                    _fileStream = File.Open(_logFilePath, FileMode.Append, FileAccess.Write, FileShare.Read);
                    _streamWriter = new StreamWriter(_fileStream);
					return;
                }
                catch (Exception)
                {
                    // On failure, the path switches to a new name in the same directory, the
                    // default file name followed by "_" and the tick count, with no extension. The
                    // writer stays null, so this message is lost and the next write tries the new
                    // path.
                    string dir = Path.GetDirectoryName(_logFilePath);
                    string name = DefaultLogFileName;
                    _logFilePath = Path.Combine(dir, name + "_" + Environment.TickCount);
					return;
                }
            }
        }

        void writeLine(string message)
        {
			
			if(_disposed)
			{
				return;
			}
				
			
            lock (_writeLock)
            {
                DateTime now = System.DateTime.Now;

                // Built from the current culture's short date and long time formats.
                string prefix = now.ToShortDateString() + " " + now.ToLongTimeString();

				// The debugger and the Android log get the message without the prefix; only the
				// file gets the timestamp and CRLF ending.
				if(_debugger != null)
				{
				    _debugger.WriteLine(message);
				}
				
				
				Log.Debug(DebugTag, message);
				
                message = prefix + " : " + message + "\r\n";

                try
                {
	                if (_streamWriter == null)
    	                open();
	
	                if (_streamWriter != null)
	                {
                        _streamWriter.Write(message);
                        _writeCount++;

                        // With an interval of 10, flushes happen after writes 10, 20, 30 and so
                        // on, and an interval of 0 or less flushes on every write. The file size
                        // is checked only at these flushes.
                        if ((_writeCount - _writeCountAtLastFlush) >= _flushInterval)
                        {
                            _streamWriter.Flush();
                            _writeCountAtLastFlush = _writeCount;

                        // don't check for archive for every attempt (performance)
                            archiveIfTooLarge(_maximumFileSize);
                        }

                        if (_writeCount < _writeCountAtLastFlush)	// writeCount just reset
                            _writeCountAtLastFlush = 0;
	                }
	
					return;
				}
				catch (Exception ex)
				{
				Log.Error(DebugTag, ex.ToString());
                return;
				}
			}
        }

        /// <summary>
        /// A string context is written as is ("Net" gives "Net : message"); any other object
        /// contributes its type's full name. A null context adds no prefix.
        /// </summary>
        void writeLine(object context, string message)
        {
            StringBuilder sb = new StringBuilder();

            if (context != null)
            {
                if (context is string)
                    sb.Append(context.ToString() + " : ");
                else
                    sb.Append(context.GetType().FullName + " : ");
            }

            sb.Append(message);

            writeLine(sb.ToString());
        }

        /// <summary>
        /// Drops the instance; the next write creates a new one as long as a log path is still set.
        /// </summary>
        public static void Close()
        {
            lock (_singletonConstructionLock)
            {
                if (_singleton != null)
                {
                    _singleton.close();
                    _singleton = null;
                }
            }
        }

        public static void DebugWriteLine(string message)
        {
        }

        /// <summary>
        /// Stores the value for instances created later and applies it to the current one. Reading
        /// the singleton here can create the instance.
        /// </summary>
        public static void SetFlushInterval(int flushInterval)
        {
            _staticFlushInterval = flushInterval;

            Debug inst = Debug.singleton;
            if (inst != null)
                inst.FlushInterval = flushInterval;
        }

        /// <summary>
        /// A null or empty path prevents any instance from being created, so every write does
        /// nothing until a path is set again.
        /// </summary>
        public static void SetLogFilePath(string path)
        {
            Debug.Close();

            if (!String.IsNullOrEmpty(path))
                _singletonLogFilePath = path;
            else
                _singletonLogFilePath = null;
        }

        /// <summary>
        /// Does nothing while no valid instance can be obtained.
        /// </summary>
        public static void WriteLine(string message)
        {
            Debug inst = Debug.singleton;
            if (inst != null)
                inst.writeLine(message);
        }

        /// <summary>
        /// The log is written line by line, so the message becomes one line, as with WriteLine.
        /// </summary>
        public static void Write(string message)
        {
            WriteLine(message);
        }

        /// <summary>
        /// Appends each byte as "0x" plus two uppercase hex digits and a space, with a line break
        /// after every tenth byte. Message "rx" with bytes 0x0A and 0xFF gives "rx 0x0A 0xFF ".
        /// </summary>
        public static void WriteLine(string message, byte[] bytesArray)
        {
            Debug inst = Debug.singleton;
            if (inst != null)
            {
                int cnt = 0;
                StringBuilder sb = new StringBuilder();
                sb.Append(message);
                sb.Append(" ");

                if (bytesArray != null)
                {
                    foreach (byte data in bytesArray)
                    {
                        sb.Append("0x");
                        sb.Append(HEXDATA[(data >> 4) & 0x000F]);
                        sb.Append(HEXDATA[data & 0x000F]);
                        sb.Append(" ");
                        cnt++;
                        if (cnt >= 10)
                        {
                            cnt = 0;
                            sb.Append(Environment.NewLine);
                        }
                    }
                }

                inst.writeLine(sb.ToString());
            }
        }

        public static void WriteLine(object context, string message)
        {
            Debug inst = Debug.singleton;
            if (inst != null)
                inst.writeLine(context, message);
        }
    }
}
