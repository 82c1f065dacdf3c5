/*
 * Writes timestamped lines to a log file in a set folder, named from a prefix plus the time init
 * ran, and prunes the oldest such files. init sets the path and name and enables logging only once
 * the folder exists. WriteLine filters some messages by SysPm flags, opens the file on first use,
 * prepends any text Write has buffered, and flushes. Write only buffers text for the next
 * WriteLine. Clean deletes files past a limit, and close releases the file so a later WriteLine
 * reopens and appends.
 */
using System;
using System.IO;
using System.Linq;
using DS60MUApp;

using System.Runtime.CompilerServices;


namespace Log
{
    public class LogCS
    {
        /// <summary>
        /// Opened lazily by WriteLine and nulled by close, so after close the next WriteLine
        /// reopens the same file.
        /// </summary>
        private FileStream       fs;
        private StreamWriter writer;
        private string strLogPath;
        private string strLogName;
        private string strLogHead;
        /// <summary>
        /// Set only when the folder exists or was created; WriteLine and Clean do nothing while it
        /// is false.
        /// </summary>
        private bool log_init_ok;

        /// <summary>
        /// Lines queued by Write, each already timestamped and ending in "\n"; emitted ahead of the
        /// next written line, then cleared.
        /// </summary>
        private string strLogMsg = "";

        public LogCS()
        {
        }

        //
        // ログ保存フォルダ、ログ名を設定する
        //　戻り値　なし
        //
        public void init(string strAppLogPath,  string strLogNameHead )
        {
            DateTime today = DateTime.Now;
            // Trailing backslash lets the file name be concatenated directly onto the folder.
            strLogPath                       = strAppLogPath+"\\";
            strLogHead                    = strLogNameHead;
            // Seconds precision means each init call normally starts a new file.
            strLogName = strLogNameHead + today.ToString("yyyy-MM-dd-HH-mm-ss") + ".log";

            try
            {
                if (!Directory.Exists( strLogPath ))
                {
                    Directory.CreateDirectory( strLogPath );
                }

                // A failing directory check or create is swallowed here, leaving logging silently
                // disabled.
                this.log_init_ok = true;
            }
            catch (Exception ex)
            {
            }
        }

        //
        // ログファイルを閉めて、終了処理
        //　戻り値　なし
        //
        public void close()
        {
            if (writer != null)
            {
                // Closing the writer first flushes its buffer into the stream before the stream is
                // disposed.
                writer.Close();
                writer = null;
            }

            if (fs != null)
            {
                fs.Dispose();
                fs = null;
            }
        }

        //
        // 文字列をログファイルに書込む
        //　戻り値　なし
        //
        public void WriteLine( string message)
        {
            try{
                // With debug logging off, "D," messages are dropped, as are those with "PC" right
                // after the first " : ". A message too short for a Substring throws, the catch
                // swallows it, and the message is written.
                if( !SysPm.bDBGLog ){
                    if( message.Substring(0,2) == "D," )return;                 // PCツールデバック用ログは非保存
                    int nget    = message.IndexOf(" : ");
                    if( nget >0 && message.Substring(nget+3,2)=="PC")return;    // Nodeから非無線中継のPCツールの場合はKeep-Aliveは非保存
                }else{
                    // With debug logging on, only messages with "PC" after " : " and "CHK" eight
                    // characters after that are dropped.
                    if( SysPm.bNoLogKeepAlive )
                    {
                        int nget    = message.IndexOf(" : ");
                        if( nget >0 
                            && message.Substring(nget+3,2)=="PC"
                            && message.Substring(nget+11,3)=="CHK")return;         // PCツールバージョンデバック中の非無線中継のPCツールの場合のKeepAliveは非保存
                    }
                }
            }catch
            {
            }
            
            // Locking the type object serializes every LogCS instance, so the buffer and stream
            // are never used concurrently.
            lock (typeof(LogCS))
            {
                try
                {
                    if ( this.log_init_ok )
                    {
                        DateTime   logger = DateTime.Now;

                        if ( writer == null )
                        {
                            // The writer emits the byte-order mark only when the stream starts at
                            // position 0, so an appended file gets none.
                            System.Text.Encoding uTF8 =new System.Text.UTF8Encoding( true );
                            this.fs        = new FileStream(strLogPath + strLogName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
                            // OpenOrCreate does not truncate; moving to the end makes a reopened
                            // file append.
                            this.fs.Position = this.fs.Length;
                            this.writer    = new StreamWriter(this.fs, uTF8);
                        }
                        writer.WriteLine( this.strLogMsg+logger.ToString("yyyy/MM/dd HH:mm:ss.fff") + ", " + message );

                        // Reached only if the write succeeded, so a failed write keeps the
                        // buffered text for the next call.
                        this.strLogMsg    ="";                              // 出力済み

                        // Flushing each line keeps the file current even if close is never called.
                        writer.Flush();
                    }

                    return;
                }
                catch
                {
                    return;
                }
            }
        }
        //
        // 文字列をログファイルに書込む
        //　戻り値　なし
        //
        public void Write( string message)
        {
            try{
                if( !SysPm.bDBGLog ){
                    if( message.Substring(0,2) == "D," )return;                 // PCツールデバック用ログは非保存
                    int nget    = message.IndexOf(" : ");
                    if( nget >0 && message.Substring(nget+3,2)=="PC")return;    // Nodeから非無線中継のPCツールの場合は Keep-Aliveは非保存
                }else{
                    if( SysPm.bNoLogKeepAlive )
                    {
                        int nget    = message.IndexOf(" : ");
                        if( nget >0 
                            && message.Substring(nget+3,2)=="PC"
                            && message.Substring(nget+11,3)=="CHK")return;         // PCツールバージョンデバック中の非無線中継のPCツールの場合のKeepAliveは非保存
                    }
                }
            }catch
            {
            }
            lock (typeof(LogCS))
            {
                try
                {
                    DateTime   logger = DateTime.Now;
                    // No log_init_ok check here: text keeps piling up until a WriteLine actually
                    // writes.
                    this.strLogMsg    = this.strLogMsg + logger.ToString("yyyy/MM/dd HH:mm:ss.fff") + ", " + message+"\n";

                    return;
                }
                catch
                {
                    return;
                }
            }
        }
        //
        // ログファイル数が多すぎる場合は古いファイルを削除する
        //　戻り値　なし
        //
        public void Clean( int LogMaxNum )
        {
            if ( this.log_init_ok )
            {
                // Counts prefix*.log in the folder and its subfolders and deletes the oldest by
                // creation time until the count is at most LogMaxNum; e.g. 12 files with a limit
                // of 10 take two deletions. The WriteLine after a deletion may itself create the
                // current file, adding one to the count.
                while ( strLogPath != null)
                {
                    int num     = Directory.GetFiles(strLogPath, strLogHead + "*.log", SearchOption.AllDirectories).Length;
                    if( num > LogMaxNum) {
                        // 古いファイルを削除
                        try{
                            // Picks the oldest file by creation time among the counted log files.
                            FileInfo oldLog   = Directory.GetFiles(this.strLogPath, strLogHead + "*.log", SearchOption.AllDirectories)
                                                    .Select(file => new FileInfo(file))
                                                    .OrderBy(fileInfo => fileInfo.CreationTime).FirstOrDefault();
                            if( oldLog!=null )
                            {
                                oldLog.Delete();
                                WriteLine("E,削除した一番古いlogファイルの名前: "+oldLog.Name);

                            }else {
                                break;
                            }
                        }
                        catch(Exception ex)
                        {
                            // Any failure ends the loop, so a file that cannot be deleted does not
                            // make it spin.
                            break;
                        }
                    }else {
                        break;
                    }
                }
            }
            return;
        }
    }
}
