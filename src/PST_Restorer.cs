/*
 * Rebuilds a PST file from a directory tree of exported folder data using the Redemption RDO
 * library. RestorePST logs on a session, creates a fresh Recovered.pst as TargetpstStore, and then
 * walks the source tree. In each directory, every .DK_ExchData split file is mounted as a
 * temporary store. Its root items are copied into a folder named from the directory's
 * .DK_ExchSyncData file, and the store is then dismounted. Subdirectories recurse under the folder
 * just made, so the PST mirrors the directory nesting. Errors inside the walk are appended to
 * PST_Restorer.txt and the walk continues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Redemption;
using Dk_ExchangeObjects;


namespace PST_RestorerLogic
{
    public class PST_Restorer
    {
        string destPSTFile = "Recovered.pst";
        string sourcePath = string.Empty;
        bool ClearDeletedMessaged = false;

        string TempFolder = ".\\TEMP";
        string pst_Ext = ".DK_ExchData";

        /// <summary>
        /// This field is shared with the recursion, which saves it after each split file is copied.
        /// </summary>
        Redemption.IRDOPstStore TargetpstStore = null;

        public PST_Restorer(string SourcePath, bool clearDeletedMsgs)
        {
            sourcePath = SourcePath;
            ClearDeletedMessaged = clearDeletedMsgs; 
        }


        public void RestorePST()
        {

            try
            {
                // The delete is recursive; if the folder is missing it throws, and the empty catch
                // ignores that.
                Directory.Delete(TempFolder, true);
            }
            catch { }


            RDOSession curSession = new RDOSession();
            try
            {
                curSession.Logon();
            }
            catch
            {
                // This fallback runs only when the default profile logon throws.
                curSession.LogonExchangeMailbox("administrator", System.Environment.MachineName);
            }

            // The output is a relative path in the working directory, and deleting it first starts
            // the restore from a new file.
            if (File.Exists(destPSTFile))
                File.Delete(destPSTFile);



            TargetpstStore = curSession.Stores.AddPSTStore(destPSTFile);

            // RDO collections are 1-based, so the loop runs from 1 to Count inclusive.
            for (int i =1 ; i < curSession.Stores.Count + 1; i++)
            {
                Console.WriteLine(curSession.Stores[i].Name);
            }

           


            RecursiveRestoreFoldersToPst(sourcePath, TargetpstStore.IPMRootFolder, curSession);

            TargetpstStore.Save();

            TargetpstStore.Remove();

            curSession.Logoff();
        }

        private void RecursiveRestoreFoldersToPst(string sourcePath, Redemption.RDOFolder root, Redemption.RDOSession curSession)
        {
            DirectoryInfo curDir = new DirectoryInfo(sourcePath);
            // This stays null when this directory yields no folder, and its subdirectories then
            // nest under root instead.
            RDOFolder destFolder = null;

            try
            {

                // Every split file in a directory reads the same sync file, so all of them copy
                // into a folder of the same name.
                FileInfo[] pstFiles = curDir.GetFiles("*" + this.pst_Ext);
                for (int x = 0; x < pstFiles.Length; x++) //need to process each pst split file
                {
                    FileInfo curFile = pstFiles[x];
                    Redemption.IRDOPstStore pstStore = curSession.Stores.AddPSTStore(curFile.FullName);
                    try
                    {
                        FileInfo[] syncDataFiles = curDir.GetFiles("*.DK_ExchSyncData");
                        // If the directory has no .DK_ExchSyncData file, indexing [0] throws, which
                        // the outer catch logs; its subfolders are still restored, under the current parent.
                        Dk_ExchangeObjects.Dk_ExchangeObjects.FolderData curFolderData = new Dk_ExchangeObjects.Dk_ExchangeObjects.FolderData(syncDataFiles[0].FullName);
                        curFolderData.Desrialize();
                        string DestFolderName = curFolderData.DataFullName;
                        // For example, "C:\\Export\\Inbox.DK_ExchSyncData" becomes
                        // "Inbox.DK_ExchSyncData" and then "Inbox". With no backslash, LastIndexOf
                        // returns -1 and Substring(0) keeps the whole string.
                        DestFolderName = DestFolderName.Substring(DestFolderName.LastIndexOf('\\') + 1);
                        DestFolderName = DestFolderName.Replace(".DK_ExchSyncData", "");


                        try
                        {
                            destFolder = root.Folders.Add(DestFolderName);
                        }
                        catch(Exception ex)
                        {
                            WriteToLog("Error in adding new folder name, will try to get exisitng...");
                            WriteToLog(ex.Message);
                            // Falls back to an exact, case-sensitive name match among root's
                            // direct children.
                            foreach (RDOFolder folder in root.Folders)
                            {
                                if (folder.Name == DestFolderName)
                                {
                                    destFolder = folder;
                                    break;
                                }
                            }

                            if (destFolder == null)
                                throw new Exception("Error getting exising folder : " + DestFolderName);
                        }

                        for (int i = 1; i < pstStore.IPMRootFolder.Items.Count + 1; i++)
                        {
                            Redemption.RDOMail Mail = pstStore.IPMRootFolder.Items[i];
                            // A class containing "note" in any case, such as IPM.Note, is treated
                            // as a wrapper. Only its embedded items are copied, and the wrapper
                            // itself never reaches destFolder.
                            if (Mail.MessageClass.ToLower().Contains("note")) //we have an embeded appointment
                            {

                                for (int a = 1; a < Mail.Attachments.Count + 1; a++)
                                {

                                    Redemption.RDOAttachment curAttach = Mail.Attachments[a];
                                    // Attachments that are not embedded items are skipped.
                                    if (curAttach.Type == rdoAttachmentType.olEmbeddeditem)
                                    {
                                        Redemption.RDOMail embededMail = curAttach.EmbeddedMsg;
                                        embededMail.CopyTo(destFolder);
                                    }

                                }
                                Mail.MessageClass = "IPM.Appointment";

                            }
                            else
                            {
                                Mail.CopyTo(destFolder);
                            }


                        }

                        // Saving after each split file keeps copies already made even if a later
                        // file fails.
                        TargetpstStore.Save();
                    }
                    finally
                    {
                        // Runs even if copying throws, so each split store is dismounted before
                        // the next is mounted or the error is logged.
                        pstStore.Remove();
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLog("Error Restoring : " + sourcePath);
                WriteToLog(ex.Message);
            }



            try
            {
                DirectoryInfo[] subDirs = curDir.GetDirectories();

                for (int subDir = 0; subDir < subDirs.Length; subDir++)
                {
                    DirectoryInfo subFolder = subDirs[subDir];
                    // When this level produced no folder, children go under the same parent, which
                    // flattens that level.
                    if (destFolder == null)
                        RecursiveRestoreFoldersToPst(subFolder.FullName, root, curSession);
                    else
                        RecursiveRestoreFoldersToPst(subFolder.FullName, destFolder, curSession);
                }




            }
            catch (Exception ex)
            {
                WriteToLog("Error Restoring SubFolder: " + sourcePath);
                WriteToLog(ex.Message);
            }
        }


        /// <summary>
        /// Opens, appends and closes PST_Restorer.txt in the working directory for every message.
        /// Write failures are swallowed, so logging cannot stop the restore.
        /// </summary>
        static void WriteToLog(string msg)
        {


            try
            {
                using (StreamWriter sw = new StreamWriter("PST_Restorer.txt", true, System.Text.Encoding.Unicode))
                {
                    sw.WriteLine(msg);
                }
            }
            catch { }

        }
    }
}
