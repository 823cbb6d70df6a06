using PST_RestorerLogic;

namespace PST_RestorerExample
{
    class Program
    {
        // Restores the backup folder named on the command line into Recovered.pst in the current folder.
        static void Main(string[] args)
        {
            new PST_Restorer(args[0], false).RestorePST();
        }
    }
}
