/*
 * Fetches a bzip2-compressed DLL from the address in uri into a given folder and unpacks it beside
 * the download. download blocks until done, while downloadAsync works through WebClient events and
 * raises DownloadCompleted or DownloadFailed. Both set saveDir and savePath, which decompress
 * later reads, and both treat an existing unpacked file as success without any network access. The
 * unpacked name is the downloaded name minus its last extension, so a name ending .dll.bz2 becomes
 * .dll.
 */
using System;
using System.Net;
using System.IO;
using System.ComponentModel;

namespace GartaVia {
    class DownloadH264 {

        //ダウンロード先
        public string uri = "http://ciscobinary.openh264.org/openh264-1.6.0-win32msvc.dll.bz2";

        //クライアント
        private WebClient downloadClient = null;

        //完了時発火
        public event EventHandler DownloadCompleted;

        //失敗時発火
        public event EventHandler DownloadFailed;

        //保存先
        private string saveDir, savePath;

        //非同期ダウンロード
        public void downloadAsync(string path)
        {
            Uri tUri = new Uri(uri);             
            
            // saveDir and savePath are shared with the completion handler and decompress, so a
            // second call before an async transfer finishes changes where that transfer is
            // unpacked.
            saveDir = path; 
            savePath = path + "\\" + Path.GetFileName(tUri.LocalPath);

            //既にDLしたファイルが存在すれば完了を返す
            if (System.IO.File.Exists(saveDir + "\\" + System.IO.Path.GetFileNameWithoutExtension(savePath)))
            {
                // Raised synchronously with null event args, so a subscriber must be attached
                // before calling.
                DownloadCompleted(this, null);
                return;
            }

            // The WebClient and its handlers are created once and reused, so repeated calls don't
            // attach the handlers twice.
            if (this.downloadClient == null)
            {
                this.downloadClient = new WebClient();
                this.downloadClient.DownloadProgressChanged += downloadClient_DownloadProgressChanged;
                this.downloadClient.DownloadFileCompleted += downloadClient_DownloadFileCompleted;
            }

            // Returns at once; the outcome arrives in downloadClient_DownloadFileCompleted.
            this.downloadClient.DownloadFileAsync(tUri, savePath);
        }

        /// <summary>
        /// Blocking variant that reports only through its return value: false when the transfer
        /// throws or unpacking fails, true otherwise.
        /// </summary>
        public bool download(string path)
        {
            Uri tUri = new Uri(uri);

            saveDir = path;
            savePath = path + "\\" + Path.GetFileName(tUri.LocalPath);

            //既にDLしたファイルが存在すれば完了を返す
            if (System.IO.File.Exists(saveDir + "\\" + System.IO.Path.GetFileNameWithoutExtension(savePath)))
            {
                return true;
            }

            if (this.downloadClient == null)
            {
                this.downloadClient = new WebClient();
            }

            try
            {
                this.downloadClient.DownloadFile(tUri, savePath);
            }catch(Exception)
            {
                return false;
            }

            if (!decompress())
            {
                return false;
            }

            return true;           
        }

        public void cancel()
        {
            // Needs downloadClient to exist already, which happens only after a call that reached
            // the transfer step. A cancelled async transfer then completes with Cancelled set,
            // which raises DownloadFailed.
            this.downloadClient.CancelAsync();
        }

        //進捗状況
        private void downloadClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            System.Console.WriteLine("{0}% ({1}byte 中 {2}byte) ダウンロードが終了しました。",
                e.ProgressPercentage,
                e.TotalBytesToReceive,
                e.BytesReceived);
        }

        //ダウンロード完了
        private void downloadClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Cancellation and errors both raise DownloadFailed with the original args. Only a
            // clean transfer is unpacked, and an unpack failure also ends in DownloadFailed.
            if (e.Cancelled == true)
            {
                System.Console.WriteLine("キャンセルされました。");
                this.DownloadFailed(this, e);
            }
            else if (e.Error != null)
            {
                System.Console.WriteLine("エラー:{0}", e.Error.Message);
                this.DownloadFailed(this, e);
            }
            else
            {
                
                System.Console.WriteLine("ダウンロードが完了しました。");

                if (!decompress())
                {
                    this.DownloadFailed(this, e);
                    return;
                }

                //ダウンロード完了
                this.DownloadCompleted(this, e);
            }
        }

        //解凍
        private bool decompress()
        {
            FileInfo compressedFileInfo = new FileInfo(savePath);
            string decompressedPath = saveDir + "\\" + System.IO.Path.GetFileNameWithoutExtension(savePath);
            using (System.IO.FileStream srcStream = compressedFileInfo.OpenRead())
            {
                using (System.IO.FileStream dstStream = System.IO.File.Create(decompressedPath))
                {
                    try
                    {
                        // isStreamOwner true makes Decompress close both streams itself; the
                        // enclosing using blocks then dispose streams that are already closed.
                        ICSharpCode.SharpZipLib.BZip2.BZip2.Decompress(srcStream, dstStream, true);
                    }
                    catch (System.Exception)
                    {
                        //壊れた出力はDL済みと見なされないよう消す
                        dstStream.Close();
                        System.IO.File.Delete(decompressedPath);
                        return false;
                    }
                }
            }

            //解答成功したら圧縮ファイルを消す
            System.IO.File.Delete(savePath);

            return true;
        }
    }
}
