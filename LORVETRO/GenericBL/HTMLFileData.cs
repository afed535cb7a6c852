/*
 * Returns a file's whole text, read in one File.ReadAllText call.
 */
using System.IO;

namespace LORVETRO.GenericBL
{
    public static class HTMLFileData
    {
        public static string ReadFile(string strFilePath)
        {
            return File.ReadAllText(strFilePath);
        }
    }
}
