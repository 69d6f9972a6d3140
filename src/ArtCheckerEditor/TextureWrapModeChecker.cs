/*
 * Reports every texture file under Assets that uses a mirrored wrap mode, writing the results to a
 * CSV. Files come from FileFinder by extension, each importer's settings are read, and only Mirror
 * or MirrorOnce entries are written.
 */
using EditorSharedLibary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEditor;
using UnityEngine;

namespace ArtCheckerEditor
{
    public class TextureWrapModeChecker
    {
        static string _assetPath = "Assets/";

        [MenuItem("Selrifen/ArtChecker/纹理/检查WrapMode")]
        public static void All()
        {
            // The patterns cover jpg, jpeg, tga and png only; other texture formats are not
            // examined.
            List<string> files = FileFinder.GetFiles(_assetPath, false, new string[] { "*.jpg", "*.jpeg", "*.tga", "*.png"});
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0},{1},{2}\r\n", "序号", "WrapMode", "路径");
            int total = files.Count;
            for (int i = 0; i < total; ++i)
            {
                string f = files[i].Replace("\\", "/");
                EditorUtility.DisplayProgressBar("处理纹理", "正在处理" + f, (float)i / (float)total);
                try
                {
                    // A file whose importer is missing or is not a TextureImporter throws here;
                    // the catch logs it and the loop moves on to the next file.
                    TextureImporter textureImporter = (TextureImporter)AssetImporter.GetAtPath(f);
                    TextureImporterSettings texSetting = new TextureImporterSettings();
                    textureImporter.ReadTextureSettings(texSetting);
                    if (texSetting.wrapMode == TextureWrapMode.Mirror || texSetting.wrapMode == TextureWrapMode.MirrorOnce)
                    {
                        // The first column is the zero-based index in the file list, so numbers
                        // skip over textures that pass.
                        sb.AppendFormat("{0},{1},{2}\r\n", i, texSetting.wrapMode, f);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("文件:" + f + ";处理异常!!");
                    Debug.LogException(e);
                }
            }
            EditorUtility.ClearProgressBar(); //消除进度条

            File.WriteAllText(Defines.EditorOutputDir + "TextureWrapModeChecker.csv", sb.ToString(), Encoding.UTF8);
            Debug.LogFormat("结果文件被存储到：{0}", Defines.EditorOutputDir + "TextureWrapModeChecker.csv");
        }
    }
}
