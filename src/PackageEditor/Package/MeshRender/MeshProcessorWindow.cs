/*
 * Editor window for running render processing on one chosen scene or prefab file, or on all of
 * them, and for starting the model render check. The chosen file's absolute path is kept in
 * _selectPath, and its folder is remembered in EditorPrefs so the next file panel opens there.
 * Processing a single file hands a project-relative path to SkinMeshManager, choosing the call by
 * the file's extension.
 */
using System.IO;
using UnityEditor;
using UnityEngine;
using System.Text;

namespace PackageEditor.Package.MeshRender
{
    class MeshProcessorWindow : EditorWindow
    {
        private string _selectPath = string.Empty;

        /// <summary>
        /// Extension filter passed to the file panel.
        /// </summary>
        private const string CN_FileExt = "prefab,unity";

        /// <summary>
        /// Backed by an EditorPrefs key, so the last folder survives closing the window and the
        /// editor; it defaults to Assets/.
        /// </summary>
        private string CurrentDirectory
        {
            get { return EditorPrefs.GetString("MeshProcessorWindowPath", "Assets/"); }
            set { EditorPrefs.SetString("MeshProcessorWindowPath", value); }
        }

        [MenuItem("Selrifen/ArtChecker/Render处理", false, 999)]
        public static void Init()
        {
            MeshProcessorWindow window = (MeshProcessorWindow)EditorWindow.GetWindow(typeof(MeshProcessorWindow), false, "MeshProcessor");
            window.Show();
        }

        void OnGUI()
        {
            if (GUILayout.Button("Select->" + Path.GetFileName(_selectPath)))
            {
                // Returns an empty string when the panel is cancelled.
                string path = EditorUtility.OpenFilePanel("Select File", CurrentDirectory, CN_FileExt);
                // Only a file inside an Assets folder is an asset that can be processed.
                if (!string.IsNullOrEmpty(path) && path.Contains("/Assets/"))
                {
                    _selectPath = path;
                    CurrentDirectory = Path.GetDirectoryName(path);
                }
            }

            if (string.IsNullOrEmpty(_selectPath))
            {
                EditorGUILayout.HelpBox("To process a specified file,you should select a file first!", MessageType.Error);
            }
            else if (GUILayout.Button("Process Single"))
            {
                // The bar is fixed at one half, since the single call reports no progress.
                EditorUtility.DisplayProgressBar("ProcessRender", _selectPath, 0.5f);
                // Turns the absolute disk path into a project-relative path, from its "Assets" folder
                // on; a folder whose name only ends in "Assets" is not taken for it.
                var realpath = _selectPath.Substring(_selectPath.IndexOf("/Assets/") + 1);
                // Case-insensitive, so .Unity also goes to scene processing; a file with neither
                // ending is passed to neither call. Example: C:/Proj/Assets/Fx/a.prefab becomes
                // Assets/Fx/a.prefab and goes to ProcessSkinRender.
                if (_selectPath.EndsWith("unity", System.StringComparison.CurrentCultureIgnoreCase))
                {
                    SkinMeshManager.ProcessSceneRender(realpath);
                }
                else if (_selectPath.EndsWith("prefab", System.StringComparison.CurrentCultureIgnoreCase))
                {
                    SkinMeshManager.ProcessSkinRender(realpath);
                }
                EditorUtility.ClearProgressBar();
            }

            GUILayout.FlexibleSpace();

            // Process All is shown even when no file is chosen.
            if (GUILayout.Button("Process All"))
            {
                SkinMeshManager.ProcessRenders();
            }
            if (GUILayout.Button("CheckModelRender"))
            {
                ModelRenderCheck.ProcessRenders();
            }
        }
    }
}
