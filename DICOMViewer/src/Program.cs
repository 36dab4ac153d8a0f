using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DICOMCommon;

namespace DICOMViewer
{
    static class Program
    {
        public const string ProductName = "MODALIZERPLUS";

        [STAThread]
        static void Main(string[] args)
        {
            // Paths on the command line are taken from where the program was started; the
            // program itself then works in its own folder, where its data files lie.
            args = args.Select(a => Path.GetFullPath(a)).ToArray();
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            GlobalObjects.OnStart(ProductName, ProductName);
            if (args.Length > 0)
                GlobalObjects.IsFromCD(args[0]);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                Application.Run(new MainForm(args));
            }
            finally
            {
                GlobalObjects.Finishing();
            }
        }
    }
}
