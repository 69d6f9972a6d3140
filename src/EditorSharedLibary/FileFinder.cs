/*
 * Static helpers that list a directory's files, either in the top folder only or in all
 * subfolders. The first overload runs several search patterns and merges the results without
 * duplicates. The second runs one pattern, turns separators into forward slashes, and can drop
 * files by extension. They share no state.
 */
using System.Collections.Generic;using System.IO;
namespace EditorSharedLibary {public class FileFinder
{
    /// <summary>
    /// When isTopDir is true, only dir itself is searched. When no pattern is given, "*.*" returns
    /// every file.
    /// </summary>
    public static List<string> GetFiles(string dir, bool isTopDir, params string[] searchPattern)
    {
        List<string> files = new List<string>();
        if (searchPattern != null && searchPattern.Length > 0)
        {
            for (int i = 0; i < searchPattern.Length; i++)
            {
                string[] temp = Directory.GetFiles(dir, searchPattern[i], isTopDir ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories);
                foreach (string value in temp)
                {
                    // A file that matches two patterns, such as "*.png" and "*.*", is added only
                    // once.
                    if (files.IndexOf(value) < 0)
                        files.Add(value);
                }
            }
        }
        else
            files.AddRange(Directory.GetFiles(dir, "*.*", isTopDir ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories));
        return files;
    }
    /// <summary>
    /// get Files from specific dir
    /// </summary>
    /// <param name="ext">查找的文件后缀的样式 ：  *.*  防止报错</param>
    /// <param name="option">是否查找子目录</param>
    public static List<string> GetFiles(string dir, string ext, SearchOption option, string exceptExt = null)
    {
        List<string> listFile = new List<string>();
        // A missing directory gives an empty list instead of the exception Directory.GetFiles
        // would throw.
        if (!Directory.Exists(dir)) {
            return listFile;
        }
        string[] arrFileName = Directory.GetFiles(dir, ext, option);
        for (int i = 0; i < arrFileName.Length; i++)
        {
            // Only this overload normalizes paths, so its results use "/" while the first
            // overload's results keep the separators Directory.GetFiles returns.
            arrFileName[i] = arrFileName[i].Replace("\\", "/");
        }
        if (!string.IsNullOrEmpty(exceptExt))
        {
            for (int i = 0; i < arrFileName.Length; i++)
            {
                string tmpStr = Path.GetExtension(arrFileName[i]);
                // exceptExt is a "|"-separated list, and only a whole listed extension excludes a
                // file, so ".c" or no extension is kept with ".cs" listed.
                if (System.Array.IndexOf(exceptExt.Split('|'), tmpStr) < 0)
                {
                    listFile.Add(arrFileName[i]);
                }
            }
        }
        else
            listFile.AddRange(arrFileName);
        return listFile;
    }
}}
