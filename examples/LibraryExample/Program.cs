// Calls a few jobs of the BTAtalaSoftImageUtilitiesLite library on a TIFF and prints each output
// file with its page count.
//   LibraryExample.exe <file.tif> <output folder>
using System;
using System.IO;
using Atalasoft.Imaging.Codec;
using BTAtalaSoftImageUtilitiesLite;

namespace LibraryExample
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: LibraryExample.exe <file.tif> <output folder>");
                return 1;
            }
            string folder = Path.GetFullPath(args[1]) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);

            Report("Blank pages removed", BTAtalaSoftImageProcessingUtilities.BTRemoveBlankPages(args[0], folder));
            Report("Odd pages turned 180 degrees", BTAtalaSoftImageProcessingUtilities.BTAtalasoftScanRotateImage180(args[0], folder, 1));
            Report("Threshold filter applied", BTAtalaSoftImageProcessingUtilities.BTAtalasoftApplyImageProcessingCommand(args[0],
                BTAtalaSoftImageProcessingUtilities.BTGetSavedImageFilters("Threshold"), folder));
            return 0;
        }

        private static void Report(string job, string outputFile)
        {
            if (outputFile == string.Empty)
            {
                Console.WriteLine("{0}: no output", job);
                return;
            }
            using (FileStream fs = File.OpenRead(outputFile))
            {
                Console.WriteLine("{0}: {1} ({2} pages)", job, outputFile, new TiffDecoder().GetFrameCount(fs));
            }
        }
    }
}
