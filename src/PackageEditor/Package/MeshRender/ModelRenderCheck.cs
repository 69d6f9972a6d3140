/*
 * Finds prefabs that have no Renderer on their root or on any direct child, and writes their paths
 * to a text file. ProcessRenders collects prefab paths through GetPrefabList, tests each one with
 * ProcessSkinRender, and gathers the failures one per line.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using System.Text;
using System.IO;
using System;
using PackageEditor.Package.MeshRender;
using ArtCheckerEditor;
using EditorSharedLibary;

namespace PackageEditor.Package.MeshRender
{
    public class ModelRenderCheck
    {

        private const string CN_PREFAB_PATH = "Assets/GameAssets/Resources/Prefab";
        private const string CN_PREFAB_EXT = "*.prefab";
        /// <summary>
        /// Searches the prefab folder and all its subfolders for .prefab files; what
        /// Defines.CommonExceptionEx leaves out is decided by FileFinder.
        /// </summary>
        public static List<string> GetPrefabList()
        {
            List<string> list = new List<string>();

            list.AddRange(FileFinder.GetFiles(CN_PREFAB_PATH, CN_PREFAB_EXT, SearchOption.AllDirectories, Defines.CommonExceptionEx));

            Debug.Log("PathCount:" + list.Count);
            return list;
        }

        public static void ProcessRenders()
        {
            Debug.Log("Begin Process Render!");
            var list = GetPrefabList();
            StringBuilder _sb = new StringBuilder();//记录缺少Render的模型;
            for (int i = 0; i < list.Count; i++)
            {
                EditorUtility.DisplayProgressBar("ProcessPrefabRender", list[i], (float)i / list.Count);
                if (!ProcessSkinRender(list[i]))
                {
                    _sb.Append(list[i]);
                    _sb.AppendLine();
                }
            }
            EditorUtility.ClearProgressBar();
            // The file is written even when no prefab fails, and is empty then; it replaces any
            // earlier file.
            File.WriteAllText(Defines.EditorOutputDir + "ModelRenderError.txt", _sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// 处理单个文件
        /// </summary>
        /// <param name="path"></param>
        public static bool ProcessSkinRender(string path)
        {
            // Returns true if the root or one of its direct children has a Renderer. Grandchildren
            // are not looked at, and a path that loads no GameObject counts as missing a Renderer.
            Debug.Log("Process:" + path);
            GameObject preGo = AssetDatabase.LoadAssetAtPath(path, typeof(object)) as GameObject;
            if (preGo != null)
            {
                if (preGo.GetComponent<Renderer>() != null)
                {
                    return true;
                }
                else
                {
                    int childCount = preGo.transform.childCount;
                    bool haveRender = false;
                    // Stops at the first child that has a Renderer.
                    for (int i = 0; i < childCount; i++)
                    {
                        var tran = preGo.transform.GetChild(i);
                        var render = tran.GetComponent<Renderer>();
                        if (render != null)
                        {
                            haveRender = true;
                            break;
                        }
                    }

                    return haveRender;
                }
            }
            return false;
        }
    }
}
