namespace SellaTix
{
    using System;
    using System.IO;
    using Atalasoft.Imaging.Codec.Tiff;
    using Atalasoft.Imaging.Metadata;

    /// <summary>
    /// A TIFF file whose page tags can be replaced and the result saved. Pages are read from a cache
    /// copy of the file, so the original can be overwritten by Save while the copy is in use.
    /// </summary>
    public class BTUpdateableTiffFile : IDisposable
    {
        private readonly TiffFile tiffFile = new TiffFile();
        private readonly string sCacheFilename;

        public BTUpdateableTiffFile(string sFilePath)
        {
            sCacheFilename = Path.Combine(Path.GetTempPath(), "BTUpdateableTiffFile" + Guid.NewGuid().ToString() + ".tif");
            File.Copy(sFilePath, sCacheFilename, true);
            using (FileStream fs = new FileStream(sCacheFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                tiffFile.Read(fs);
            }
        }

        public int PageCount
        {
            get { return tiffFile.Images.Count; }
        }

        public string CacheFilename
        {
            get { return sCacheFilename; }
        }

        /// <summary>
        /// Puts the tag on the page in place of any tag with the same id.
        /// </summary>
        public void ReplaceTiffTag(int page, TiffTag tag)
        {
            TiffDirectory directory = tiffFile.Images[page];
            for (int i = directory.Tags.Count - 1; i >= 0; i--)
            {
                if (directory.Tags[i].Id == tag.Id)
                {
                    directory.Tags.RemoveAt(i);
                }
            }
            directory.Tags.Add(tag);
        }

        public void Save(string sFilePath)
        {
            tiffFile.Save(sFilePath);
        }

        public void Dispose()
        {
            File.Delete(sCacheFilename);
        }
    }
}
