/*
 * A utility that reads a question CSV from a fixed path and writes one xcopy line to a text file
 * for each entry in the second column. Entries are split on '|' and '#', and each one is encoded
 * with EncodeManager. The entry, its encoding and the decoded result are logged, so a mismatch in
 * the round trip shows in the console.
 */
using System.Text;
using System.IO;
using UnityEngine;

public class CopyFiles : MonoBehaviour
{
    string path = @"C:\Users\DevUser\Dropbox\CelebritySquares\Questions\CelebQuestionsV3.csv";
    string outpath = @"C:\Users\DevUser\Dropbox\CelebritySquares\Questions\copyusedfiles.txt";
    public void CreateCopyBatchFile()
    {
        StreamReader sr = new StreamReader(path, Encoding.Default);
        StreamWriter sw = new StreamWriter(outpath);

        string readLine;
        using (sr)
        using (sw)
        {
            do
            {
                readLine = sr.ReadLine();
                // Lines with no comma are skipped. A line with a comma always has at least two
                // columns, so splitArray[1] exists.
                if (readLine != null && readLine.Contains(","))
                {
                    // split up columns by comma
                    string[] splitArray = readLine.Split(',');

                    // split the col 2 into domains
                    string domains = splitArray[1];
                    // split by | and #
                    string[] pipeArray = domains.Split(new char[] { '|', '#' }, System.StringSplitOptions.RemoveEmptyEntries);
                    for (int uu = 0; uu < pipeArray.Length; uu++)
                    {
                        // Encode and decode strings correctly
                        string encode = Singleton<EncodeManager>.Instance.EncodeMyString(pipeArray[uu]);
                        string decode = Singleton<EncodeManager>.Instance.DecodeMyString(encode);
                        Debug.Log(pipeArray[uu] + " -> " + encode + " -> " + decode);

                        // Each line has the form "xcopy <entry> <encoded>//<position>", where the
                        // position is the entry's index within its CSV line.
                        string outputline = "xcopy " + pipeArray[uu] + " " + encode + "//" + uu + "\n";
                        sw.WriteLine(outputline);
                    }
                    Debug.Log("***************************************************************");
                }
            }
            while (readLine != null);
        }
        sr.Close();
        sw.Close();
    }

}
