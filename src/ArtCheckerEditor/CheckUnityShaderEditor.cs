/*
 * Opens each scene file found under the raw scene folder in turn and collects a row for every
 * material that fails the shader name filter, on any renderer below the scene's SceneRoot object.
 * It writes all rows as one text report in the editor output folder. StartCheck builds one
 * CheckUnityShader on first use and keeps it in a static field, so later menu runs reuse it and
 * its cached scene root. Check drives the loop, CheckOneScene fills a shared list of WaringInfo
 * rows, GetPath formats node paths and SaveCSV turns the list into text. At the end the first
 * scene is reopened and a dialog is shown.
 */
using System.IO;
using UnityEngine;
using UnityEditor;
using System.Linq;
using UnityEditor.SceneManagement;
using System.Collections.Generic;
using System.Text;
using ArtCheckerEditor;

namespace ArtCheckerEditor
{
    /// <summary>
    /// Scans the scenes under the raw scene folder and lists every material whose shader name
    /// contains neither "Ares" nor "Quaviro".
    /// </summary>
    public class CheckUnityShaderEditor : Editor
    {
        /// <summary>
        /// Which of the four handled renderer kinds a renderer is. None covers any other Renderer
        /// subclass, and its materials are then not read.
        /// </summary>
        public enum RendererType
        {
            None,
            MeshRenderer,
            SkinMesh,
            ParticleSystemRenderer,
            TrailRender
        }

        private static CheckUnityShader _instance;
        [MenuItem("Selrifen/ArtChecker/检查场景Shader")]
        public static void StartCheck()
        {
            if (_instance == null)
            {
                _instance = new CheckUnityShader();
            }
            _instance.Check();
        }

        public class CheckUnityShader
        {
            /// <summary>
            /// Name looked up with GameObject.Find; only renderers under this object's children are
            /// checked.
            /// </summary>
            private const string _rootName = "SceneRoot";
            /// <summary>
            /// Cached root. Unity's overloaded == reports a destroyed object as null, so after a
            /// new scene is opened the cache reads as null and the root is looked up again.
            /// </summary>
            GameObject _sceneRoot = null;

            public void Check()
            {
                MapFileUtils.SceneEditorWalker scnWalker = new MapFileUtils.SceneEditorWalker();
                // The walker's fileList is then read as the list of scene paths to open.
                MapFileUtils.WalkTree("Assets/GameAssets/RawResources/scene", scnWalker);

                // Rows from all scenes go into this one list in scene order, so the report keeps
                // each scene's rows together.
                List<WaringInfo> listShaderInfo = new List<WaringInfo>();
                // Unsaved edits in the open scene are offered for saving before it is replaced.
                if (!EditorSceneManager.SaveCurrentModifiedScenesIfUserWantsTo()) return;
                for (int i = 0; i < scnWalker.fileList.Count; i++)
                {
                    // OpenScene without a mode replaces the open scene, so CheckOneScene below
                    // sees only this file's objects.
                    EditorSceneManager.OpenScene(scnWalker.fileList[i]);
                    CheckOneScene(listShaderInfo);
                    // The bar is updated after each scene is checked; with 4 scenes it reads 0.25,
                    // 0.5, 0.75 and 1.
                    EditorUtility.DisplayProgressBar("Check All Scene Shader", scnWalker.fileList[i], (float)(i + 1) / (float)scnWalker.fileList.Count);

                }
                EditorUtility.ClearProgressBar();
                // The report is written once, after all scenes, and holds no text when no scene
                // had a finding.
                SaveCSV(listShaderInfo);
                if (scnWalker.fileList.Count > 0)
                {
                    // Leaves the editor on the first scene of the list rather than the last one
                    // checked; with no scenes found, the open scene stays.
                    EditorSceneManager.OpenScene(scnWalker.fileList[0]);
                }
                EditorUtility.DisplayDialog("CheckSceneShader", "Check All Scene Shader successfully", "OK");
            }
            /// <summary>
            /// Appends a title row for the active scene, then one row per reported material, then
            /// an end row if at least one was reported. A scene with no SceneRoot adds nothing at
            /// all.
            /// </summary>
            public void CheckOneScene(List<WaringInfo> listInfo)
            {
                if (_sceneRoot == null) _sceneRoot = GameObject.Find(_rootName);
                if (_sceneRoot != null)
                {
                    string _sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
                    string _title = string.Format("{0}场景包含的UnityShader：", _sceneName);
                    WaringInfo titleInfo = new WaringInfo();
                    titleInfo.title = _title;
                    // The title row is added before its findings; isFind is set on it later so
                    // SaveCSV can drop titles of scenes with no findings.
                    listInfo.Add(titleInfo);

                    for (int i = 0; i < _sceneRoot.transform.childCount; i++)
                    {
                        Transform child = _sceneRoot.transform.GetChild(i);
                        // Inactive objects are included. Renderers on SceneRoot itself are not,
                        // since only its children are searched; the children's subtrees do not
                        // overlap, so no renderer is listed twice.
                        Renderer[] _renders = child.GetComponentsInChildren<Renderer>(true);
                        for (int j = 0; j < _renders.Length; j++)
                        {
                            RendererType _rendererType = RendererType.None;
                            // Implicit bool test on the Transform; if it fails, the type stays
                            // None and no materials are read.
                            if (_renders[j].transform)
                            {
                                Renderer renderer = _renders[j];
                                if (renderer is MeshRenderer)
                                {
                                    _rendererType = RendererType.MeshRenderer;
                                }
                                else if (renderer is SkinnedMeshRenderer)
                                {
                                    _rendererType = RendererType.SkinMesh;
                                }
                                else if (renderer is ParticleSystemRenderer)
                                {
                                    _rendererType = RendererType.ParticleSystemRenderer;
                                }
                                else if (renderer is TrailRenderer)
                                {
                                    _rendererType = RendererType.TrailRender;
                                }
                            }
                            Material[] uMaterials = null;
                            // sharedMaterials returns the assigned material assets without
                            // creating per-renderer copies.
                            switch (_rendererType)
                            {
                                case RendererType.MeshRenderer:
                                    MeshFilter mf = _renders[j].transform.GetComponent<MeshFilter>();
                                    // A MeshRenderer with no MeshFilter is skipped; the scene's
                                    // other renderers are still checked.
                                    if (mf == null) continue;
                                    MeshRenderer mr = _renders[j].transform.GetComponent<MeshRenderer>();
                                    uMaterials = mr.sharedMaterials;
                                    break;
                                case RendererType.SkinMesh:
                                    SkinnedMeshRenderer smr = _renders[j].transform.GetComponent<SkinnedMeshRenderer>();
                                    uMaterials = smr.sharedMaterials;
                                    break;
                                case RendererType.ParticleSystemRenderer:
                                    ParticleSystemRenderer pr = _renders[j].transform.GetComponent<ParticleSystemRenderer>();
                                    uMaterials = pr.sharedMaterials;
                                    break;
                                case RendererType.TrailRender:
                                    TrailRenderer tr = _renders[j].transform.GetComponent<TrailRenderer>();
                                    uMaterials = tr.sharedMaterials;
                                    break;
                                default:
                                    break;
                            }
                            // uMaterials stays null for type None, so this loop then does nothing.
                            for (int index = 0; (uMaterials != null) && index < uMaterials.Length; index++)
                            {
                                // && binds tighter than ||, so this reads: the slot is empty, or
                                // the shader name contains neither string. Empty slots pass here
                                // but are filtered just below, so they are never reported.
                                // Example: "Ares/Water" is skipped, "Standard" is reported.
                                if (uMaterials[index] == null || !uMaterials[index].shader.name.Contains("Ares") && !uMaterials[index].shader.name.Contains("Quaviro"))
                                {
                                    if (uMaterials[index] != null)
                                    {
                                        WaringInfo info = new WaringInfo();
                                        info.transName = _renders[j].transform.name;
                                        info.shaderName = uMaterials[index].shader.name;
                                        info.transPath = GetPath(_renders[j].transform);
                                        info.matPath = AssetDatabase.GetAssetPath(uMaterials[index]);
                                        listInfo.Add(info);
                                        // Marks this scene's title row so its heading and end row
                                        // are written.
                                        titleInfo.isFind = true;
                                    }
                                }
                            }
                        }
                    }
                    if (titleInfo.isFind)
                    {
                        WaringInfo endInfo = new WaringInfo();
                        // The end row only adds a blank line between this scene's block and the
                        // next.
                        endInfo.end = "\n";
                        listInfo.Add(endInfo);
                    }
                }
            }

            /// <summary>
            /// Builds the full hierarchy path by prepending each ancestor's name; Tree under Env
            /// under SceneRoot gives "SceneRoot/Env/Tree". A null transform logs and returns an
            /// empty string.
            /// </summary>
            public string GetPath(Transform _tra)
            {
                if (_tra == null)
                {
                    Debug.Log("对象为空");
                    return string.Empty;
                }
                StringBuilder sb = new StringBuilder(_tra.name);
                Transform _ptra = _tra;
                string _s = "/";
                while (_ptra.parent != null)
                {
                    _ptra = _ptra.parent;
                    sb.Insert(0, _ptra.name + _s);
                }
                return sb.ToString();
            }

            /// <summary>
            /// Each row is printed according to which of its fields is set. A title row gives a
            /// heading line when the scene had findings, and a finding row gives one line of
            /// labelled fields separated by four spaces. An end row gives its end text. The file is
            /// overwritten on each run.
            /// </summary>
            public void SaveCSV(List<WaringInfo> listInfo)
            {
                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < listInfo.Count; i++)
                {
                    WaringInfo _info = listInfo[i];

                    if (!string.IsNullOrEmpty(_info.title) && _info.isFind)
                    {
                        sb.Append(_info.title);
                        sb.Append("\n");
                    }

                    if (!string.IsNullOrEmpty(_info.transName))
                    {
                        sb.Append(string.Format("节点名字： {0}    ", _info.transName));
                        sb.Append(string.Format("节点路径： {0}    ", _info.transPath));
                        sb.Append(string.Format("shader名字： {0}    ", _info.shaderName));
                        sb.Append(string.Format("材质球路径： {0}    ", _info.matPath));
                        sb.Append("\n");
                    }

                    if (!string.IsNullOrEmpty(_info.end))
                    {
                        sb.Append(_info.end);
                    }
                }

                File.WriteAllText(Defines.EditorOutputDir + "CheckSceneShaderTable.csv", sb.ToString(), Encoding.UTF8); //保存为CSV文件
                Debug.LogFormat("结果文件被存储到：{0}", Defines.EditorOutputDir + "CheckSceneShaderTable.csv");
            }

        }
        /// <summary>
        /// One type holds three kinds of report rows. Title rows use title and isFind, finding rows
        /// use the trans, shader and mat fields, and end rows use end. All strings start empty,
        /// which is what SaveCSV tests for.
        /// </summary>
        public class WaringInfo
        {
            public string title = string.Empty;
            public string transName = string.Empty;
            public string shaderName = string.Empty;
            public string end = string.Empty;
            public string transPath = string.Empty;
            public string matPath = string.Empty;

            public bool isFind = false;
        }

    }
}
