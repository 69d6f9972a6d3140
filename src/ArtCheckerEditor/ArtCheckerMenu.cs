/*
 * Editor menu entries that take the current Project selection and hand each asset path to a
 * checking or converting routine, picked by file extension. The resource-name check works on one
 * folder, the active object, while the other entries go through every selected asset that
 * SelectedPaths collects. The three split entries differ only in the output extension they pass to
 * SplitSelected.
 */
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace ArtCheckerEditor
{
    /// <summary>
    /// Menu items for the tools that take a file or a folder: each hands them the selected assets.
    /// </summary>
    public class ArtCheckerMenu
    {
        [MenuItem("Selrifen/ArtChecker/检查资源名字")]
        public static void CheckResNameOfSelectedDir()
        {
            string path = AssetDatabase.GetAssetPath(Selection.activeObject);
            // A selected file, or a scene object whose asset path is empty, fails Directory.Exists
            // and gets the error instead of a check.
            if (Directory.Exists(path))
            {
                CheckResName.CheckPath(path);
            }
            else
            {
                Debug.LogError("请先选择需要检查的目录");
            }
        }

        [MenuItem("Selrifen/ArtChecker/纹理/RGBA拆分/PNG")]
        public static void SplitToPNG()
        {
            SplitSelected(ImageExtDefine.PNG);
        }

        [MenuItem("Selrifen/ArtChecker/纹理/RGBA拆分/JPG")]
        public static void SplitToJPG()
        {
            SplitSelected(ImageExtDefine.JPG);
        }

        [MenuItem("Selrifen/ArtChecker/纹理/RGBA拆分/TGA")]
        public static void SplitToTGA()
        {
            SplitSelected(ImageExtDefine.TGA);
        }

        [MenuItem("Selrifen/ArtChecker/检查Miss脚本")]
        public static void CheckMissScripts()
        {
            foreach (string path in SelectedPaths())
            {
                // Paths whose extension matches no branch, folders included, are passed over
                // without a message; EndsWith here is case-sensitive, so ".Prefab" is passed over
                // too.
                if (path.EndsWith(".unity"))
                    ScriptCleaner.HasMissInOneScene(path);
                else if (path.EndsWith(".prefab"))
                    ScriptCleaner.HasMissInOnePrefab(path);
            }
        }

        [MenuItem("Selrifen/ArtChecker/动画/转换为Legacy动画")]
        public static void ConvertToLegacyAnimation()
        {
            foreach (string path in SelectedPaths())
            {
                // Each path goes to at most one converter, picked by its extension: scenes and
                // prefabs by their containers, clips one at a time.
                if (path.EndsWith(".unity"))
                    ToLegacyAnimation.ConvertOneScene(path);
                else if (path.EndsWith(".prefab"))
                    ToLegacyAnimation.ConvertOnePrefab(path);
                else if (path.EndsWith(".anim"))
                    ToLegacyAnimation.ConvertClip(path);
            }
        }

        [MenuItem("Selrifen/ArtChecker/动画/检查Legacy动画循环")]
        public static void CheckLegacyClipLoop()
        {
            foreach (string path in SelectedPaths())
            {
                // Only clip files are checked; selected scenes or prefabs are not searched for the
                // clips they use.
                if (path.EndsWith(".anim"))
                    ToLegacyAnimation.CheckLegacyClip(path);
            }
        }

        [MenuItem("Selrifen/ArtChecker/MainForm")]
        public static void OpenMainForm()
        {
            // GetWindow focuses an open MainForm if there is one instead of opening a second.
            EditorWindow.GetWindow(typeof(MainForm));
        }

        private static void SplitSelected(string outExt)
        {
            foreach (string path in SelectedPaths())
            {
                // No extension filter is applied here: every selected path, whatever its kind,
                // goes to DoSplit with the chosen output extension.
                RGBAToRGB.DoSplit(path, outExt);
            }
        }

        /// <summary>
        /// The asset paths of the selected objects; scene objects, which have none, are left out.
        /// </summary>
        private static List<string> SelectedPaths()
        {
            List<string> paths = new List<string>();
            foreach (Object obj in Selection.objects)
            {
                string path = AssetDatabase.GetAssetPath(obj);
                if (!string.IsNullOrEmpty(path))
                    paths.Add(path);
            }
            return paths;
        }
    }
}
