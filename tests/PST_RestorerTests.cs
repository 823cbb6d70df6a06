/*
 * Runs the restorer end to end on backups built as XML files. Each test writes backup folders
 * under its own temp directory, restores them with work/out as the current directory, and then
 * reads Recovered.pst back as a compact outline of folders and item subjects. Backup folders must
 * be written before Restore runs, and the outline can only be read after it.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace PST_RestorerLogic.Tests
{
    // Every test that calls RestorePST stays in this class: it changes the current directory, and
    // xunit runs the tests of one class one after another.
    public class PST_RestorerTests
    {
        /// <summary>
        /// xunit builds a new class instance for each test, so each test gets a fresh temp
        /// directory and no backup files from another test.
        /// </summary>
        string work = Directory.CreateTempSubdirectory().FullName;

        // Writes a folder of the backup: a data file holding these items and, when syncName is given,
        // the folder's sync record.
        string AddBackupFolder(string path, string dataName, string syncName, string items)
        {
            string dir = Path.Combine(work, path);
            Directory.CreateDirectory(dir);
            // The data file has the same shape as a stub store: a root folder named Top that holds
            // the items.
            File.WriteAllText(Path.Combine(dir, dataName + ".DK_ExchData"), "<folder name=\"Top\">" + items + "</folder>");
            if (syncName != null)
                File.WriteAllText(Path.Combine(dir, syncName + ".DK_ExchSyncData"), "<FolderData><DataFullName>C:\\b\\" + syncName + ".DK_ExchSyncData</DataFullName></FolderData>");
            return dir;
        }

        // Restores work/backup with work/out as the current folder; gives back what the console showed.
        string Restore()
        {
            string before = Directory.GetCurrentDirectory();
            // The current directory and console are saved first because the finally block restores
            // them, so even a restore that throws leaves them as they were.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(work, "out")).FullName);
            Console.SetOut(output);
            try
            {
                new PST_Restorer(Path.Combine(work, "backup"), false).RestorePST();
            }
            finally
            {
                Console.SetOut(console);
                Directory.SetCurrentDirectory(before);
            }
            return output.ToString();
        }

        // Folders as name[...] and items by subject, in the order the store holds them.
        static string Outline(XElement folder)
        {
            // The root's own name is left out. For example, a root holding folder Inbox with item
            // Hello gives "Inbox[Hello]".
            return string.Join(",", folder.Elements().Select(e => e.Name == "folder" ? e.Attribute("name").Value + "[" + Outline(e) + "]" : e.Attribute("subject").Value));
        }

        string RecoveredOutline()
        {
            return Outline(XElement.Load(Path.Combine(work, "out", "Recovered.pst")));
        }

        [Fact]
        public void RestorePST_CopiesItemsAndEmbeddedItemsOfNotesIntoTheFolderTree()
        {
            AddBackupFolder("backup/Inbox", "Inbox", "Inbox",
                "<item class=\"IPM.Post\" subject=\"Hello\" />" +
                "<item class=\"IPM.Note\" subject=\"Wrapper\"><attachment type=\"olByValue\" />" +
                "<attachment type=\"olEmbeddeditem\"><item class=\"IPM.Appointment\" subject=\"Standup\" /></attachment></item>");
            AddBackupFolder("backup/Inbox/Sub", "Sub", "Sub", "<item class=\"IPM.Contact\" subject=\"Card\" />");

            string console = Restore();

            Assert.Contains("Recovered.pst", console);
            Assert.Equal("Inbox[Hello,Standup,Sub[Card]]", RecoveredOutline());
        }

        [Fact]
        public void RestorePST_MergesDataFilesOfOneFolderAndLogsAFolderWithoutSyncRecord()
        {
            AddBackupFolder("backup/Mail", "A", "Mail", "<item class=\"IPM.Post\" subject=\"a\" />");
            AddBackupFolder("backup/Mail", "B", null, "<item class=\"IPM.Post\" subject=\"b\" />");
            // Broken has no sync record, so the restore log should name its path.
            string broken = AddBackupFolder("backup/Broken", "Lost", null, "<item class=\"IPM.Post\" subject=\"lost\" />");
            AddBackupFolder("backup/Broken/Child", "Child", "Child", "<item class=\"IPM.Post\" subject=\"child\" />");
            Directory.CreateDirectory(Path.Combine(work, "out"));
            // Recovered.pst already exists and holds folder Old, but the expected outlines have no
            // Old.
            File.WriteAllText(Path.Combine(work, "out", "Recovered.pst"), "<folder name=\"Top\"><folder name=\"Old\" /></folder>");

            Restore();

            // Four orders are accepted because the test does not fix the order of folders or
            // merged items. In each one, Child comes out beside Mail rather than under Broken.
            Assert.Contains(RecoveredOutline(), new[] { "Mail[a,b],Child[child]", "Mail[b,a],Child[child]", "Child[child],Mail[a,b]", "Child[child],Mail[b,a]" });
            string log = File.ReadAllText(Path.Combine(work, "out", "PST_Restorer.txt"));
            Assert.Contains("Error in adding new folder name", log);
            Assert.Contains("Error Restoring : " + broken, log);
        }
    }
}
