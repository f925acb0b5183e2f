/*
 * Checks a web endpoint for a newer program version and downloads the file it announces to a local
 * path, reporting through three events. CheckForUpdate runs a BackgroundWorker that reads XML from
 * the endpoint, with the version and program name in the query string. Its completion handler
 * stores the parsed UPDATEINFO and raises OnUpdateInfo. DownloadUpdateFile then fetches
 * UpdateInfo.filename with a fresh WebClient, forwarding progress and, when it finishes, setting
 * filedownloaded and raising OnDownloadComplete. The UpdateInfo field is shared state, so the
 * check or SetUpdateInfo has to fill it before a download can find its source.
 */
using System;
using System.IO;
using System.Xml;
using System.Net;
using System.ComponentModel;
using System.Net.Cache;

namespace Alsalio.Update
{
    class ProgramUpdate
    {      
        public delegate void OnUpdateInfoHandler(UPDATEINFO uinfo);
        public delegate void OnDownloadCompleteHandler(UPDATEINFO uinfo);
        /// <summary>
        /// Percentage runs 0 to 100, and bytestotal comes from the WebClient event; the zero call
        /// made at download start passes 0 for all three.
        /// </summary>
        public delegate void OnDownloadProgressHandler(int percentage, long bytesreceived, long bytestotal);

        public event OnUpdateInfoHandler OnUpdateInfo;
        public event OnDownloadCompleteHandler OnDownloadComplete;
        public event OnDownloadProgressHandler OnDownloadProgress;



        /// <summary>
        /// Base address of the update endpoint; GetUpdateInfo_DoWork appends the query string to
        /// it.
        /// </summary>
        private string PHPUpdateFile;
        /// <summary>
        /// Local path the download writes to, and the file deleted when a download fails or is
        /// cancelled.
        /// </summary>
        string SaveDestination;
        
       
        string ProgramVersion;
        string ProgramName;

        /// <summary>
        /// Null whenever no download client exists; each download gets a new instance.
        /// </summary>
        private WebClient wcDownloadFile;
        private UPDATEINFO UpdateInfo;

        /// <summary>
        /// Last percentage reported by the WebClient; DownloadUpdateFile does not reset it.
        /// </summary>
        public int Progress
        {
            get;
            protected set;
        }


        BackgroundWorker GetUpdateInfo = new BackgroundWorker();

        public ProgramUpdate(string WebUpdateFile, string SaveFile, string Version, string programname)
        {            
            PHPUpdateFile = WebUpdateFile;
            SaveDestination = SaveFile;         
            ProgramVersion = Version;
            ProgramName = programname;
            UpdateInfo = new UPDATEINFO(true);
            GetUpdateInfo.DoWork += new DoWorkEventHandler(GetUpdateInfo_DoWork);
            GetUpdateInfo.WorkerReportsProgress = false;
            GetUpdateInfo.WorkerSupportsCancellation = false;
            GetUpdateInfo.RunWorkerCompleted += new RunWorkerCompletedEventHandler(GetUpdateInfo_RunWorkerCompleted);
        }


        /// <summary>
        /// Same teardown as Cancel, plus disposing the worker, so a download still running when the
        /// object is collected is stopped and its partial file removed.
        /// </summary>
        ~ProgramUpdate()
        {
            GetUpdateInfo.Dispose();
            if (wcDownloadFile != null && wcDownloadFile.IsBusy == true)
            {
                wcDownloadFile.CancelAsync();
                // Polls every 50 ms until the client stops; the null test guards against the
                // completion handler having already disposed and cleared the field.
                while (wcDownloadFile != null && wcDownloadFile.IsBusy == true) { System.Threading.Thread.Sleep(50); }
                if (wcDownloadFile != null)  {  wcDownloadFile.Dispose();  wcDownloadFile = null; }

                try  { File.Delete(SaveDestination);  }
                catch (Exception) { }              
            }
            else
            {
                if (wcDownloadFile != null) { wcDownloadFile.Dispose(); wcDownloadFile = null; }
            }
            
        }

        
        public void SetUpdateInfo(UPDATEINFO uinfo)
        {
            UpdateInfo = uinfo;
        }

        public void Cancel()
        {           
            // A running download is cancelled, awaited, disposed and its partial file deleted; an
            // idle client is only disposed.
            if (wcDownloadFile != null && wcDownloadFile.IsBusy == true)
            {
                wcDownloadFile.CancelAsync();
                while (wcDownloadFile != null && wcDownloadFile.IsBusy == true) {  System.Threading.Thread.Sleep(50);   }
                // Clearing the field makes the later completion event fail the sender check, so no
                // OnDownloadComplete is raised after Cancel.
                if (wcDownloadFile != null) { wcDownloadFile.Dispose(); wcDownloadFile = null; }

                try   {  File.Delete(SaveDestination);  }
                catch (Exception) {  }
            }
            else 
            {
                if (wcDownloadFile != null) 
                {
                    wcDownloadFile.Dispose();
                    wcDownloadFile = null; 
                }
            }
            
        }

        public bool IsBusy()
        {
            // True while either the update check or a download is still running.
            if (GetUpdateInfo.IsBusy == true ||   (wcDownloadFile != null && wcDownloadFile.IsBusy == true)  ) return true; else return false;
        }

        public bool IsDownloadComplete()
        {
            if (UpdateInfo.filedownloaded == true) return true; else return false;
        }

        public bool IsUpdateAvailable()
        {
            return UpdateInfo.Available;
        }

        public void DownloadUpdateFile()
        {
            // A call made while a download is running is ignored.
            if (wcDownloadFile == null || wcDownloadFile.IsBusy == false)
            {
                OnDownloadProgress?.Invoke(0, 0, 0);

                try
                {
                    if (wcDownloadFile != null) { wcDownloadFile.Dispose(); wcDownloadFile = null; }
                    wcDownloadFile = new WebClient();
                    // Reload bypasses any cached copy so the current server file is fetched.
                    wcDownloadFile.CachePolicy = new RequestCachePolicy(RequestCacheLevel.Reload);

                    wcDownloadFile.DownloadFileCompleted += wcDownloadFile_DownloadFileCompleted;
                    wcDownloadFile.DownloadProgressChanged += wcDownloadFile_DownloadProgressChanged;


                    // Throws if filename is empty or not a valid URI, which lands in the catch
                    // below.
                    wcDownloadFile.DownloadFileAsync(new Uri(UpdateInfo.filename), SaveDestination);
                }
                catch (Exception)
                {
                    if (wcDownloadFile != null) { wcDownloadFile.Dispose(); wcDownloadFile = null; }
                    // Reports failure to start with UpdateInfo unchanged, so filedownloaded keeps
                    // its earlier value.
                    OnDownloadComplete?.Invoke(UpdateInfo);
                }
            }
        }

        void wcDownloadFile_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Progress = e.ProgressPercentage;
            OnDownloadProgress?.Invoke(e.ProgressPercentage, e.BytesReceived, e.TotalBytesToReceive);
        }



        void wcDownloadFile_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {           
            // Ignores completions from clients that Cancel or a newer download has already
            // replaced.
            if (sender != wcDownloadFile) return;
            if (e.Cancelled == false && e.Error == null) UpdateInfo.filedownloaded = true;
            else
            {
                try
                {
                    File.Delete(SaveDestination);
                }
                catch (Exception)
                {


                }
                UpdateInfo.filedownloaded = false;
            }
            try
            {
                wcDownloadFile.Dispose(); wcDownloadFile = null;
            }
            catch (Exception)
            {
            }
            OnDownloadComplete?.Invoke(UpdateInfo);
        }

        public void CheckForUpdate()
        {
            // A second call while a check is running is ignored and raises no extra event.
            if (!GetUpdateInfo.IsBusy)
            {
                GetUpdateInfo.RunWorkerAsync();
            }
        }
        void GetUpdateInfo_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The cast is safe because DoWork catches every exception and always sets Result.
            UpdateInfo = (UPDATEINFO)e.Result;
            OnUpdateInfo?.Invoke(UpdateInfo);
        }

        void GetUpdateInfo_DoWork(object sender, DoWorkEventArgs e)
        {
            UPDATEINFO uinfo = new UPDATEINFO(true);



            XmlTextReader reader = null;
            try
            {                
                // A base address of "update.php" with version "1.2" and name "App" gives
                // "update.php?version=1.2&programname=App".
                reader = new XmlTextReader(PHPUpdateFile + "?version=" + ProgramVersion + "&programname="+ProgramName);
                reader.DtdProcessing = DtdProcessing.Ignore;
                // Each ReadElementContentAsString moves past its element, and every other branch
                // calls Read, so the loop always advances.
                while (!reader.EOF)
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
            
                            switch (reader.Name)
                            {
                                // Convert.ToBoolean accepts only "true" or "false" in any case; a
                                // value such as "1" throws and ends the whole check with an error.
                                case "UpdateAvailable":    uinfo.Available = System.Convert.ToBoolean(reader.ReadElementContentAsString());  break;
                                case "Version":  uinfo.Version = reader.ReadElementContentAsString();   break;
                                // Parsed with the current culture, so the date format must match
                                // the client's locale or the check fails.
                                case "Date": uinfo.Date = System.Convert.ToDateTime(reader.ReadElementContentAsString()); break;                                
                                case "UpdateFile":  uinfo.filename = reader.ReadElementContentAsString(); break;                               
                                case "Info": uinfo.Details = reader.ReadElementContentAsString(); break;
                                default: reader.Read(); break;
                            }
                            
                            break;
                        default: reader.Read(); break;
                    }
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                if (reader != null) reader.Close();
                // Discards any fields read before the failure, so only Error is filled.
                uinfo = new UPDATEINFO(true);
                uinfo.Error = ex.Message;
            }



            e.Result = uinfo;
        }
    }
}
