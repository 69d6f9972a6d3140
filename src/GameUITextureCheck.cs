/*
 * Editor window that clears the mainTexture of every UITexture component found in prefabs below a
 * fixed UI folder and lists the affected prefabs. One button press first gathers prefab paths
 * recursively from each immediate subfolder of that folder. It then loads each prefab and, through
 * reflection, sets mainTexture to null on any UITexture whose texture is set. Changed assets are
 * marked dirty and saved. Both path lists are cleared at the start of each press, and the result
 * list is redrawn on every OnGUI call.
 */
using UnityEngine; 
using UnityEditor; 
using System.Collections.Generic;
using System.IO;
using System.Reflection;
 
public class GameUITextureCheck : EditorWindow
{
    /// <summary>
    /// One entry per cleared component, so a prefab with two textured UITexture components appears
    /// twice, and the total shown at the bottom counts components.
    /// </summary>
    private List<string> _texturePathList = new List<string>(); 
    /// <summary>
    /// Prefab paths found below _uiPerfabPath, with forward slashes and no duplicates.
    /// </summary>
    private List<string> _prefabList = new List<string>();

    private string _uiPerfabPath = "Assets/GameAssets/Resources/GameUI/Form";
    
    Vector2 _scrollPos;
    private static float _widthWindow = 900;
    private static float _heightWindow = 900;
    [MenuItem("Selrifen/ArtChecker/UI/清除UITexture图片")]
    public static void StartCheck()
    {
        EditorWindow.GetWindowWithRect(typeof(GameUITextureCheck), new Rect(0, 0, _widthWindow, _heightWindow), true);
    }

    private void OnGUI()
    {
        GUILayout.Space(10);
        GUILayout.Label("检查GameUI下Prefab中的Texture是否含有图片");
        GUILayout.Space(100);

        GUI.backgroundColor = Color.red;
        if (GUILayout.Button("查找GameUI中的Texture", GUILayout.Height(50))) 
        {
            _prefabList.Clear();
            _texturePathList.Clear();

            // Only subfolders are walked; files lying directly in _uiPerfabPath are not collected.
            string[] prefabDirs = Directory.GetDirectories(_uiPerfabPath);
            for (int i = 0; i < prefabDirs.Length; i++)
            {

                string[] strFullPaths = GetFiles(prefabDirs[i], true);
                for (int j = 0; j < strFullPaths.Length; j++)
                {

                    if (strFullPaths[j].EndsWith(".prefab"))
                    {
                        string path = strFullPaths[j];

                        // Overall progress is the folder's share plus the file's share within that
                        // folder. With 4 folders, at folder 1 and file index 1 of 10: 1/4 + 2/10/4
                        // = 0.30.
                        float percent = i * 1.0f / prefabDirs.Length + (j + 1.0f) / strFullPaths.Length / prefabDirs.Length;

                        EditorUtility.DisplayProgressBar("遍历资源中", path, percent);

                        if (!_prefabList.Contains(path))
                        {
                            _prefabList.Add(path);
                        }

                    }
                }
            }

            EditorUtility.ClearProgressBar();

            // The UITexture type is looked up by name at run time, and mainTexture is then read
            // and written through reflection.
            System.Type UITexture = Telnefen.Editor.SharedLibary.AssemblyUtils.GetType("UITexture");
            PropertyInfo texInfo = UITexture.GetProperty("mainTexture");
            bool needChange = false;
            for (int i = 0; i < _prefabList.Count; i++)
            {
                needChange = false;
                EditorUtility.DisplayProgressBar("查找Texture中", _prefabList[i], (float)i / _prefabList.Count);
                GameObject obj = (GameObject)AssetDatabase.LoadAssetAtPath(_prefabList[i], typeof(GameObject));
                if (obj != null)
                {
                    // The true argument includes inactive children.
                    Component[] cmptList = obj.GetComponentsInChildren(UITexture, true);
                    foreach (var item in cmptList)
                    {
                        if (item != null)
                        {
                            var mainTex = texInfo.GetValue(item, null);
                            if (mainTex != null)
                            {
                                // Setting null is what clears the texture; only components that
                                // had one are recorded.
                                texInfo.SetValue(item, null, null);
                                _texturePathList.Add(_prefabList[i]);
                                needChange = true;
                            }
                        }
                    }

                    if (needChange)
                    {
                        EditorUtility.SetDirty(obj);
                        // Each changed prefab is saved right after it is marked dirty.
                        AssetDatabase.SaveAssets();
                    }
                }
            }


            EditorUtility.ClearProgressBar();
        }

        GUILayout.Space(10);
        _scrollPos = GUILayout.BeginScrollView(_scrollPos, true, true, GUILayout.Width(_widthWindow), GUILayout.Height(_heightWindow));
        for (int i = 0; i < _texturePathList.Count; i++)
        {
            GUILayout.Label(_texturePathList[i]);
        }
        GUILayout.Space(10);
        GUILayout.Label("--------------------------------------------------------------------------------------");
        GUILayout.Label(string.Format("共计查找出{0}个UI包含Texture没被清除",_texturePathList.Count));
        GUILayout.Label("--------------------------------------------------------------------------------------");
        GUILayout.EndScrollView();
    }


    /// <summary>
    /// Lists every file below path except .meta files, and turns backslashes into forward slashes
    /// so the ".prefab" ending test and the AssetDatabase load get uniform paths.
    /// </summary>
    private string[] GetFiles(string path, bool recursive = true)
    {
        List<string> files = new List<string>();
        string[] all = Directory.GetFiles(path, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
        for (int i = 0; i < all.Length; i++)
        {
            if (Path.GetExtension(all[i]) != ".meta")
                files.Add(all[i].Replace('\\', '/'));
        }
        return files.ToArray();
    }
}
